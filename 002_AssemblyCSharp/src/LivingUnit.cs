/*
 * Drives one living combat unit: its stats, animation, facing, targeting, guarding, stealth and
 * kill-based levelling. Awake builds the state machine, buff manager, threat tracker, health bar
 * and level badge, and InitializeLivingUnit then resets every stat from the active game settings
 * each time the unit is spawned for a player. Final stats come from base values times keyed
 * StackingMultiplier stacks (from buffs, guarding, stealth and kill level) times optional upgrade
 * settings, and are read through properties whenever they are needed. Damage feeds the threat
 * manager and breaks stealth. Death and despawn run as coroutines that play the animation or fade
 * and then hand the unit back to UnitManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LivingUnit: UnitBase
{
	#region Constants
	//Movement speed multipliers
	public const string MULTIPLIER_MOVE_SPEED_TUTORIAL_SPEED_UP = "MULTIPLIER_MOVE_SPEED_TUTORIAL_SPEED_UP";	
	public const string MULTIPLIER_MOVE_SPEED_SLOW_ZONE = "MULTIPLIER_MOVE_SPEED_SLOW_ZONE";
	public const string MULTIPLIER_MOVE_SPEED_FROST_DEBUFF = "MULTIPLIER_MOVE_SPEED_FROST_DEBUFF";
	public const string MULTIPLIER_MOVE_SPEED_STEALTH = "MULTIPLIER_MOVE_SPEED_STEALTH";
	public const string MULTIPLIER_MOVE_SPEED_ENRAGE_BUFF = "MULTIPLIER_MOVE_SPEED_ENRAGE_BUFF";

	//Attack speed multipliers
	public const string MULTIPLIER_ATTACK_SPEED_ENRAGE_BUFF = "MULTIPLIER_ATTACK_SPEED_ENRAGE_BUFF";
	
	//Damage multipliers
	public const string MULTIPLIER_DAMAGE_UNIT_KILL_LEVEL = "MULTIPLIER_DAMAGE_UNIT_KILL_LEVEL";

	//Health multipliers
	public const string MULTIPLIER_HEALTH_UNIT_KILL_LEVEL = "MULTIPLIER_HEALTH_UNIT_KILL_LEVEL";

	//Attack range Multipliers
	public const string MULTIPLIER_ATTACK_RANGE_GUARD = "MULTIPLIER_ATTACK_RANGE_GUARD";
	
	public const string MULTIPLIER_DAMAGE_GUARD = "MULTIPLIER_DAMAGE_GUARD";
	#endregion
	
	#region Player set variables
	public PackedSprite blueUnitSprite;
	public BuffDebuffManager buffDebuffManager;
	[NotEditable("Set in Awake", typeof(PackedSprite))] public PackedSprite levelSymbolSprite;
	public Transform levelSymbolPosition;
	public UnitAnimation currentAnimation;
	public CustomAttackAnimation customAttackAnimation;
	public CustomAttack customAttack;
	public CustomAttackMode customAttackMode;
	public Transform depthCalculationPoint;
	public GameObject fireProjectile;
	public Transform fireProjectileFromPosition;
	public Transform unitSpritesPivot;
	public PackedSprite redUnitSprite;
	public GuardZone reservedGuardZone;
	public UnitPriorityTable attackPriority;
	public StateManager stateManager;
	public int dealDamageFrame = 15;
	private bool _stealthActive;
	public bool stealthedUnit;
	private float _stealthDetectRange = 10;
	public bool StealthActive { get { return _stealthActive; } }
	private bool _originalStealthedUnit;
	private bool _stealthedThroughUpgrade;
	private float _stealthDetectRangeSquared;
	public float StealthDetectRangeSqr { get { return _stealthDetectRangeSquared; } }
	public TargetType targetType = TargetType.None;
	private bool _initialized;
	public AttackZone targetAttackZone;
	public UnitBase targetUnit;
	public PackedSprite unitSprite;
	public Transform unitBody;
	public UnitChestEffect unitChestEffect;
	#endregion
	
	#region Private variables
	private AttackZone _attackZone;
	private float _dealDamageDelay;
	private float _attackAnimationLength;
	private ExtNavMeshAgent _extNavMeshAgent;
	private bool _hasGuardedOnce;
	private bool _isGuarding;
	/// <summary>
	/// Mirrors the sprite pivot's rotation so SetLookingDirection can skip redundant rotations;
	/// starts Right, matching an unrotated pivot.
	/// </summary>
	private LivingUnit.LookingDirection _lookingDirection = LookingDirection.Right;
	/// <summary>
	/// Keyed multiplier stacks reset by InitializeLivingUnit; properties such as MoveSpeed and
	/// AttackRange multiply their base value by CurrentMultiplier on every read.
	/// </summary>
	private StackingMultiplier _moveSpeedMultiplier = new StackingMultiplier();
	private StackingMultiplier _damageMultiplier = new StackingMultiplier();
	private StackingMultiplier _attackCooldownMultiplier = new StackingMultiplier();
	private StackingMultiplier _attackRangeMultiplier = new StackingMultiplier();
	/// <summary>
	/// Holds the pending RestoreStealthCR so a new hit can stop and restart the stealth cooldown
	/// instead of stacking several waits.
	/// </summary>
	private ExtCoroutine _restoreStealthCR;
	private Vector3 _spawnPosition;
	private Transform _spriteTransform;
	private ThreatManager _threatManager;
	private int _currentUnitKillsUpgradeLevel = 0;
	/// <summary>
	/// Kill-level cap; SetUnitKillsUpgradeLevel clamps to it, and the heroic stat bonus scales as
	/// current level divided by this value.
	/// </summary>
	private int _maxUnitKillsUpgradeLevel = 3;
	private int _killsThisLevel = 0;
	/// <summary>
	/// Time of the last initialization; UpdateLookingDirection ignores movement for the first 0.75
	/// s after it unless the unit has a target.
	/// </summary>
	private float _spawnTime;
	#endregion
	
	#region Public variables
	public int unitGroupId = -1;
	public float fireProjectileHeight;
	public bool ignoreOtherLivingUnits;
	public bool isRanged;
	public bool moveThroughOtherUnits;
	#endregion
	
	#region Public properties
	public bool attacksBarricades = true;
	
	public bool IsGuarding { get { return _isGuarding; } }
	
	public Vector3 SpawnPosition { get { return _spawnPosition; } }
	#endregion
	
	#region XML member properties
	public int MaxUnitKillsUpgradeLevel { get { return _maxUnitKillsUpgradeLevel; } }
	public int CurrentUnitKillsUpgradeLevel { get { return _currentUnitKillsUpgradeLevel; } }
	
	private float _attackCooldown = 1f;
	/// <summary>
	/// A larger multiplier gives a longer cooldown, i.e. slower attacks; e.g. base 1.0 with a
	/// stacked multiplier of 0.8 gives 0.8 s. An upgrade multiplier of zero or below is ignored
	/// rather than zeroing the cooldown.
	/// </summary>
	public float AttackCooldown { 
		get{
			float ret = _attackCooldown * _attackCooldownMultiplier.CurrentMultiplier;
			if (_activeUnitUpgradeSettings != null && _activeUnitUpgradeSettings.attackCooldownMultiplier > 0)
				ret *= _activeUnitUpgradeSettings.attackCooldownMultiplier;
			return ret;
		}
	}
	
	private float _attackRange = 1;
	/// <summary>
	/// Range is measured from the unit's edge, so bodyRadius is added after scaling; e.g. base 1.5,
	/// stack 1.2, no upgrade, bodyRadius 0.3 gives 1.5 × 1.2 + 0.3 = 2.1.
	/// </summary>
	public float AttackRange { 
		get {
			
			float ret = _attackRange * _attackRangeMultiplier.CurrentMultiplier;
			if (_activeUnitUpgradeSettings != null && _activeUnitUpgradeSettings.attackRangeMultiplier > 0)
				ret *= _activeUnitUpgradeSettings.attackRangeMultiplier;
			ret += bodyRadius;
			return ret;
		}
	}
	
	private float _crittChance = 0.1f;
	public float CrittChance {
		get {
			float ret = _crittChance;
			
			return ret;
		}
	}
	
	private float _crittModifier = 2f;
	public float CrittModifier {
		get {
			float ret = _crittModifier;
			
			return ret;
		}
	}
	
	private float _enemyDetectRange = 2.5f;
	/// <summary>
	/// The global follow range never drops below this unit's detect range; e.g. setting 2 with
	/// EnemyDetectRange 3 returns 3.
	/// </summary>
	public float EnemyMaxFollowRange { 
		get { 
			float settingValue = CRGameSettingsManager.Current.GetActiveGameSettings().unitSettings.unitsEnemyMaxFollowRange;
			if (settingValue < EnemyDetectRange)
				return EnemyDetectRange;
			return settingValue; 
		} 
	}
	
	/// <summary>
	/// Raised to AttackRange when smaller, so a unit always detects anything it could hit; e.g.
	/// base 2.5 with AttackRange 3 returns 3.
	/// </summary>
	public float EnemyDetectRange { 
		get { 
			float ret = _enemyDetectRange;
			//Enemy detect range must be at least the attack range
			if (ret < AttackRange)
				ret = AttackRange; 
			return ret; 
		} 
	}
	
	private float __maxDamage = 2;
	/// <summary>
	/// All four damage properties share the same damage stack and upgrade damageMultiplier, so one
	/// damage buff scales min, max and piercing alike.
	/// </summary>
	public float MaxDamage { 
		get {
			float ret = __maxDamage * _damageMultiplier.CurrentMultiplier;
			if (_activeUnitUpgradeSettings != null && _activeUnitUpgradeSettings.damageMultiplier > 0)
				ret *= _activeUnitUpgradeSettings.damageMultiplier;
			return ret;
		}
	}
	
	private float __maxPiercingDamage = 2;
	/// <summary>
	/// Gets the max potential Piercing damage that this unit can deal. Calculated from all buffs and weapons etc.
	/// </summary>
	public float MaxPiercingDamage { 
		get {
			float ret = __maxPiercingDamage * _damageMultiplier.CurrentMultiplier;
			if (_activeUnitUpgradeSettings != null && _activeUnitUpgradeSettings.damageMultiplier > 0)
				ret *= _activeUnitUpgradeSettings.damageMultiplier;
			return ret;
		}
	}
	
	private float __minDamage = 1;
	public float MinDamage { 
		get {
			float ret = __minDamage * _damageMultiplier.CurrentMultiplier;
			if (_activeUnitUpgradeSettings != null && _activeUnitUpgradeSettings.damageMultiplier > 0)
				ret *= _activeUnitUpgradeSettings.damageMultiplier;
			return ret; 
		}
	}
	
	private float __minPiercingDamage = 1;
	/// <summary>
	/// Gets the min potential Piercing damage that this unit can deal. Calculated from all buffs and weapons etc.
	/// </summary>
	public float MinPiercingDamage { 
		get {
			float ret = __minPiercingDamage * _damageMultiplier.CurrentMultiplier;
			if (_activeUnitUpgradeSettings != null && _activeUnitUpgradeSettings.damageMultiplier > 0)
				ret *= _activeUnitUpgradeSettings.damageMultiplier;
			return ret;
		}
	}
	
	private float _moveSpeed = 1f;
	/// <summary>
	/// Read by UpdateNavMeshAgentMoveSpeed; the agent's speed is only refreshed when the move-speed
	/// stack changes or the unit is initialized, not on every read.
	/// </summary>
	public float MoveSpeed { 
		get {
			float ret = _moveSpeed * _moveSpeedMultiplier.CurrentMultiplier;
			if (_activeUnitUpgradeSettings != null && _activeUnitUpgradeSettings.movementSpeedMultiplier > 0)
				ret *= _activeUnitUpgradeSettings.movementSpeedMultiplier;
			return ret;
		}
	}
	
	private float _projectileVelocity;
	public float ProjectileVelocity { 
		get { 
			return _projectileVelocity; 
		} 
	}
	#endregion
	
	#region Internal management
	private bool _enragedColorOn = false;
	protected UnitUpgradeSettings _activeUnitUpgradeSettings;
	/// <summary>
	/// Tracks the last position whose horizontal offset exceeded _lastPositionThreshold;
	/// UpdateLookingDirection compares against it to decide facing, and clearing the valid flag
	/// makes the next call re-anchor instead of turning.
	/// </summary>
	private bool _lastPositionAboveThresholdValid = false;
	private Vector3 _lastPositionAboveThreshold;
	private float _lastPositionThreshold;
	private float _lastPositionThresholdSqr;
	private Vector3 _lastMovingDirection;
	#endregion
	
	public float GetRemainingMovingDistance()
	{
		return _extNavMeshAgent.GetRemainingDistance();
	}
	
	public float GetRemainingSqrMovingDistance()
	{
		return _extNavMeshAgent.GetRemainingSqrDistance();
	}
	
	
	public void ActivateOrRefreshBuffDebuff<T>() {
		buffDebuffManager.ActivateOrRefreshBuff<T>();
	}
	
	/// <summary>
	/// Movement is the only stat pushed to the nav agent immediately; the other Add/Remove methods
	/// only change a stack that the properties read lazily.
	/// </summary>
	public void AddMoveSpeedMultiplier(string key, float moveSpeedMultiplier, bool updateOldValueIfAlreadyExists)
	{
		_moveSpeedMultiplier.AddMultiplier(key, moveSpeedMultiplier, updateOldValueIfAlreadyExists);
		UpdateNavMeshAgentMoveSpeed();
	}
	
	public void AddAttackSpeedMultiplier(string key, float attackSpeedMultiplier, bool updateOldValueIfAlreadyExists)
	{
		_attackCooldownMultiplier.AddMultiplier(key, attackSpeedMultiplier, updateOldValueIfAlreadyExists);
	}
	
	public void AddDamageMultiplier(string key, float damageMultiplier, bool updateOldValueIfAlreadyExists)
	{
		_damageMultiplier.AddMultiplier(key, damageMultiplier, updateOldValueIfAlreadyExists);
	}
	
	public void AddAttackRangeMultiplier(string key, float attackRangeMultiplier, bool updateOldValueIfAlreadyExists)
	{
		_attackRangeMultiplier.AddMultiplier(key, attackRangeMultiplier, updateOldValueIfAlreadyExists);
	}
	
	public void RemoveMoveSpeedMultiplier(string key)
	{
		_moveSpeedMultiplier.RemoveMultiplier(key);
		UpdateNavMeshAgentMoveSpeed();
	}
	
	public void RemoveAttackSpeedMultiplier(string key)
	{
		_attackCooldownMultiplier.RemoveMultiplier(key);
	}
	
	public void RemoveDamageMultiplier(string key)
	{
		_damageMultiplier.RemoveMultiplier(key);
	}
	
	public void RemoveAttackRangeMultiplier(string key)
	{
		_attackRangeMultiplier.RemoveMultiplier(key);
	}
	
	public event System.Action Initialized;
	
	/// <summary>
	/// Tints red while keeping the sprite's current alpha, so it does not undo a stealth or spawn
	/// fade; the flag lets the spawn fade-in callback reapply the tint.
	/// </summary>
	public void AddEnragedSpriteColor()
	{
		_enragedColorOn = true;
		unitSprite.SetColor(new Color(0.8f,0.5f,0.5f,unitSprite.Color.a));		
	}
	
	/// <summary>
	/// Restores the neutral half-intensity grey that Colors.visibleHalf also applies at
	/// initialization, again keeping alpha.
	/// </summary>
	public void RemoveEnragedSpriteColor()
	{
		_enragedColorOn = false;
		unitSprite.SetColor(new Color(0.5f,0.5f,0.5f,unitSprite.Color.a));		
	}
	
	/// <summary>
	/// Without a custom animation the sprite attack clip is played; its timing was set by
	/// UpdateAttackAnimationTimings to span one attack cooldown.
	/// </summary>
	public void AttackAnimationOnce()
	{
		if(customAttackAnimation==null) 
			SetAnimation(unitType +"Attack");
		else 
			customAttackAnimation.StartAttack();
		
		currentAnimation = UnitAnimation.Attacking;
	}
	
	/// <summary>
	/// Unity entry point; always builds the default state machine. Callers of the overload can pass
	/// false to keep an already assigned stateManager.
	/// </summary>
	public void Awake()
	{		
		Awake(true);
	}
	
	#region StateManagerCreating
	/// <summary>
	/// The state machine, buff manager and threat manager are created before the UnitManager check
	/// because later lookups need them; if no UnitManager exists the object destroys itself and
	/// skips the health bar, level badge, sprite choice and base Awake.
	/// </summary>
	public void Awake(bool createStateManager)
	{
		_lastPositionThreshold = 0.05f;
		_lastPositionThresholdSqr = _lastPositionThreshold * _lastPositionThreshold;
		
		if(createStateManager)
			stateManager = StateManager.Create(
					this,
					 false,
					new Idle(this),
					new DeployAndCheckBase(this),
					new LookingForPOI(this),
					new LookingForWinningPosition(this),
					new LookingForBuildings(this),
					new AttackingEnemy(this),
					new GoToGuardZone(this),
					new GoToChest(this),
					new Dead(this),
					new Despawn(this),
					new TargetDummy(this),
					new Unstucking(this)
					);
		
		buffDebuffManager = BuffDebuffManager.Create(this, new FrostSlowDebuff(this), new EnrageBuff(this));
		
		_threatManager = new ThreatManager(this);
		
		if(UnitManager.Current==null) { //sometime the awake is called before UnitManager.Current is set...
			Debug.LogError("Awake was called for a unit ("+this.gameObject.name+") but no UnitManager exists yet, this is probably a design prefab on the scene. Self destructing in... NOW!");
			GameObject.Destroy(this.gameObject);
			return;
		}
		
		_extNavMeshAgent = gameObject.GetComponent<ExtNavMeshAgent>();
		
		if (_extNavMeshAgent == null) {
			MsgBox.Show("ExtNavMeshAgent missing on: "+this.gameObject.name);
		}		
		
		healthBar = InstantiateUtility.Instantiate<UnitHealthBar>(UnitManager.Current.healthBarPrefab, false);
		InitializeHealthBar();
		
		levelSymbolSprite = InstantiateUtility.Instantiate<PackedSprite>(UnitManager.Current.levelSymbolPrefab, false);
		levelSymbolSprite.transform.parent = levelSymbolPosition;
		levelSymbolSprite.transform.localPosition = Vector3.zero;
	
		unitSprite = blueUnitSprite;

		// Only the first attack zone is used; GetAttackZone also always returns it regardless of
		// attacker.
		_attackZone = attackZones[0];
		
		base.Awake();
	}
	#endregion
	/// <summary>
	/// In edit mode it rebuilds the center object's sphere collider, layer, tag and UnitReference,
	/// hides both color sprites and returns a status message; at runtime (via InitializeLivingUnit)
	/// it only resizes the collider, attack zone and nav agent to bodyRadius and returns null.
	/// </summary>
	public string OnSetup(bool editMode)
	{
		if(editMode)
		{
			//Uppsetting collider
			foreach(SphereCollider sc in centerPosition.gameObject.GetComponents<SphereCollider>())
				DestroyImmediate(sc);
			
			centerPosition.gameObject.layer = LayerMask.NameToLayer("Units");
			centerPosition.gameObject.AddComponent<SphereCollider>();
			centerPosition.gameObject.tag = "Unit";
			
			UnitReference unitReference = centerPosition.GetComponent<UnitReference>();
			
			if(unitReference==null)
				unitReference = centerPosition.gameObject.AddComponent<UnitReference>();
			
			unitReference.unit = GetComponent<LivingUnit>();
			
			
			blueUnitSprite.gameObject.SetActive(false);
			redUnitSprite.gameObject.SetActive(false);
		}
		
		centerPosition.GetComponent<SphereCollider>().radius = bodyRadius;
		centerPosition.GetComponent<AttackZone>().zoneRadius = bodyRadius;
		
		this.GetComponent<NavMeshAgent>().radius = bodyRadius;
		
		// Negating the center's local z gives the attack zone an offset from the center back down
		// to the unit's feet.
		centerPosition.GetComponent<AttackZone>().footOffset = new Vector3(0, 0, - centerPosition.localPosition.z);
		
		if(editMode)
		{
			SphereCollider collider = GetComponent<SphereCollider>();
			
			if(collider!=null)
				DestroyImmediate(collider);
			
			return this.name + " setup!";
		}
		
		return null;
	}
	
	public void ClearTargetUnit()
	{
		SetTargetUnit(null);
	}
	
	/// <summary>
	/// Threat equals total incoming damage and is recorded after the base class applies it;
	/// self-inflicted or sourceless damage adds no threat. Any damage, even zero, breaks stealth
	/// and restarts the stealth cooldown.
	/// </summary>
	public override void Damage(float baseDamage, float piercingDamage, bool critt, UnitBase damageFrom, AttackZone attackZone) {
		float threatModifier = baseDamage + piercingDamage;
		
		if(CRGameSettingsManager.Current.offlineGameSettings.useBloodEffects && this.unitTypeCategory==UnitTypeCategory.LivingUnit) 
			BloodManager.Current.SpawnBloodHit(this.GetCenterPosition());
		
		base.Damage(baseDamage, piercingDamage, critt, damageFrom, attackZone);
		if(damageFrom != null && damageFrom != this)
		{
			_threatManager.AddThreat(threatModifier, damageFrom);
		}
		ExitStealth();
	}
	
	public void AddNonDamageThreat(float threatAmount, UnitBase damageFrom) {
		_threatManager.AddThreat(threatAmount, damageFrom);
	}
	
	public override void Despawn()
	{
		StartCoroutine(DespawnCR());
	}
	
	/// <summary>
	/// Order matters: the target is released and the state machine moved to Despawn before the 0.5
	/// s fade, and the unit is handed to UnitManager only after the fade so it stays visible while
	/// fading.
	/// </summary>
	public IEnumerator DespawnCR()
	{
		ClearTargetUnit();
		stateManager.GoToState<Despawn>();
		
		FadeSpriteUtility.FadeOutIncludeChildren(gameObject, 0.5f);
		yield return new WaitForSeconds(0.5f);
		
		UnitManager.Current.DestroyUnit(this);
		base.Despawn();
	}
	
	public void DisableUnitAvoidance()
	{
		_extNavMeshAgent.DisableAvoidance();
	}
	
	/// <summary>
	/// Units flagged to move through others keep avoidance disabled even when a state asks for it
	/// back.
	/// </summary>
	public void EnableUnitAvoidance()
	{			
		if(!moveThroughOtherUnits)
			_extNavMeshAgent.EnableAvoidance();
	}
	
	public override AttackZone GetAttackZone(UnitBase forUnit) {
		return attackZones[0];
	}
	
	public float GetDamageDelay()
	{
		return _dealDamageDelay;
	}
	
	public float GetAttackAnimationLength () {
		return _attackAnimationLength;
	}
	
	/// <summary>
	/// Falls back to the live transform when the cached _transform has not been assigned yet.
	/// </summary>
	public Vector3 GetFeetPosition()
	{
		if(_transform!=null)
			return _transform.position;
		else
			return this.transform.position;
	}
	
	public UnitBase GetHighestThreat() {
		return _threatManager.GetHighestThreat();
	}
	
	/// <summary>
	/// Returns 0 when the clip is missing, so callers that wait on it (such as KillCR) continue
	/// immediately.
	/// </summary>
	public float GetSpriteAnimationTime(string animationName)
	{
		UVAnimation anim = unitSprite.GetAnim(animationName);
		if(anim!=null)
			return anim.GetLength();
		else
			return 0f;
	}

	/// <summary>
	/// Requires a prior ReserveGuardZone; sets _hasGuardedOnce so the unit cannot reserve a zone
	/// again until StopGuarding(false). Guard bonuses use replace-on-add keys, so guarding twice
	/// does not stack them, and non-positive settings add nothing.
	/// </summary>
	public void Guard()
	{
		if(reservedGuardZone!=null) {
			_isGuarding = true;
			reservedGuardZone.SetToGuarded();
			_hasGuardedOnce = true;
			if (CRGameSettingsManager.Current.GetActiveGameSettings().gamePlayerSettings.guardedUnitsAreStronger)
			{
				float attackRangeModifier = CRGameSettingsManager.Current.GetActiveGameSettings().gamePlayerSettings.guardZoneAttackRangeModifier;
				float damageModifier = CRGameSettingsManager.Current.GetActiveGameSettings().gamePlayerSettings.guardZoneDamageModifier;
				if (attackRangeModifier > 0)
					this.AddAttackRangeMultiplier(MULTIPLIER_ATTACK_RANGE_GUARD, attackRangeModifier, true);
				if (damageModifier > 0)
					this.AddDamageMultiplier(MULTIPLIER_DAMAGE_GUARD, damageModifier, true);
			}
		} else {
			MsgBox.DebugShow("Error! Trying to guard when having no reserved guard zone!");
		}
		
	}
	
	public bool HasCustomAttack() {
		if(customAttack == null || customAttackMode == CustomAttackMode.Disabled) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// True only for a set target that is neither killed nor despawned; a destroyed object also
	/// fails the null check through Unity's overloaded equality.
	/// </summary>
	public bool HasAttackableTarget() {
		if(targetUnit != null &&
			!targetUnit.IsKilled && 
			!targetUnit.IsDespawned) {
			return true;
		}
		return false;
	}
	
	public bool CanGuard() {
		return !_hasGuardedOnce;
	}
	
	/// <summary>
	/// Reinitializes a possibly reused unit each spawn, so every piece of per-spawn state is reset
	/// here. The unit's authored stealth flag is captured only on the first call, so a stealth
	/// granted by a powerup in a previous life is undone below.
	/// </summary>
	public void InitializeLivingUnit(Player ownedByPlayer, bool initializeWithSoldierBehavior, UnitUpgradeSettings unitUpgradeSettings, bool isHeroic)
	{
		if(!_initialized)
		{
			_originalStealthedUnit = this.stealthedUnit;
			_stealthedThroughUpgrade = false;
			_initialized = true;
		}
		
		_activeUnitUpgradeSettings = unitUpgradeSettings;
		this._hasGuardedOnce = false;
		
		this.targetUnit = null;
		this.targetAttackZone = null;
		// Base stats are copied from the per-unit-type settings; multipliers and upgrades are
		// applied on top of these through the properties.
		UnitTypeInfo gameSettings = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(this.unitType);
		
		SetMaxHealth(gameSettings.maxHealth, true);
		this.__minDamage = gameSettings.minDamage;
		this.__maxDamage = gameSettings.maxDamage;
		this.__minPiercingDamage = gameSettings.minPiercingDamage;
		this.__maxPiercingDamage = gameSettings.maxPiercingDamage;
		this._armor = gameSettings.armor;
		this._attackCooldown = gameSettings.attackCooldown;
		this._attackRange = gameSettings.attackRange;
		this._stealthDetectRange = gameSettings.stealthDetectRange;
		this._enemyDetectRange = gameSettings.enemyDetectRange;
		this._crittChance = gameSettings.crittChance;
		this._crittModifier = gameSettings.crittModifier;
		this._projectileVelocity = gameSettings.projectileVelocity;
		
		_moveSpeed = gameSettings.moveSpeed;
		
		if(unitChestEffect != null)
			unitChestEffect.StopAndCleanup();
		
		this.fireProjectileHeight = gameSettings.fireProjectileHeight;
		
		_threatManager.ClearThreats();
		buffDebuffManager.ClearAllBuffDebuffs();
		
		this.StandStillAnimation();
		
		// Only the sprite for the owner's color stays active and visible; unitSprite is repointed
		// so every later animation and color call goes to it.
		if(ownedByPlayer.PlayerColor == PlayerColor.Blue){
			unitSprite = blueUnitSprite;
			unitSprite.Hide(false);
			unitSprite.gameObject.SetActive(true);
			redUnitSprite.gameObject.SetActive(false);
			redUnitSprite.Hide(true);
		}
		else {
			unitSprite = redUnitSprite;
			unitSprite.Hide(false);
			unitSprite.gameObject.SetActive(true);
			blueUnitSprite.gameObject.SetActive(false);
			blueUnitSprite.Hide(true);
		}

		unitSprite.SetColor(Colors.visibleHalf);
		_spriteTransform = unitSprite.transform;	

		levelSymbolSprite.transform.localScale = Vector3.one;
		
		// Clears all stacked multipliers, including guard, enrage, stealth and kill-level keys
		// left from a previous life.
		_moveSpeedMultiplier.Initialize();
		_damageMultiplier.Initialize();
		_attackCooldownMultiplier.Initialize();
		_attackRangeMultiplier.Initialize();
		
		OnSetup(false);
		
		_stealthDetectRangeSquared = _stealthDetectRange * _stealthDetectRange;
		
		// The nav agent is disabled here and only reset by _extNavMeshAgent.Initialize further
		// down, after walkable layers are updated.
		_extNavMeshAgent.NavMeshAgent.enabled = false;
		
		// Upgrade settings apply only outside multiplayer; in multiplayer they are cleared, so the
		// property multipliers also skip them. A healthMultiplier of 1.5 on 100 base health gives
		// 150.
		if(AppManager.Current.activeGameSessionMode != GameSessionMode.MultiPlayer && unitUpgradeSettings != null)
		{
			_activeUnitUpgradeSettings = unitUpgradeSettings;
			
			if(_activeUnitUpgradeSettings.healthMultiplier > 0)
			{
				float newMaxHealth = this.MaxHealth * _activeUnitUpgradeSettings.healthMultiplier;
				SetMaxHealth(newMaxHealth, true);
			}
		}
		else
			_activeUnitUpgradeSettings = null;
		
		// Runs after the multiplier reset and upgrade choice so the agent gets the fresh
		// MoveSpeed.
		UpdateNavMeshAgentMoveSpeed();
		
		// The steps after this call read ownedByPlayer (side, color, default direction).
		InitializeUnitBase(ownedByPlayer);
		
		// Dropping to level 0 removes the kill-level damage multiplier and restores the upgraded
		// max health before any heroic level is set.
		_killsThisLevel = 0;
		SetUnitKillsUpgradeLevel(0);
		
		LookInEnemyDirection();
		
		UpdateObstacleWalkableLayers();
		this._extNavMeshAgent.Initialize();
		
		if(moveThroughOtherUnits)
			DisableUnitAvoidance();
		
		_spawnPosition = _transform.position;
		
		_lastPositionAboveThresholdValid = false;
		_lastMovingDirection = ownedByPlayer.GetDefaultPlayerDirection();
		
		// Attack timing depends on AttackCooldown, so it is computed only after upgrades are
		// applied; a custom animation supplies its own delay and length instead.
		if(customAttackAnimation ==null)
			UpdateAttackAnimationTimings();
		else
		{
			customAttackAnimation.Initialize(this);
			
			_dealDamageDelay = customAttackAnimation.GetDealDamageDelay();
			_attackAnimationLength = customAttackAnimation.GetAttackAnimationLength();
		}
		
		// With _killsThisLevel just reset, this only levels up if the settings require zero kills.
		UpdateLevel();
		
		// Heroic units start at the maximum kill level with its full stat bonus.
		if(isHeroic)
			SetUnitKillsUpgradeLevel(_maxUnitKillsUpgradeLevel);
		
		_enragedColorOn = false;
		
		// Passes through Idle before entering deployment, so DeployAndCheckBase is entered from a
		// known state.
		if(initializeWithSoldierBehavior)
		{
			stateManager.GoToState<Idle>();
			stateManager.GoToState<DeployAndCheckBase>();
		}
			
		// ROGUE STEALTH, STARTUP
		this.stealthedUnit = _originalStealthedUnit;
		_stealthedThroughUpgrade = false;
		_stealthActive = false;
		
		// A fresh coroutine holder per spawn so no stealth restore from a previous life can fire.
		_restoreStealthCR = new ExtCoroutine(this);
		
		if(stealthedUnit)
		{
			EnterStealth();
		}
			
		// -------------------
		
		_spawnTime = Time.time;
		
		// _enragedColorOn was cleared above, so the callback only re-tints if an enrage started
		// during the 0.25 s fade-in.
		FadeSpriteUtility.FadeIn(unitSprite, 0.25f, 
			() =>  {
				if(_enragedColorOn)
					AddEnragedSpriteColor();
			}
		);
		
		if(Initialized != null) {
			Initialized();
		}
	}
	
	public override void Kill(UnitBase killedBy)
	{		
		StartCoroutine(KillCR(killedBy));
	}
	
	/// <summary>
	/// Releases target and guard zone, stops movement, enters Dead and plays the death clip once,
	/// then waits the clip's length (0 if missing) before despawning; the level badge shrinks back
	/// to normal scale over half that time.
	/// </summary>
	private IEnumerator KillCR(UnitBase killedBy) {
		ClearTargetUnit();
		StopGuarding(false);
		
		CancelInvoke("UpdateLookingDirection");
		StopMoving(false);
		
		stateManager.GoToState<Dead>();
		
		if(currentAnimation!=UnitAnimation.Dying)
		{
			SetAnimation(unitType + "Die");
			currentAnimation = UnitAnimation.Dying;
		}
		
		float animationTime = GetSpriteAnimationTime(unitType+"Die"+ownedByPlayer.PlayerColor);
		
		EZAnimator.StopAnimations(levelSymbolSprite.gameObject);
		AnimateScale.Do(levelSymbolSprite.gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.linear, animationTime/2, 0, null, null);
		
		base.Kill(killedBy);
		
		yield return new WaitForSeconds(animationTime);
		this.Despawn();
	}
	
	/// <summary>
	/// Faces the point by comparing x only; an equal x leaves facing and moving direction
	/// unchanged. Invalidating the moving anchor stops UpdateLookingDirection from immediately
	/// turning the unit back.
	/// </summary>
	public void LookAtObject (Vector3 objectPosition) {
	
		_lastPositionAboveThresholdValid = false;
		
		if(GetCenterPosition().x<objectPosition.x)
		{
			_lastMovingDirection = Vector3.right;
			LookRight();
		}
		else if (GetCenterPosition().x>objectPosition.x)
		{
			_lastMovingDirection = Vector3.left;
			LookLeft();
		}
		
	}
	
	public virtual void LookRight() {
		SetLookingDirection(LivingUnit.LookingDirection.Right);
	}
	
	public void MakeDummyTarget()
	{
		stateManager.GoToState<TargetDummy>();
	}
	
	public void MoveToPosition(Vector3 position) {
		_extNavMeshAgent.MoveTo(position);
		WalkingAnimation();
		UpdateLookingDirection();
	}
	
	public Vector3 GetNavmeshAgentTargetPosition()
	{
		return _extNavMeshAgent._targetPosition;
	}
	
	public Vector3[] GetNavmeshAgentCorners()
	{
		if(_extNavMeshAgent.NavMeshAgent.hasPath)
			return _extNavMeshAgent.NavMeshAgent.path.corners;
		else
			return new Vector3[0];
	}
	
	/// <summary>
	/// Fails once the unit has guarded; otherwise releases any previously reserved zone before
	/// reserving the new one, so a unit holds at most one reservation.
	/// </summary>
	public bool ReserveGuardZone(GuardZone guardZone) {
		if(!_hasGuardedOnce) {
			if(reservedGuardZone != null) {
				reservedGuardZone.UnreserveForGuard(this);
			}
			guardZone.ReserveForGuard(this);
			reservedGuardZone = guardZone;
			
			
			return true;
		}
		return false;
	}
	
	public void SetAnimation(string anim)
	{
		SetAnimation(anim, 0);
	}
	
	public string OnSetupForRelease () {
		return "Hi! This is living unit script! This should probably not be on the scene at release!";
	}
	
	/// <summary>
	/// Clip names are suffixed with the owner color name, so each base name must exist once per
	/// color on the sprite.
	/// </summary>
	public void SetAnimation(string anim, int startFrame)
	{
		unitSprite.PlayAnim(anim + ownedByPlayer.PlayerColor, startFrame);
	}
	
	/// <summary>
	/// When the target changes, the unit moves its attacker registration from the old target's
	/// attack zone to the new one, sets targetType by unit class and turns toward the new zone.
	/// NotifyUnitTargeted is broadcast even when the target is unchanged.
	/// </summary>
	public void SetTargetUnit(UnitBase unit)
	{
		if(targetUnit!=unit)
		{
			if(targetAttackZone!=null)
				targetAttackZone.UnregisterAttacker(this);
			
			targetUnit = unit;
			
			if(unit is LivingUnit)
				targetType = TargetType.EnemyUnit;
			else if(unit is BuildingUnit)
				targetType = TargetType.EnemyBuilding;
			else
				targetType = TargetType.Unknown;
			
			if(unit!=null)
			{
				targetAttackZone = unit.GetAttackZone(this);
				targetAttackZone.RegisterAttacker(this);
				LookAtObject(targetAttackZone.GetPosition());
			}
			else
			{
				targetAttackZone.UnregisterAttacker(this);
				targetType = TargetType.None;
				targetAttackZone = null;
			}
		}
		Messenger<LivingUnit>.Invoke("NotifyUnitTargeted", this);
	}
	
	/// <summary>
	/// Passing false re-allows guarding later; passing true blocks future reservations. Guard
	/// bonuses are removed by key and do nothing if absent; with no reserved zone nothing changes.
	/// </summary>
	public void StopGuarding(bool cantGuardAgain)
	{
		if(reservedGuardZone != null) {
			reservedGuardZone.UnreserveForGuard(this);
			_hasGuardedOnce = cantGuardAgain;
			this.RemoveAttackRangeMultiplier(MULTIPLIER_ATTACK_RANGE_GUARD);
			this.RemoveDamageMultiplier(MULTIPLIER_DAMAGE_GUARD);
			reservedGuardZone = null;
			_isGuarding = false;
		}
	}
	
	public void StopMoving(bool stopAnimations=false)
	{
		_lastPositionAboveThresholdValid = false;
		
		_extNavMeshAgent.StopMoving();
		
		if(stopAnimations)
			StandStillAnimation();
	}

	
	public void TargetDummyAnimation()
	{
		if(currentAnimation!=UnitAnimation.TargetDummy)
		{
			SetAnimation(unitType + "Target");
			currentAnimation = UnitAnimation.TargetDummy;
		}
	}
	
	/// <summary>
	/// Only kills of living units count toward levelling; buildings do not.
	/// </summary>
	public void UnitKilledOtherUnit(UnitBase unit)
	{
		if(unit.unitTypeCategory == UnitTypeCategory.LivingUnit)
		{
			_killsThisLevel++;
			UpdateLevel();
		}
	}
	
	public void UnitDidAttack()
	{
		ExitStealth();
	}
	
	protected virtual void LookLeft() {
		SetLookingDirection(LivingUnit.LookingDirection.Left);
	}
	
	/// <summary>
	/// Advances at most one level per call and resets the kill counter; e.g. with 3 kills required,
	/// the third kill raises level 1 to 2 and starts counting again from 0, until the cap is
	/// reached.
	/// </summary>
	protected bool UpdateLevel()
	{
		if(	_killsThisLevel >= CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitType).killsRequiredToLevelUp &&
			_currentUnitKillsUpgradeLevel < _maxUnitKillsUpgradeLevel)
		{
			SetUnitKillsUpgradeLevel(_currentUnitKillsUpgradeLevel + 1);
			_killsThisLevel = 0;
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Listeners are added on enable and removed in OnDisable, so a disabled pooled unit ignores
	/// deaths and obstacle toggles.
	/// </summary>
	protected virtual void OnEnable() {
		Messenger<UnitBase, UnitBase>.AddListener("NotifyUnitDied", OnUnitDied);
		
		Messenger<Obstacle>.AddListener("NotifyObstacleTurnedOnOff", OnNotifyObstacleTurnedOnOff);
	}
	
	#region Unity functions
	private void OnDisable() {
		// Also stops pending kill, despawn and level-up coroutines started on this component.
		StopAllCoroutines();
		
		Messenger<UnitBase, UnitBase>.RemoveListener("NotifyUnitDied", OnUnitDied);
		
		Messenger<Obstacle>.RemoveListener("NotifyObstacleTurnedOnOff", OnNotifyObstacleTurnedOnOff);
	}
	
	private void OnDrawGizmos() 
	{
		if(Application.isPlaying && _transform != null)
		{
			if(centerPosition != null) {
				Gizmos.color = Color.white;
				Gizmos.DrawWireSphere(GetCenterPosition(), EnemyDetectRange);
				
				Gizmos.color = Color.magenta;
				Gizmos.DrawWireSphere(GetCenterPosition(), AttackRange);
				
				Gizmos.color = Color.cyan;
				
				Gizmos.color = Color.white;
			}
		}
		Gizmos.DrawWireCube(transform.position, Vector3.one * 0.1f);
	}
	
	#endregion
	
	#region Event handlers
	private void OnNotifyObstacleTurnedOnOff(Obstacle obstacle)
	{
		UpdateObstacleWalkableLayers();
	}
	
	/// <summary>
	/// Every death is removed from the threat table; the kill is credited only when this unit is
	/// the killer and is not itself dead.
	/// </summary>
	private void OnUnitDied(UnitBase unit, UnitBase killedBy)
	{
		//Finding out if I killed the unit
		_threatManager.RemoveUnit(unit);
		
		if(killedBy == this && !stateManager.IsInState<Dead>())
		{
			UnitKilledOtherUnit(unit);
		}
	}
	#endregion
	
	#region Private functions
	private enum LookingDirection {Left, Right, Reset}
	
	/// <summary>
	/// Reset forces the pivot back to an unrotated Right first, then the unit faces the opposing
	/// side: left-side owners look right, right-side owners look left.
	/// </summary>
	public void LookInEnemyDirection()
	{
		_lastPositionAboveThresholdValid = false;
		SetLookingDirection(LivingUnit.LookingDirection.Reset);
		
		if(ownedByPlayer.PlayerSide == PlayerSide.Left)
		{
			_lastMovingDirection = Vector3.right;
			LookRight();
		}
		else
		{
			_lastMovingDirection = Vector3.left;
			LookLeft();
		}
	}
	
	/// <summary>
	/// Level above 0 shows the badge and scales bonuses by level/max. E.g. level 2 of 3 with a
	/// heroic damage setting of 1.6 gives 1 + 0.667 × 0.6 = 1.4 damage; health setting 1.3 with 100
	/// upgraded max health gives 120, and a unit at 50/100 keeps its ratio at 60/120.
	/// </summary>
	private void SetUnitKillsUpgradeLevel(int level)
	{
		_currentUnitKillsUpgradeLevel = Mathf.Clamp(level, 0, _maxUnitKillsUpgradeLevel);

		if(_currentUnitKillsUpgradeLevel>0)
		{
			levelSymbolSprite.SetColor(Colors.visibleHalf);
			levelSymbolSprite.Hide(false);
			
			CombatTextManager.Current.ShowCombatText(transform.position + Vector3.forward * 0.2f, CombatTextType.Heroic, "Level up!");
			
			levelSymbolSprite.PlayAnim("Level"+_currentUnitKillsUpgradeLevel+"Rank"+ownedByPlayer.PlayerColor);
			
			StartCoroutine("LevelUpAnimationCR");
			
			float modifier = _currentUnitKillsUpgradeLevel / (float)_maxUnitKillsUpgradeLevel;
			
			float heroicDamageModifier = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettings().heroicDamageModifier - 1;
			float heroicDamageModifierFinal = 1f + modifier * heroicDamageModifier;
			
			if(heroicDamageModifierFinal > 0)
				this.AddDamageMultiplier(LivingUnit.MULTIPLIER_DAMAGE_UNIT_KILL_LEVEL, heroicDamageModifierFinal, true);
			
			float heroicHealthModifier = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettings().heroicHealthModifier - 1;
			float heroicHealthModifierFinal = 1f + modifier * heroicHealthModifier;
			
			// Health is rebuilt from the upgraded base, not the current max, so repeated level-ups
			// do not compound.
			float maxHealth = this._originalMaxHealthAfterAppliedUnitUpgrade * heroicHealthModifierFinal;
						
			float currentHealthModifier = this.CurrentHealth / this.MaxHealth;
			
			float newCurretHealth = maxHealth * currentHealthModifier;
			
			SetMaxHealth(maxHealth, false);
			SetCurrentHealth(newCurretHealth);

		}
		else
		{
			// Level 0 hides the badge and restores the pre-level max health; current health is not
			// rescaled here.
			levelSymbolSprite.Hide(true);
			
			RemoveDamageMultiplier(LivingUnit.MULTIPLIER_DAMAGE_UNIT_KILL_LEVEL);
			
			SetMaxHealth(_originalMaxHealthAfterAppliedUnitUpgrade, false);
		}
	}
	
	/// <summary>
	/// Pops the level badge from zero to normal scale with an elastic ease over 0.7 s.
	/// </summary>
	private IEnumerator LevelUpAnimationCR() {	
		AnimateScale.Do(levelSymbolSprite.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one , EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ElasticOut), 0.7f, 0, null, null);
		yield return null;
	}
	
	/// <summary>
	/// Left is shown by rotating the sprite pivot 180° about z, Right by no rotation; a request
	/// matching the current direction does nothing, except Reset, which always rewrites Right.
	/// </summary>
	private void SetLookingDirection(LookingDirection lookingDirection) {
		if((_lookingDirection != lookingDirection && lookingDirection == LookingDirection.Right) || lookingDirection == LookingDirection.Reset) {
			unitSpritesPivot.transform.localRotation = Quaternion.Euler(0, 0, 0);
			_lookingDirection = LookingDirection.Right;
		}
		else if(_lookingDirection != lookingDirection && lookingDirection == LookingDirection.Left) {
			unitSpritesPivot.transform.localRotation = Quaternion.Euler(0, 0, 180);
			_lookingDirection = LookingDirection.Left;
		}
	}
	
	private void StandStillAnimation()
	{
		if(currentAnimation!=UnitAnimation.StandingStill)
		{
			SetAnimation(unitType+"Stand");
			currentAnimation = UnitAnimation.StandingStill;
		}	
	}
	
	public void SetFreezeAnimation(){
		if(unitSprite != null){
			unitSprite.PauseAnim();
		}
	}
	
	/// <summary>
	/// The upgrade flag is set before EnterStealth so this kind of stealth gets no movement-speed
	/// bonus and can be restored by RestoreStealthCR.
	/// </summary>
	public void SetStealthedThroughPowerup()
	{
		_stealthedThroughUpgrade = true;
		stealthedUnit = true;
		EnterStealth();
	}
	
	/// <summary>
	/// The stealth speed multiplier is removed when stealth comes from an upgrade, so only innate
	/// stealth moves at the stealth speed. When stealth is not yet active it cancels any pending
	/// restore, plays the sound, adds the speed bonus and starts a 0.5 s sprite fade on the unit
	/// and its children.
	/// </summary>
	public void EnterStealth()
	{
		if(_stealthedThroughUpgrade)
		{
			RemoveMoveSpeedMultiplier(LivingUnit.MULTIPLIER_MOVE_SPEED_STEALTH);
		}
		
		if(_stealthActive == false)
		{
			_restoreStealthCR.Stop();
		
			_stealthActive = true;
			
			SoundManager.Current.Play(GameSounds.RogueStealth);
			
			if(!_stealthedThroughUpgrade)
			{
				float stealthSpeedModifier = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitType).stealthMoveSpeedMultiplier;
				if ( stealthSpeedModifier > 0)
					AddMoveSpeedMultiplier(LivingUnit.MULTIPLIER_MOVE_SPEED_STEALTH, stealthSpeedModifier, true);
			}
			
			FadeSpriteUtility.FadeInIncludeChildren(gameObject, 0.5f, null, 0.5f);
		}
	}
	
	/// <summary>
	/// For a stealth-capable unit every call restarts the cooldown from zero, so continuous attacks
	/// or hits keep it visible. The speed penalty or bonus and the fade back are applied only if
	/// stealth was actually on.
	/// </summary>
	private void ExitStealth()
	{
		if(stealthedUnit)
		{
			_restoreStealthCR.Stop();
			_restoreStealthCR.StartIfNotRunning(RestoreStealthCR());
		}
		
		if(_stealthActive == true)
		{
			RemoveMoveSpeedMultiplier(LivingUnit.MULTIPLIER_MOVE_SPEED_STEALTH);
			FadeSpriteUtility.FadeInIncludeChildren(gameObject, 0.3f, null, 1f);
			
			_stealthActive = false;
		}
	}
	
	/// <summary>
	/// Re-enters stealth after the unit type's stealthCoolDown, but only for units stealthed by
	/// default or through an upgrade.
	/// </summary>
	private IEnumerator RestoreStealthCR()
	{
		if(_originalStealthedUnit || _stealthedThroughUpgrade)
		{
			yield return new WaitForSeconds(CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitType).stealthCoolDown);
			
			EnterStealth();
		}
	}
	
	/// <summary>
	/// Facing is re-evaluated every frame; scene depth is updated only once initialization has
	/// assigned _spriteTransform.
	/// </summary>
	private void Update()
	{		
		UpdateLookingDirection();
		
		if(_spriteTransform!=null)
			SceneDepths.SetSceneDepth(unitBody, SceneDepth.AboveGround, depthCalculationPoint.position);
	}
	
	public Vector3 GetMovingDirection()
	{
		return _lastMovingDirection;
	}
	
	/// <summary>
	/// The first call after invalidation only stores an anchor; later calls turn only once
	/// horizontal drift exceeds 0.05, e.g. x from 1.00 to 0.94 is a drift of -0.06, so the unit
	/// looks left and re-anchors. Smaller drifts keep the old anchor so slow movement accumulates.
	/// </summary>
	private void UpdateLookingDirection()
	{
		if(_lastPositionAboveThresholdValid && (Time.time - _spawnTime > 0.75f || targetUnit != null))
		{
			Vector3 currentPos = _transform.position;
			Vector3 direction = currentPos - _lastPositionAboveThreshold;
			
			if(Mathf.Abs(direction.x) > _lastPositionThreshold)
			{
				if(direction.x < 0)
					LookLeft();
				else if(direction.x > 0)
					LookRight();
				
				_lastPositionAboveThresholdValid = true;
				_lastPositionAboveThreshold = currentPos;
				_lastMovingDirection = direction;
				
				
			}
		}
		else
		{
			_lastPositionAboveThresholdValid = true;
			_lastPositionAboveThreshold = _transform.position;
		}
	}
	
	public ExtNavMeshAgent.MoveState MovingState
	{
		get {
			return _extNavMeshAgent.MovingState;
		}
	}
	
	private void UpdateNavMeshAgentMoveSpeed()
	{
		_extNavMeshAgent.NavMeshAgent.speed = MoveSpeed;
	}

	/// <summary>
	/// Stretches the attack clip to last exactly one attack cooldown. E.g. 30 frames with a 1.5 s
	/// cooldown gives 20 fps, a damage delay of dealDamageFrame 15 / 20 = 0.75 s and a length of 30
	/// / 20 = 1.5 s.
	/// </summary>
	private void UpdateAttackAnimationTimings()
	{
		string animationName = unitType + "Attack"+ ownedByPlayer.PlayerColor;
		UVAnimation currentAnimation = unitSprite.GetAnim(animationName);
		
		int frameCount = currentAnimation.GetFrameCount();
		float newFramerate = frameCount / this.AttackCooldown;
		currentAnimation.framerate = newFramerate;
		_dealDamageDelay = (dealDamageFrame) / newFramerate;
		_attackAnimationLength = frameCount / currentAnimation.framerate;
	}
	
	/// <summary>
	/// Turned-off obstacles are made walkable. A turned-on barricade, for units that attack
	/// barricades, is walkable only when it is ignored by the unit's own side or by both sides,
	/// otherwise removed from the walkable layers. Other active obstacles leave the layers as they
	/// are.
	/// </summary>
	private void UpdateObstacleWalkableLayers()
	{
		if(ObstacleManager.Current!=null)
		foreach(Obstacle obstacle in ObstacleManager.Current.obstacles)
		{
			if(!obstacle.TurnedOn) {
				_extNavMeshAgent.AddWalkableNavMeshLayer(obstacle.GetNavMeshLayerIndex());
			} else {
				if(attacksBarricades && obstacle.obstacleTypeCategory == ObstacleTypeCategory.Barricade) {
					if(
						(obstacle.ignoredBySide == PlayerSide.Left && ownedByPlayer.PlayerSide == PlayerSide.Left) ||
						(obstacle.ignoredBySide == PlayerSide.Right && ownedByPlayer.PlayerSide == PlayerSide.Right) ||
						(obstacle.ignoredBySide == PlayerSide.Both)) {
						_extNavMeshAgent.AddWalkableNavMeshLayer(obstacle.GetNavMeshLayerIndex());
					} else {
						_extNavMeshAgent.RemoveWalkableNavMeshLayer(obstacle.GetNavMeshLayerIndex());
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the run clip at a random frame so units moving together do not step in sync;
	/// Random.Range with ints excludes the upper bound, so frames 0 to count−2 are chosen.
	/// </summary>
	private void WalkingAnimation()
	{				
		if(currentAnimation!=UnitAnimation.Walking && unitSprite != null)
		{
			string animationName = unitType+"Run"+ownedByPlayer.PlayerColor.ToString();
			int startFrame = UnityEngine.Random.Range(0, unitSprite.GetAnim(animationName).GetFrameCount()-1);
			SetAnimation(unitType + "Run", startFrame);
			currentAnimation = UnitAnimation.Walking;
		}		
	}
	#endregion
}
