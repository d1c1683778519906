/*
 * Stationary turret that, once initialized, polls every half second for the closest or
 * highest-priority living enemy within its attack range, tracking up to maxTargets at once. Each
 * accepted target gets its own attack coroutine. It fires a projectile every attackCooldown
 * seconds while the target stays alive and in range, and a separate coroutine per shot applies the
 * damage when the projectile should arrive. Colliders of targets already under attack go on an
 * ignore list so the poll finds new enemies, and both lists are pruned when an attack loop ends.
 * Killing the turret stops every coroutine and plays the explosion before the base kill handling
 * runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TurretUnit : UnitBase
{
	
	/* ***** Common ***** */
	public TurretSettings turretSettings;		
	
	public PackedSprite turretSprite;
	public PackedSprite turretTopSprite;
	public Vector3 redTurretTopOffset;
	public GameObject fireProjectilePrefab;
	public Transform depthCalculationPoint;
	public BuildingExplosion buildingExplosion;
	
	private bool _initialized = false;
	public UnitBase _targetUnit;
	public AttackZone[] rangedAttackZones;
	
	/// <summary>
	/// The body radius is added to the configured range, e.g. a range of 2 and a bodyRadius of 0.2
	/// give 2.2.
	/// </summary>
	public float AttackRange { get { return _attackRange + bodyRadius;  }}
	public Transform turretBody;

	/// <summary>
	/// These defaults are replaced by values from the active game settings' turretSettingsInfo on
	/// the first initialization.
	/// </summary>
	[HideInInspector]
	public int maxTargets = 3;
	[HideInInspector]
	public PlayerSide ownedByPlayerSide = PlayerSide.Right;
	public float attackZoneOffsetForSides = 0.1f;
	
	[HideInInspector]
	public float maxDamage = 1;
	[HideInInspector]
	public float minDamage = 2;
	[HideInInspector]
	public float maxPiercingDamage = 1;
	[HideInInspector]
	public float minPiercingDamage = 2;
	[HideInInspector]
	private float _attackRange = 2;
	[HideInInspector]
	public float projectileVelocity = 6;
	[HideInInspector]
	public float attackCooldown = 1;
	
	/// <summary>
	/// The two lists change together: a target's collider is added when it is accepted and removed
	/// when its attack loop ends.
	/// </summary>
	public List<UnitBase> _targetUnits = new List<UnitBase>();
	private List<Collider> _ignoredUnitColliders = new List<Collider>();

	
	/// <summary>
	/// Copying settings, creating the health bar and starting the target poll happen only on the
	/// first call. Every call resets health, sprites, depth and base initialization.
	/// </summary>
	public void InitializeTurretUnit()
	{
		/* if not intialized, initialize the current instance */
		if (!_initialized)
		{
			if (turretSettings == null)
			{
				MsgBox.DebugShow("You fool! Add TurretSettings");
			}
			
			ownedByPlayerSide = turretSettings.ownedByPlayerSide;
			TurretSettingsInfo tsi = CRGameSettingsManager.Current.GetActiveGameSettings().gamePlayerSettings.turretSettingsInfo;	
			minDamage = tsi.minDamage;
			maxDamage = tsi.maxDamage;
			maxPiercingDamage = tsi.maxPiercingDamage;
			minPiercingDamage = tsi.minPiercingDamage;
			attackCooldown = tsi.attackCooldown;
			_attackRange = tsi.attackRange;
			maxTargets = tsi.maxTargets;
			projectileVelocity = tsi.projectileVelocity;
			healthBar = InstantiateUtility.Instantiate<UnitHealthBar>(UnitManager.Current.healthBarPrefab, false);
			
			
			// Started only once, so repeated initialization does not stack polling loops.
			StartCoroutine(TryFindingTargetUnitsCR());
		}

		buildingExplosion.transform.position = new Vector3(buildingExplosion.transform.position.x, 1.5F, buildingExplosion.transform.position.z);		
		
		// Each call refills health to the configured maximum turret health.
		SetMaxHealth(CRGameSettingsManager.Current.GetActiveGameSettings().gamePlayerSettings.turretSettingsInfo.maxTurretHealth, true);
		
		/* setup appearance based on specific properties */
		turretSprite.Hide(false);
		turretTopSprite.Hide(false);
		
		
		if(ownedByPlayerSide == PlayerSide.Left)
		{
			turretSprite.PlayAnim("ArcherRed");
			turretTopSprite.PlayAnim("ArcherTopRed");
			// Only the left side's top sprite is shifted by redTurretTopOffset.
			turretTopSprite.transform.Translate(redTurretTopOffset);
		}
		else if(ownedByPlayerSide == PlayerSide.Right)
		{
			turretSprite.PlayAnim("ArcherBlue");
			turretTopSprite.PlayAnim("ArcherTopBlue");
		}
		
		SceneDepths.SetSceneDepth(turretBody, SceneDepth.AboveGround, depthCalculationPoint.position);
		
		// This must come after SetMaxHealth, because InitializeUnitBase records MaxHealth and sets
		// up the health bar from it.
		InitializeUnitBase(PlayerManager.Current.GetPlayerOnSide(ownedByPlayerSide));
		
		/* finally, set as initialized */
		_initialized = true;
	}
	
	public void OnSetup(bool editMode)
	{
		// Sizes the first sphere collider found on the turret or its children to bodyRadius;
		// without one, nothing changes.
		SphereCollider collider = gameObject.GetComponentInChildren<SphereCollider>();
		if (collider != null)
		{
			collider.radius = bodyRadius;
		}
	}
	
	void OnDrawGizmos () 
	{	
		if (Application.isPlaying && _transform != null && centerPosition != null) 
		{
			Gizmos.color = Color.white;
			
			Gizmos.color = Color.yellow;
			
			Gizmos.color = Color.red;
			
			Gizmos.DrawWireSphere(GetCenterPosition(), AttackRange);
			Gizmos.color = Color.white;

		}
	}
	
	void ShowExplosion()
	{
		// The sprites switch to the destroyed look 0.25 seconds after the explosion invokes its
		// callback.
		float explosionChangeSpritesDelay = 0.25f;
		buildingExplosion.Explode(
			() => {
				InvokeUtility.RunActionDelayed(
					() => {
						/* hide all sprites */
						turretSprite.Hide(false);
						turretTopSprite.Hide(true);
						
						if(ownedByPlayerSide == PlayerSide.Left)
						{
							turretSprite.PlayAnim("ArcherDestroyedRed");
						}
						else if(ownedByPlayerSide == PlayerSide.Right)
						{
							turretSprite.PlayAnim("ArcherDestroyedBlue");
						}
					}, explosionChangeSpritesDelay, this);
			});
	}
	
	IEnumerator TryFindingTargetUnitsCR() 
	{
      	while (true) 
		{
			/* only find new unit to attack if we are below our max targets */
			LivingUnit unitToAttack = FindPOIUtility.FindClosestOrHighestPriorityAliveEnemy(ownedByPlayer, GetCenterPosition(), AttackRange, null, null, _ignoredUnitColliders);
			// At most one new target is accepted per half-second tick. With maxTargets 3 and three
			// targets held, a found enemy is skipped until one attack loop ends.
			if (unitToAttack != null && !_targetUnits.Contains(unitToAttack) && (_targetUnits.Count < maxTargets))
			{
				_targetUnits.Add(unitToAttack);
				_ignoredUnitColliders.Add(unitToAttack.GetCollider());			
				StartCoroutine(TryAttackUnitCR(unitToAttack));
			}
			
	        yield return new WaitForSeconds(0.5f);
		}
	}
	
	IEnumerator TryAttackUnitCR(UnitBase unitToAttack)
	{
		if(unitToAttack != null)
		{
			// The zone and collider are captured once, so the same collider can be taken off the
			// ignore list when the loop ends.
			AttackZone unitAttackZone = unitToAttack.GetAttackZone(this);
			Collider unitCollider = unitToAttack.GetCollider();
			// If the target is out of range at the start, the loop never runs and the target is
			// released at once.
			bool inAttackRange = unitAttackZone.IsInRange(GetCenterPosition(), AttackRange);
			
			while(unitToAttack != null && !unitToAttack.IsKilled && inAttackRange)
			{
				// The first shot fires immediately, then each cycle waits attackCooldown. A target
				// that leaves range gets no shot, and the loop exits after that wait.
				inAttackRange = unitAttackZone.IsInRange(GetCenterPosition(), AttackRange);
				if(inAttackRange)
				{
					StartCoroutine(FireProjectileAndDealDamageCR(unitToAttack, unitAttackZone));
				}
				yield return new WaitForSeconds(attackCooldown);
			}
			
			_targetUnits.Remove(unitToAttack);
			_ignoredUnitColliders.Remove(unitCollider);							
		}		
	}
	
	
	IEnumerator FireProjectileAndDealDamageCR(UnitBase targetUnit, AttackZone unitAttackZone)
	{
		// Flight time is distance over velocity, e.g. 3 units at velocity 6 gives 0.5 seconds; a
		// trajectory height of 0 sends the projectile along a flat path.
		float distanceToUnit = Vector3.Distance(GetCenterPosition(), unitAttackZone.GetPosition());
		float trajectoryHeight = 0;
		float timeForProjectileToHit = distanceToUnit / projectileVelocity;
		
		/* shoot */
		ProjectileManager.Current.SpawnProjectileWithTrajectory(fireProjectilePrefab, GetCenterPosition(), unitAttackZone.transform, trajectoryHeight, timeForProjectileToHit);
		yield return new WaitForSeconds(timeForProjectileToHit);
		
		/* deal damage */
		DamageInfo calculatedDamage = DamageUtility.GenerateAttackDamage(minDamage, maxDamage, minPiercingDamage, maxPiercingDamage, 0.1f, 2f);		
        // Damage is rolled after the flight, and the target is checked again since it may have
        // died meanwhile.
        if (targetUnit != null && !targetUnit.IsKilled)
		{
			targetUnit.Damage(calculatedDamage.baseDamage, calculatedDamage.piercingDamage, calculatedDamage.critt, this, unitAttackZone);
        }
	}
	
	private void ClearTargetUnit()
	{
		_targetUnit = null;
	}
	
	private void SetTargetUnit(UnitBase unit)
	{
		_targetUnit = unit; 
	}
	
	/// <summary>
	/// Ranged living units get the ranged attack zones and all others the base zones;
	/// AttackZoneUtility then picks a free or the closest zone.
	/// </summary>
	public override AttackZone GetAttackZone(UnitBase forUnit) {	
		AttackZone[] zones = null;	
		if(forUnit is LivingUnit && (forUnit as LivingUnit).isRanged)	{
			zones = rangedAttackZones;
		} else {
			zones = attackZones;
		}
		AttackZone unitAttackZone = AttackZoneUtility.GetFreeOrClosestAttackZone(forUnit, zones);		
		return unitAttackZone;	
	}
	
	public override void Kill(UnitBase killedBy)
	{
		// Stopping coroutines first ends polling and pending shots before the turret is marked
		// killed.
		StopAllCoroutines ();
		ShowExplosion();
		ClearTargetUnit ();
		base.Kill (killedBy);
	}
}
