/*
 * Message names kept as public const strings, grouped by topic: global events, unit upgrades and
 * buying, player resources, world events, units, weapons, harvesters, game flow and in-game player
 * actions. Every value except two equals its constant's name. C# copies const values into the code
 * that uses them, so other assemblies that reference these keep the old string until they are
 * rebuilt.
 */
using UnityEngine;


/// <summary>
/// Game messages. Contains string constants that are sent as messages to fire StateMachines.
/// </summary>
public static class GameMessages
{
	//
	// global events
	//
	public const string NotifyAllLevelsUnlocked = "NotifyAllLevelsUnlocked";
	//
	// unit levelup
	//
	public const string NotifyUnitUpgraded = "NotifyUnitUpgraded";
	//
	// unit buying
	//
	public const string NotifyUnitPurchased = "NotifyUnitPurchased";
	public const string RequestBuyProduct = "RequestBuyProduct";

	//
	// player
	//
	public const string NotifyPlayerResourcesUpdated = "NotifyPlayerResourcesUpdated";
	public const string NotifyPlayerBaseHpUpdated = "NotifyPlayerBaseHpUpdated";
	public const string NotifyPlayerProfileGoldbarsUpdated = "NotifyPlayerProfileGoldbarsUpdated";

	//
	// world events
	//
	public const string NotifyBuildingDestroyed = "NotifyBuildingDestroyed";
	public const string NotifyObstacleTurnedOnOff = "NotifyObstacleTurnedOnOff";

	//
	// units
	//

	public const string NotifyUnitDied = "NotifyUnitDied";
	public const string NotifyUnitDespawned = "NotifyUnitDespawned";
	public const string NotifyUnitSpawned = "NotifyUnitSpawned";
	public const string NotifyPlayerReachedEnemyBase = "NotifyPlayerReachedEnemyBase";
	/// <summary>
	/// The string sent is "NotifyTargetInRange", not the constant's name, so any code that matches
	/// on raw text must use that value.
	/// </summary>
	public const string NotifyUnitChangedTarget = "NotifyTargetInRange";
	public const string NotifyTargetOutOfRange = "NotifyTargetOutOfRange";
	/// <summary>
	/// The value is "NotifyUnitTargeted", which differs from the constant name NotifyUnitSetTarget;
	/// text-based matching sees NotifyUnitTargeted.
	/// </summary>
	public const string NotifyUnitSetTarget = "NotifyUnitTargeted";

	//
	// weapons
	//
	public const string NotifySuperWeaponOnCooldown = "NotifySuperWeaponOnCooldown";
	public const string NotifySuperWeaponReadyToFire = "NotifySuperWeaponReadyToFire";
	
	public const string NotifyUnitAvailable = "NotifyUnitAvailable";

	public const string NotifyPlayerFiredMagic = "NotifyPlayerFiredMagic";
	public const string NotifyPlayerFiredMissile = "NotifyPlayerFiredMissile";
	public const string NotifyPlayerMagicDealtDamage = "NotifyPlayerMagicDealtDamage";
	public const string NotifyPlayerMissileDealtDamage = "NotifyPlayerMissileDealtDamage";
	
	public const string NotifyUnitAddedToSpawnQueue = "NotifyUnitAddedToSpawnQueue";
	public const string NotifyUnitRemovedFromSpawnQueue = "NotifyUnitRemovedFromSpawnQueue";

	//
	// harvesters
	//
	public const string NotifyHarvestUnitReturnedToBase = "NotifyHarvestUnitReturnedToBase";

	public const string NotifyPlayerGotChest = "NotifyPlayerGotChest";
	
	//
	// game events
	//
	public const string RequestToggleGamePause = "RequestToggleGamePause";
	/// <summary>
	/// NotifyGameOver and NotifyGameEnded are two distinct values, not aliases of one message.
	/// </summary>
	public const string NotifyGameOver = "NotifyGameOver";
	public const string NotifyGameEnded = "NotifyGameEnded";
	public const string NotifyLevelDefeated = "NotifyLevelDefeated";

	//
	// actions by the player during gameplay
	//
	public const string NotifyPlayerSelectedSpecialWeapon = "NotifyPlayerSelectedSpecialWeapon";
	public const string NotifyPlayerSwitchedToSuperWeaponsBar = "NotifyPlayerSwitchedToSuperWeaponsBar";
	public const string NotifyPlayerSwitchedToUnitBar = "NotifyPlayerSwitchedToUnitBar";
	public const string NotifyPlayerAbortedUnit = "NotifyPlayerAbortedUnit";
	public const string NotifyPlayerAbortedSpecialWeapon = "NotifyPlayerAbortedSpecialWeapon";
}
