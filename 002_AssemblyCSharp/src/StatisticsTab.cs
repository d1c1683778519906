/*
 * Builds a list comparing left and right players' statistics. LoadStats clears the list, collects
 * the unit types either side fielded, skips per-unit "built" stats for types nobody fielded, and
 * adds one StatisticItem per remaining stat with both players' values from StatsManager. The
 * virtualized scroll list calls OnUpdateDisplayItem for each row it draws, and that method fills a
 * StatisticsDisplayItem.
 */
using System.Collections.Generic;
using UnityEngine;



public class StatisticItem
{
	public string statName;
	public Stat leftPlayerStat;
	public Stat rightPlayerStat;

	public StatisticItem(string statName, Stat leftPlayerStat, Stat rightPlayerStat)
	{
		this.statName = statName;
		this.leftPlayerStat = leftPlayerStat;
		this.rightPlayerStat = rightPlayerStat;
	}

	/// <summary>
	/// The winner depends on the left stat's id: build and kill counts compare integer values,
	/// harvested resources compare float values, and the higher value wins. Example: UnitsKilled 7
	/// against 4 gives Left. Ties and all other ids return None, so no star is shown.
	/// </summary>
	public PlayerSide GetWinningSide()
	{
		switch (leftPlayerStat.id)
		{
		case "PeasantsBuilt":
		case "FootmenBuilt":
		case "ArchersBuilt":
		case "KnightsBuilt":
		case "RoguesBuilt":
		case "WizardsBuilt":
		case "WarlocksBuilt":
		case "DemosBuilt":
		case "TanksBuilt":
		case "UnitsKilled":
		case "UnitsKilledWithMagic":
		case "UnitsKilledWithMortar":
			if (leftPlayerStat.intValue > rightPlayerStat.intValue)
			{
				return PlayerSide.Left;
			}
			else if (leftPlayerStat.intValue < rightPlayerStat.intValue)
			{
				return PlayerSide.Right;
			}
			break;
		case "ResourcesHarvested":
			if (leftPlayerStat.floatValue > rightPlayerStat.floatValue)
			{
				return PlayerSide.Left;
			}
			else if (leftPlayerStat.floatValue < rightPlayerStat.floatValue)
			{
				return PlayerSide.Right;
			}
			break;
		}

		return PlayerSide.None;
	}
}

public class StatisticsTab : MonoBehaviour
{
	public VirtualizedScrollList statsScrollList;

	private bool _initialized = false;

	/// <summary>
	/// Counts rows drawn since the last ClearStats. Its parity picks the background stripe, so
	/// striping follows the order of the scroll list's callbacks rather than an index carried with
	/// the item.
	/// </summary>
	private int itemToRender;

	/// <summary>
	/// The scroll list is set up only on the first call, while stats are reloaded on every call. On
	/// that first call ClearStats skips clearing the list because _initialized is still false.
	/// </summary>
	public void Initialize()
	{
		if (!_initialized)
		{
			statsScrollList.Initialize(0.85f, OnUpdateDisplayItem);
		}

		LoadStats();

		_initialized = true;
	}

	private void OnUpdateDisplayItem(GameObject displayItem, object data, string key)
	{
		StatisticItem statItem = data as StatisticItem;
		StatisticsDisplayItem statDisplayItem = displayItem.GetComponent<StatisticsDisplayItem>();

		bool showBg = itemToRender % 2 == 0 ? true : false;

		statDisplayItem.Initialize(statItem.statName, statItem.leftPlayerStat, statItem.rightPlayerStat, statItem.GetWinningSide(), showBg);

		itemToRender++;
	}

	public void ClearStats()
	{
		itemToRender = 0;

		if (_initialized)
		{
			statsScrollList.Clear();
		}
	}

	public void LoadStats()
	{
		ClearStats();

		// Each unit type appears once even when both players fielded it.
		List<UnitType> unitsPresent = new List<UnitType>();

		foreach (SelectedUnit unit in AppManager.Current.LeftPlayerSelectedUnits)
		{
			if (!unitsPresent.Contains(unit.unitType))
			{
				unitsPresent.Add(unit.unitType);
			}
		}

		foreach (SelectedUnit unit in AppManager.Current.RightPlayerSelectedUnits)
		{
			if (!unitsPresent.Contains(unit.unitType))
			{
				unitsPresent.Add(unit.unitType);
			}
		}

		GameStats gameStats = new GameStats();

		foreach (Stat stat in gameStats.GetAvailableStats())
		{

			// "Built" stats are listed only for unit types present on either side; every other
			// available stat is always listed.
			if ((stat.id == "PeasantsBuilt" && !unitsPresent.Contains(UnitType.Peasant))
				|| (stat.id == "FootmenBuilt" && !unitsPresent.Contains(UnitType.Footman))
				|| (stat.id == "ArchersBuilt" && !unitsPresent.Contains(UnitType.Archer))
				|| (stat.id == "KnightsBuilt" && !unitsPresent.Contains(UnitType.Knight))
				|| (stat.id == "RoguesBuilt" && !unitsPresent.Contains(UnitType.Rogue))
				|| (stat.id == "WizardsBuilt" && !unitsPresent.Contains(UnitType.Wizard))
				|| (stat.id == "WarlocksBuilt" && !unitsPresent.Contains(UnitType.Warlock))
				|| (stat.id == "DemosBuilt" && !unitsPresent.Contains(UnitType.Demolition))
				|| (stat.id == "TanksBuilt" && !unitsPresent.Contains(UnitType.Tank)))
			{
				continue;
			}

			// Each side's value is looked up with the PlayerSide name as the player key.
			Stat statRight = StatsManager.Current.GetStatForPlayer(stat.id, PlayerSide.Right.ToString());
			Stat statLeft = StatsManager.Current.GetStatForPlayer(stat.id, PlayerSide.Left.ToString());

			// The row title is the left stat's display name.
			statsScrollList.AddItem(new StatisticItem(statLeft.displayName, statLeft, statRight));
		}
	}

}
