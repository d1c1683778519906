/*
 * Abstract MonoBehaviour base for every unit kind, holding the owner, health, armor, attack zones
 * and the killed and despawned flags. Subclasses set max health and then call InitializeUnitBase,
 * which resets the flags and attaches the health bar. Damage subtracts armor from base damage
 * without going below zero, adds piercing damage, refreshes the health bar, may show combat text
 * and calls Kill once health reaches zero. Kill acts once, playing a sound chosen by category and
 * broadcasting NotifyUnitDied; Despawn broadcasts NotifyUnitDespawned.
 */
using UnityEngine;

public abstract class UnitBase : MonoBehaviour
{
	public UnitType unitType;
	public UnitTypeCategory unitTypeCategory;
	
	
	public Player ownedByPlayer;
	
	[NotEditable("Set in Awake", typeof(UnitHealthBar))]
	public UnitHealthBar healthBar;
	public Transform healthBarPosition;
	
	public Transform centerPosition;
	
	protected Transform _transform;
	private Collider _collider;
	
	public AttackZone[] attackZones;

	/* **************  SHARED PROPERTIES **************  */
	protected float _maxHealth = 1;
	/// <summary>
	/// This stays -1 until a forced SetMaxHealth, since a non-forced call only lowers current
	/// health.
	/// </summary>
	protected float _currentHealth = -1;
	protected float _armor = 0f;

	public float bodyRadius = 0.2f;
	
	// used to apply upgrades to units and still take into account damage done to them before upgrade
	protected float _originalMaxHealthAfterAppliedUnitUpgrade;
	
	public float MaxHealth
	{
		get{ return _maxHealth; }
	}
	
	public float CurrentHealth
	{
		get{ return _currentHealth; }	
	}
	
	public float Armor
	{
		get { return _armor; }	
	}
	
	public void SetMaxHealth(float maxHealth, bool forceResetCurrentHealth)
	{
		_maxHealth = maxHealth;
		
		// Current health is clamped to the new maximum, e.g. 80 of 100 with a new max of 60
		// becomes 60. Raising the max to 150 keeps 80 unless the reset is forced.
		if(_currentHealth > _maxHealth || forceResetCurrentHealth)
		{
			_currentHealth = _maxHealth;
		}
	}
	
	protected void SetCurrentHealth(float currentHealth)
	{		
		_currentHealth = currentHealth;
		// healthBar must already be assigned, since it is updated here without a null check.
		healthBar.UpdateBar(this); // update the health bar now
	}
	
	/* Dead Stuff */
	bool _isKilled = false;
	bool _isDespawned = false;
	public bool IsKilled
	{
		get { return _isKilled; }
	}
	
	public bool IsDespawned
	{
		get { return _isDespawned; }
	}
	
	/* multiplayer id */
	public int id = -1;
	
	public void Awake()
	{
		_transform = this.transform;
		// GetCollider returns this cache, so it is null before Awake or when the object has no
		// collider.
		_collider = this.collider;
	}
	
	public virtual AttackZone GetAttackZone(UnitBase forUnit) 
	{
		// Units without attack zones return null; subclasses such as TurretUnit override this.
		return null;
	}
	
	/* Set up the health bar */
	protected void InitializeHealthBar() 
	{
		healthBar.Initialize();
		// Parenting with a zero local offset makes the bar follow healthBarPosition.
		healthBar.transform.parent = healthBarPosition;
		healthBar.transform.localPosition = Vector3.zero;
		healthBar.UpdateBar(this);
	}
	
	protected void InitializeUnitBase(Player ownedByPlayer)
	{
		/* set the rest of the common stuff */
		this.ownedByPlayer = ownedByPlayer;
		_isKilled = false;
		_isDespawned = false;
		
		_originalMaxHealthAfterAppliedUnitUpgrade = MaxHealth;
		
		/* now update any common health bars and other stuff based on the initialized maxhealth */
		InitializeHealthBar();
	}
	
	
	public Collider GetCollider() 
	{
		return _collider;
	}
	
	public Vector3 GetCenterPosition()
	{
		return centerPosition.position;
	}
	
