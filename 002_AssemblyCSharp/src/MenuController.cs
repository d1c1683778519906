/*
 * Declares only enums: menu bar kinds, menu screen kinds and multiplayer option keys, all numbered
 * implicitly from zero in the order listed.
 */
using UnityEngine;

#region Enums
public enum MenuBarType
{
	Main,
	Unit,
	SuperWeapon,
	AI
}

public enum MenuScreenType
{
	MainScreen,
	WorldMap,
	SelectUnitsBlue,
	SelectUnitsRed,
	SinglePlayerSelectDifficulty,
	Options,
	InfoUpgradeBuyUnit,
	MsgBox,
	MultiplayerSelectSide,
	UnlockAllLevels,
	Loading,
}

public enum MultiPlayerOptionsEnums
{
	UseChests,
	UseDragon,
	UnitLimit,
	LeftPlayerHandicap,
	RightPlayerHandicap,
	MoneyLimit,
	GameSpeed,
	UseSuperWeapons,
	UseSuddenDeath
}
#endregion
