/*
 * Holds one side's match state: capped resources, three buildings, a HUD, the selected units, and
 * throttled under-attack notices and sounds. Initialize can run more than once; _initialized
 * limits some steps to the first call, such as moving the towers and hiding a computer player's
 * HUD. Every resource change is broadcast through Messenger as NotifyPlayerResourcesUpdated. The
 * ApplyEarthquake coroutine drains building health toward sudden-death levels, and NotifyGameEnded
 * stops its particles and this component's coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour 
{	
	/// <summary>
	/// Seconds between notices, counted from _lastShownNotificationTime; Initialize resets that to
	/// the current time, so no notice shows for the first 8 seconds.
	/// </summary>
	private const float BUILDING_UNDER_ATTACK_NOTIFICATION_COOLDOWN = 8f;
	private const float TIME_BETWEEN_BASE_UNDER_ATTACK_SOUNDS = 60.0f; 
	public PlayerController playerController;
	public BuildingUnit[] allPlayerBuildings;
	
	public BuildingUnit homeBase;
	public BuildingUnit magicTower;
	public BuildingUnit missileTower;
	
	public TowerWizard towerWizard;
	public CannonTurret cannonTurret;
	
	public GameObject playerHudManagerPrefab;
	private PlayerHUDManager _playerHudManager;
		
	public Transform flippedMagicTowerPosition;
	public Transform flippedMissileTowerPosition;
	private List<SelectedUnit> _selectedUnits;
	private bool _initialized = false;
		
	private PlayerSide _playerSide;
	private PlayerColor _playerColor;
	
	private int _handicap;
		
	private float _resources;
	private float _maxResources;
	private float _lastShownNotificationTime;
	/// <summary>
	/// Starting at -60 lets the first sound of each color play as soon as Time.time is above 0,
	/// since -60 + 60 = 0.
	/// </summary>
	private float _lastBuildingUnderAttackSoundTimeRed = -60.0f;
	private float _lastBuildingUnderAttackSoundTimeBlue = -60.0f;
	
	public PlayerHUDManager PlayerHudManager{ get{ return _playerHudManager; }}
	public List<SelectedUnit> SelectedUnits{ get{ return _selectedUnits; }}
	public bool Initiliazed{ get{ return _initialized; }}
	public PlayerSide PlayerSide{ get{ return _playerSide; }}
	public PlayerColor PlayerColor{ get{ return _playerColor; }}
	
	public string OnSetupForRelease()
	{
		return "Hi This is a Player script! I should not be in this scene, I should only be instantiated at runtime by the PlayerManager!";
	}
		
	/// <summary>
	/// Left faces +x and every other side faces -x; invert swaps the two.
	/// </summary>
	public Vector3 GetDefaultPlayerDirection(bool invert = false)
	{
		// Normal Order
		if(_playerSide == PlayerSide.Left)
		{
			if(invert == false)
			{
				return Vector3.right;
			}
			else
			{
				return Vector3.left;
			}
		}
		// Opposite Order
		else
		{
			if(invert == false)
			{
				return Vector3.left;
			}
			else
			{
				return Vector3.right;
			}
		}
	}
	
	public int Handicap{ get{ return _handicap; }}
	
	#region Resources
	/// <summary>
	/// Lowers a gain so the total lands exactly on the cap; for example, 80 resources with a cap of
	/// 100 and a gain of 30 gives 20. Negative amounts pass through unless the total is already
	/// over the cap, and nothing stops the total from going below zero.
	/// </summary>
	private float GetModifiedRegenSoCapIsMaintained(float regenAmount)
	{
		float totalResourcesToBe = Resources + regenAmount;
		float modifedAmount = regenAmount;
		
		if(totalResourcesToBe > MaxResources)
		{
			modifedAmount = MaxResources - Resources;
		}
		
		return modifedAmount;
	}
	
	/// <summary>
	/// Takes both gains and costs, so a negative modifier spends resources.
	/// </summary>
	public void AddRemovePlayerResources(float modifier)
	{
		float modifedResources = GetModifiedRegenSoCapIsMaintained(modifier);
		
		SetResources( _resources + modifedResources);
	}
	
	private void SetResources(float newAmount)
	{
		_resources = newAmount;
		
		Messenger<Player>.Invoke("NotifyPlayerResourcesUpdated", this);
	}
	
	public float Resources{ get{ return _resources; } }
	public float MaxResources{ get{ return _maxResources; } }
	
	/// <summary>
	/// Does not clamp current resources or broadcast; the next AddRemovePlayerResources call pulls
	/// the total back toward the new cap.
	/// </summary>
	public void OverrideMaxResources(float newMaxResources)
	{
		_maxResources = newMaxResources;
	}
	#endregion
	
	public void _DEPRECATED_MOVED_TO_INITIALIZE_Reset(float resources, float maxResources, float maxBaseHealth, float maxArcherHealth, float maxMortarHealth)
	{
	}
	
	private void OnEnable()
	{
		// Subscribes while enabled; OnDisable removes the same handler so a disabled player gets
		// no game-end call.
		Messenger.AddListener("NotifyGameEnded", OnNotifyGameEnded);
	}
	
	private void OnDisable()
	{
		Messenger.RemoveListener("NotifyGameEnded", OnNotifyGameEnded);
	}
	
	/// <summary>
	/// Stops the particles on all three buildings and any coroutines running on this component,
	/// such as an earthquake started here.
	/// </summary>
	void OnNotifyGameEnded()
	{
		magicTower.StopEarthquakeParticleSystem();
		homeBase.StopEarthquakeParticleSystem();
		missileTower.StopEarthquakeParticleSystem();
		
		StopAllCoroutines();
	}
		
	void Awake()
	{
		
	}
	
	void Start()
	{
		homeBase.ownedByPlayer = this;
		magicTower.ownedByPlayer = this;
		missileTower.ownedByPlayer = this;
	}
	
	public void BuildingUnderAttack(BuildingUnit building)
	{
		// Notices go only to a human controller, at most once per cooldown window.
		if(((Time.time - _lastShownNotificationTime) > BUILDING_UNDER_ATTACK_NOTIFICATION_COOLDOWN) && playerController == PlayerController.Human)
		{
			ShowBuildingUnderAttackNotice(building);
			_lastShownNotificationTime = Time.time;
		}
	}
	
	public void ShowBuildingUnderAttackNotice(BuildingUnit building)
	{
		// No notice or sound plays during the tutorial. The sound only plays alongside a notice,
		// so it is limited by the 8 second notice cooldown and also by its own 60 second timer per
		// color.
		if(GameManager.Current.IsTutorialActive == false)
		{
			if(this.PlayerSide == PlayerSide.Left)
			{
				GameNoticeManager.Current.AddMessage("Base under attack", 3.0f,  GameNoticeManager.GameNoticePosition.LeftPlayer);
				TryToPlayBaseUnderAttackSound();
			}
			else
			{
				GameNoticeManager.Current.AddMessage("Base under attack", 3.0f,  GameNoticeManager.GameNoticePosition.RightPlayer);
				TryToPlayBaseUnderAttackSound();
			}
		}
	}
	
	private void TryToPlayBaseUnderAttackSound()
	{
		// Red and blue keep separate timers; any other color plays no sound.
		if(_playerColor == global::PlayerColor.Red 
			&& Time.time > _lastBuildingUnderAttackSoundTimeRed + TIME_BETWEEN_BASE_UNDER_ATTACK_SOUNDS)
		{
			SoundManager.Current.Play(GameSounds.BaseUnderAttackRed);
			_lastBuildingUnderAttackSoundTimeRed = Time.time;
		}
		else if(_playerColor == global::PlayerColor.Blue
			&& Time.time > _lastBuildingUnderAttackSoundTimeBlue + TIME_BETWEEN_BASE_UNDER_ATTACK_SOUNDS)
		{
			SoundManager.Current.Play(GameSounds.BaseUnderAttackBlue);
			_lastBuildingUnderAttackSoundTimeBlue = Time.time;
		}
	}
		
	/// <summary>
	/// The HUD is created on the first call only and re-parented on each call. ResetResources runs
	/// before the buildings are set up, and each building gets its max health before
	/// InitializeBuildingUnit. The selectedUnits list is stored as the same reference, not copied.
	/// </summary>
	public void Initialize(PlayerSide playerSide, PlayerColor playerColor, List<SelectedUnit> selectedUnits, LevelSetting levelSetting)
	{
		if(_playerHudManager == null)
		{		
			_playerHudManager = InstantiateUtility.Instantiate<PlayerHUDManager>(playerHudManagerPrefab);
		}
		
		_playerHudManager.transform.parent = this.transform;
		_playerHudManager.transform.localPosition = Vector3.zero;
		_playerHudManager.player = this;
		
		_playerColor = playerColor;
		_playerSide = playerSide;
		_selectedUnits = selectedUnits;
				
		if(_initialized == false)
		{
			InvertHUDIfNeeded();
		}
		
		ResetResources();
		
		float buildingHealth = CRGameSettingsManager.Current.GetActiveGameSettings().GetPlayerMaxBaseHealth();
		float turretHealth = CRGameSettingsManager.Current.GetActiveGameSettings().GetPlayerMaxArcherHealth();
		float towerHealth = CRGameSettingsManager.Current.GetActiveGameSettings().GetPlayerMaxMortarHealth();
		
		homeBase.SetMaxHealth(buildingHealth, true);
		homeBase.InitializeBuildingUnit(this);
		
		// Tower positions are swapped only on the first call, when the level flags this side as
		// flipped.
		if(_initialized == false)
		{
			// This moves the towers not the player, I think that's cool...
			
			if((PlayerSide == PlayerSide.Left && levelSetting.leftSideFlippedTowerPositions)
			|| (PlayerSide == PlayerSide.Right && levelSetting.rightSideFlippedTowerPositions))
			{
				missileTower.transform.position = flippedMissileTowerPosition.transform.position;
				magicTower.transform.position = flippedMagicTowerPosition.transform.position;
			}
		}
		
		magicTower.SetMaxHealth(turretHealth, true);
		magicTower.InitializeBuildingUnit(this);
		
		missileTower.SetMaxHealth(towerHealth, true);
		missileTower.InitializeBuildingUnit(this);

		// Runs after the magic tower has been set up, since it receives that tower.
		towerWizard.Initialize(this, magicTower);
		
		if(_initialized == false && playerController == PlayerController.Computer)
		{
			_playerHudManager.TurnOffHUD();
		}
		
		_playerHudManager.unitMenuBar.UpdateSuperWeaponBadgeCount();
		
		// Restarts the notice cooldown, so each new round opens with 8 quiet seconds.
		_lastShownNotificationTime = Time.time;
		
		// Broadcasts the current amount again, now after the HUD and buildings are set up.
		SetResources( _resources );
		
		_initialized = true;
	}
	
	public void ResetResources()
	{
		_resources = CRGameSettingsManager.Current.GetActiveGameSettings().GetPlayerStartResources();
		_maxResources = CRGameSettingsManager.Current.GetActiveGameSettings().GetPlayerMaxResources();
		
		Messenger<Player>.Invoke("NotifyPlayerResourcesUpdated", this);
	}
	
	public void SetHandicap(int handicap)
	{
		_handicap = handicap;
	}
	
	/// <summary>
	/// Returns the settings of the first selected unit with this type, or null if none matches; it
	/// needs Initialize to have set the list first, because a foreach over a null list throws.
	/// </summary>
	public UnitUpgradeSettings GetUnitUpgradeSettings(UnitType unitType)
	{
		UnitUpgradeSettings upgradeSettings = null;
		
		foreach(SelectedUnit unit  in _selectedUnits)
		{
			if(unit.unitType == unitType)
			{
				return unit.unitUpgradeSettings;
			}
		}
		
		return upgradeSettings;
	}
	
	private void InvertHUDIfNeeded()
	{
		if(PlayerSide == PlayerSide.Left)
		{
			
		}
	}
	
	#region Positions
	/// <summary>
	/// Keeps the unit's y and z and takes only x from the home base center.
	/// </summary>
	public Vector3 GetRelativeTerritoryEndPosition(Vector3 unitPosition)
	{
		Vector3 relativeEndPosition = unitPosition;
		relativeEndPosition.x = homeBase.GetCenterPosition().x;
		return relativeEndPosition;
	}
	#endregion
	
	/// <summary>
	/// Each building's target health is Lerp(start health, max health × sudden-death percentage,
	/// progress), and it is damaged by the gap between its current and target health. For example,
	/// with a start of 1000, a max of 1000 and 0.25, the floor is 250 and the target at half time
	/// is 625. Mathf.Lerp clamps progress at 1, so after totalEarthquakeTime the target holds at
	/// the floor.
	/// </summary>
	public IEnumerator ApplyEarthquake(float totalEarthquakeTime)
	{
		bool magicTowerHasReachedSuddenDeathDamage = false;
		bool homeBaseHasReachedSuddenDeathDamage = false;
		bool missileTowerHasReachedSuddenDeathDamage = false;
		
		float magicTowerStartHealth = magicTower.CurrentHealth;
		float homeBaseStartHealth = homeBase.CurrentHealth;
		float missleTurretStartHealth = missileTower.CurrentHealth;
		
		float suddenDeathHealthPercentage = CRGameSettingsManager.Current.GetActiveGameSettings().GetSuddenDeathEndPercentage();
		
		float newmagicTowerSuddenDeathHealth = CRGameSettingsManager.Current.GetActiveGameSettings().GetPlayerMaxArcherHealth() * suddenDeathHealthPercentage;
		float newHomeBaseSuddenDeathHealth = CRGameSettingsManager.Current.GetActiveGameSettings().GetPlayerMaxBaseHealth() * suddenDeathHealthPercentage;
		float newMissileTowerSuddenDeathHealth = CRGameSettingsManager.Current.GetActiveGameSettings().GetPlayerMaxMortarHealth() * suddenDeathHealthPercentage;
		
		magicTower.PlayEarthquakeParticleSystem();
		homeBase.PlayEarthquakeParticleSystem();
		missileTower.PlayEarthquakeParticleSystem();
		
		float startTime = Time.time;
		float endTime = startTime + totalEarthquakeTime;
		float elapsedTime = Time.time - startTime;
		float progress = elapsedTime / totalEarthquakeTime;
				
		// The loop ends only once every building is killed or at or below its floor.
		while( (magicTowerHasReachedSuddenDeathDamage == false 
			|| homeBaseHasReachedSuddenDeathDamage == false 
			|| missileTowerHasReachedSuddenDeathDamage == false ) )
		{
			elapsedTime = Time.time - startTime;
			progress = elapsedTime / totalEarthquakeTime;
			
			if(magicTower.IsKilled == false && magicTower.CurrentHealth > newmagicTowerSuddenDeathHealth)
			{
				magicTower.Damage(0.0f, magicTower.CurrentHealth - Mathf.Lerp(magicTowerStartHealth, newmagicTowerSuddenDeathHealth, progress), false, null, false, null );
			}
			else
			{
				magicTowerHasReachedSuddenDeathDamage = true;
			}
			
			if(homeBase.IsKilled == false && homeBase.CurrentHealth > newHomeBaseSuddenDeathHealth)
			{
				homeBase.Damage(0.0f, homeBase.CurrentHealth - Mathf.Lerp(homeBaseStartHealth, newHomeBaseSuddenDeathHealth, progress), false, null, false, null );
			}
			else
			{
				homeBaseHasReachedSuddenDeathDamage = true;
			}
			
			if(missileTower.IsKilled == false && missileTower.CurrentHealth > newMissileTowerSuddenDeathHealth)
			{
				missileTower.Damage(0.0f, missileTower.CurrentHealth - Mathf.Lerp(missleTurretStartHealth, newMissileTowerSuddenDeathHealth, progress), false, null, false, null );
			}
			else
			{
				missileTowerHasReachedSuddenDeathDamage = true;
			}
						
			// WaitForSeconds resumes no sooner than the next frame, so health is updated at most
			// once per frame.
			yield return new WaitForSeconds(0.01f);
		}
		
		// The particles stop here on normal completion; the game-end handler stops them when the
		// match ends first.
		magicTower.StopEarthquakeParticleSystem();
		homeBase.StopEarthquakeParticleSystem();
		missileTower.StopEarthquakeParticleSystem();
	}
}