	/* Destroyed */
	public virtual void Kill(UnitBase killedBy)
	{
		// The flag makes Kill act once; later calls play no sound and send no message.
		if(!this._isKilled)
		{
			this._currentHealth = 0;
			_isKilled = true;			
			
			// HomeBase is checked before the general building branch. Of the other buildings, only
			// MagicTower and MissileTower play a sound.
			if(unitTypeCategory == UnitTypeCategory.LivingUnit)
			{
				SoundManager.Current.PlayRandomFromCategory(GameSoundCategories.DieSounds);
			}
			else if(unitTypeCategory == UnitTypeCategory.BarricadeUnit) 
			{
				SoundManager.Current.Play(GameSounds.BarricadeBuildingExplode);
			}
			else if(unitTypeCategory == UnitTypeCategory.TurretUnit)
			{
				SoundManager.Current.Play(GameSounds.TurretBuildingExplode);
			}
			else if(unitTypeCategory == UnitTypeCategory.BuildingUnit  &&  unitType == UnitType.HomeBase)
			{
				SoundManager.Current.Play(GameSounds.BuildingExplode);
			}
			else if(unitTypeCategory == UnitTypeCategory.BuildingUnit)
			{
				if(unitType == UnitType.MagicTower  ||  unitType == UnitType.MissileTower)
				{
					SoundManager.Current.Play(GameSounds.SuperWeaponBuildingExplode);
				}
			}
			
			GameAchievementsManager.Current.UnitKilled(this, killedBy);
			// StopZone listens for this message and removes the dead unit from its stopped list.
			Messenger<UnitBase, UnitBase>.Invoke("NotifyUnitDied", this, killedBy);
		}
	}
	
	public virtual void Despawn()
	{
		// Unlike Kill, there is no guard, so each call broadcasts again, and the killed flag is
		// left as it is.
		_isDespawned = true;
		Messenger<UnitBase>.Invoke("NotifyUnitDespawned", this);
	}
	
	private float NeverBelowZero(float number)
	{
		if(number < 0) { 
			return 0; 
		} else {
			return number;
		}
	}
	
	public virtual void Damage(float baseDamage, float piercingDamage, bool critt, UnitBase damageFrom, bool showCombatText, AttackZone attackZone)
	{
		// Damage is ignored once health is at or below zero.
		if (_currentHealth > 0)	{
			// For example, base 10 against armor 4 plus piercing 3 deals 9, while base 2 against
			// armor 4 plus piercing 3 deals 3.
			float calculatedDmg = NeverBelowZero(baseDamage - Armor) + piercingDamage;
			SetCurrentHealth (_currentHealth - calculatedDmg);
			
			if(showCombatText) {
				// A crit always shows CRIT. Otherwise, only living units show damage text, and
				// only when this roll is under 0.1.
				float randomChance = UnityEngine.Random.Range(0F, 1F);
				Vector3 combatTextPostion = Vector3.zero;
				if(attackZone == null) {
					combatTextPostion = GetCenterPosition();
				} else {
					combatTextPostion = attackZone.GetPosition();					
				}
				if (critt) {
					CombatTextManager.Current.ShowCombatText(combatTextPostion, CombatTextType.Crit, "CRIT");
				} else if (unitTypeCategory == UnitTypeCategory.LivingUnit && randomChance < 0.100f) {
					CombatTextManager.Current.ShowCombatText(combatTextPostion, CombatTextType.Damage);	
				}
			}
			
			if (healthBar != null) {
				healthBar.UpdateBar(this);
			}
			
			// Health may go negative here; Kill then sets it to 0.
			if (_currentHealth <= 0) {
				Kill(damageFrom);
			}
		}
	}
	
	public void ApplyHandicap(float newHealth)
	{
		// Replaces max health and refills current health to it.
		SetMaxHealth(newHealth, true);
	}
	
	public virtual void Damage(float baseDamage, float piercingDamage, bool critt, UnitBase damageFrom, AttackZone attackZone)
	{
		// This overload always shows combat text.
		Damage(baseDamage, piercingDamage, critt, damageFrom, true, attackZone);
	}
}
