/*
 * Scene-wide singleton that turns game events into statistics. While enabled it listens for
 * unit-died, harvest-returned and unit-spawned messages and increments StatsManager counters keyed
 * by stat name and player side. It also owns a Stopwatch for timing a match, driven through start,
 * pause, resume and stop calls and read back as the last clocked time or the time since start.
 */
using UnityEngine;

public class RegisterStatManager : MonoBehaviour
{
	private static RegisterStatManager _current = null;
	public static RegisterStatManager Current
	{
		get { return _current; }
	}
	
	private Stopwatch _lastMatchStopWatch;
	
	private void Awake()
	{
		_current = this;
		
		_lastMatchStopWatch = new Stopwatch();
	}
	
	private void OnEnable()
	{
		// Listeners are added here and removed in OnDisable with the same callbacks, so a disabled
		// manager stops counting.
		Messenger<UnitBase, UnitBase>.AddListener(DelegateString.NotifyUnitDied.ToString(), new Callback<UnitBase, UnitBase>(OnUnitDied));
		Messenger<HarvestUnit>.AddListener(DelegateString.NotifyHarvestUnitReturnedToBase.ToString(), new Callback<HarvestUnit>(OnNotifyHarvestUnitReturnedToBase));
		Messenger<LivingUnit, Player>.AddListener(DelegateString.NotifyUnitSpawned.ToString(), new Callback<LivingUnit, Player>(OnNotifyUnitSpawned));
	}
		
	private void OnDisable()
	{
		Messenger<UnitBase, UnitBase>.RemoveListener(DelegateString.NotifyUnitDied.ToString(), new Callback<UnitBase, UnitBase>(OnUnitDied));
		Messenger<HarvestUnit>.RemoveListener(DelegateString.NotifyHarvestUnitReturnedToBase.ToString(), new Callback<HarvestUnit>(OnNotifyHarvestUnitReturnedToBase));
		Messenger<LivingUnit, Player>.RemoveListener(DelegateString.NotifyUnitSpawned.ToString(), new Callback<LivingUnit, Player>(OnNotifyUnitSpawned));
	}
	
	public void Reset()
	{
		// Clears both the shared stats and the match stopwatch, ready for a new match.
		StatsManager.Current.Reset();
		_lastMatchStopWatch.Reset();
	}
	
	public void StartMatchStopWatch()
	{
		_lastMatchStopWatch.Start();
	}
	
	public void PauseMatchStopWatch()
	{
		_lastMatchStopWatch.Pause();
	}
	
	public void ResumeMatchStopWatch()
	{
		_lastMatchStopWatch.Resume();
	}
	
	public void StopMatchStopWatch()
	{
		_lastMatchStopWatch.Stop();
	}
	
	public float GetMatchStopWatchLastClockedTime()
	{
		return _lastMatchStopWatch.LastClockedTime;
	}
	
	public float GetMatchStopWatchTimeSinceStart()
	{
		return _lastMatchStopWatch.GetElapsedTimeSinceStart();
	}
	
	private void OnUnitDied(UnitBase unit, UnitBase killedBy)
	{
		// Deaths of BuildingUnit objects are never counted. Other kills are credited to the
		// killer's side, so each kill adds 1 to UnitsKilled for that side.
		if(unit.GetType() != typeof(BuildingUnit))
		{
			// Only un-neutral units can be killed by a unit		
			if (killedBy != null)
			{
				StatsManager.Current.IncreaseStatValue(EStat.UnitsKilled.ToString(), killedBy.ownedByPlayer.PlayerSide.ToString());
			}
		}
	}
	
	private void OnNotifyHarvestUnitReturnedToBase(HarvestUnit unit)
	{
		// Adds the whole amount the harvester was carrying when it reached base, not 1.
		StatsManager.Current.IncreaseStatValue(EStat.ResourcesHarvested.ToString(), unit.ResourceCurrentCarryAmount, unit.ownedByPlayer.PlayerSide.ToString());
	}
	
	private void OnNotifyUnitSpawned(LivingUnit unit, Player player)
	{
		// Each listed unit type increments its own built counter for the spawning player's side;
		// types that are not listed are not counted.
		switch (unit.unitType)
		{
		case UnitType.Peasant:
			StatsManager.Current.IncreaseStatValue(EStat.PeasantsBuilt.ToString(), player.PlayerSide.ToString());
			break;
		case UnitType.Footman:
			StatsManager.Current.IncreaseStatValue(EStat.FootmenBuilt.ToString(), player.PlayerSide.ToString());
			break;
		case UnitType.Archer:
			StatsManager.Current.IncreaseStatValue(EStat.ArchersBuilt.ToString(), player.PlayerSide.ToString());
			break;
		case UnitType.Knight:
			StatsManager.Current.IncreaseStatValue(EStat.KnightsBuilt.ToString(), player.PlayerSide.ToString());
			break;
		case UnitType.Rogue:
			StatsManager.Current.IncreaseStatValue(EStat.RoguesBuilt.ToString(), player.PlayerSide.ToString());
			break;
		case UnitType.Wizard:
			StatsManager.Current.IncreaseStatValue(EStat.WizardsBuilt.ToString(), player.PlayerSide.ToString());
			break;
		case UnitType.Warlock:
			StatsManager.Current.IncreaseStatValue(EStat.WarlocksBuilt.ToString(), player.PlayerSide.ToString());
			break;
		case UnitType.Demolition:
			StatsManager.Current.IncreaseStatValue(EStat.DemosBuilt.ToString(), player.PlayerSide.ToString());
			break;
		case UnitType.Tank:
			StatsManager.Current.IncreaseStatValue(EStat.TanksBuilt.ToString(), player.PlayerSide.ToString());
			break;
		}
	}
	
	private void OnDestroy()
	{
		// Clears the static reference so Current does not return a destroyed manager.
		_current = null;
	}
}
