/*
 * Runs a player-owned building: it shows the owner's coloured sprite set, mirrors its layout for
 * the left side, ignores hits while indestructible, and on death plays an explosion before
 * swapping intact sprites for destroyed ones. InitializeBuildingUnit can run more than once;
 * _initialized limits health bar creation, mirroring and depth setup to the first call, while
 * colour selection and InitializeUnitBase repeat on every call. Kill defers to the base class and
 * only explodes and broadcasts "NotifyBuildingDestroyed" when the unit ended up killed.
 * GetAttackZone hands ranged living attackers the ranged zones and everyone else the melee zones.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingUnit : UnitBase
{
    /// <summary>
    /// Intact sprites for each colour; initialization activates only the owner's set.
    /// </summary>
    public List<PackedSprite> blueSprites;
    public List<PackedSprite> redSprites;

    /// <summary>
    /// Destroyed sprites for the owner's colour are activated but hidden at initialization, so
    /// ShowExplosion only has to unhide them.
    /// </summary>
    public List<PackedSprite> blueDestroyedSprites;
    public List<PackedSprite> redDestroyedSprites;
	
	/// <summary>
	/// Toggled by colour like the intact sets and turned off on destruction, but InvertHUDIfNeeded
	/// does not flip them.
	/// </summary>
	public List<PackedSprite> blueSpritesNoAutoFlip;
    public List<PackedSprite> redSpritesNoAutoFlip;

    public BuildingExplosion buildingExplosion;
    public ParticleSystem earthQuakeParticleSystem;

    public Transform spriteParentTransform;
    public Transform fireFromPosition;
    public Transform cannonTurretParent;
    public Transform positionSpriteTransform;
    /// <summary>
    /// Gates both the ranged choice in GetAttackZone and the mirroring of rangedAttackZones.
    /// </summary>
    public bool useRangedAttackZones;
    public AttackZone[] rangedAttackZones;

    public Transform[] buildingBodies;
    public Transform groundObjects;

    private bool _indestructible;
    /// <summary>
    /// Set at the end of the first InitializeBuildingUnit so later calls skip the one-time setup.
    /// </summary>
    private bool _initialized;

    private void Start()
    {
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public bool Indestructible
    {
        get { return _indestructible; }
        set { _indestructible = value; }
    }
	
	public override void Damage(float baseDamage, float piercingDamage, bool critt, UnitBase damageFrom, AttackZone attackZone)
	{
		// While indestructible the hit is dropped entirely: the owner is not told of an attack and
		// no damage is applied.
		if (!_indestructible)
		{
			// The owner is notified before base damage runs, so it hears of the attack even when
			// this hit destroys the building.
			ownedByPlayer.BuildingUnderAttack(this);
			base.Damage (baseDamage, piercingDamage, critt, damageFrom, attackZone);
		}
	}

    public void InitializeBuildingUnit(Player ownedByPlayer)
    {
        if (!_initialized)
        {
            // The health bar is made once and kept when the building is initialized again.
            healthBar = InstantiateUtility.Instantiate<UnitHealthBar>(UnitManager.Current.buildingHealthBarPrefab, false);
            InitializeHealthBar();
        }

        // Keeps x and z and pins the explosion at height 1.5 on every initialization.
        buildingExplosion.transform.position = new Vector3(buildingExplosion.transform.position.x, 1.5f, buildingExplosion.transform.position.z);

        // Blue owner: blue intact sets on, red sets off, red destroyed off, blue destroyed on but
        // hidden until destruction.
        if (ownedByPlayer.PlayerColor == PlayerColor.Blue)
        {
            foreach (var blueSprite in blueSprites)
            {
				blueSprite.gameObject.SetActive(true);
            }

            foreach (var redSprite in redSprites)
            {
				redSprite.gameObject.SetActive(false);
            }
			
			foreach (var blueSprite in blueSpritesNoAutoFlip)
            {
				blueSprite.gameObject.SetActive(true);
            }

            foreach (var redSprite in redSpritesNoAutoFlip)
            {
				redSprite.gameObject.SetActive(false);
            }

            foreach (var redDestroyedSprite in redDestroyedSprites)
            {
				redDestroyedSprite.gameObject.SetActive(false);
            }

            foreach (var blueDestroyedSprite in blueDestroyedSprites)
            {
				blueDestroyedSprite.gameObject.SetActive(true);
                blueDestroyedSprite.Hide(true);
            }
        }
        else
        {
             // Red owner: the mirror image of the blue branch.
             foreach (var redSprite in redSprites)
            {
				redSprite.gameObject.SetActive(true);
            }

            foreach (var blueSprite in blueSprites)
            {
				blueSprite.gameObject.SetActive(false);
            }
			
			foreach (var redSprite in redSpritesNoAutoFlip)
            {
				redSprite.gameObject.SetActive(true);
            }

            foreach (var blueSprite in blueSpritesNoAutoFlip)
            {
				blueSprite.gameObject.SetActive(false);
            }

            foreach (var redSprite in redSpritesNoAutoFlip)
            {
				redSprite.gameObject.SetActive(true);
            }

            foreach (var blueDestroyedSprite in blueDestroyedSprites)
            {
				blueDestroyedSprite.gameObject.SetActive(false);
            }

            foreach (var redDestroyedSprite in redDestroyedSprites)
            {
				redDestroyedSprite.gameObject.SetActive(true);
                redDestroyedSprite.Hide(true);
            }
        }

        // InvertHUDIfNeeded below reads the unit's ownedByPlayer member, not this method's
        // parameter.
        InitializeUnitBase(ownedByPlayer);

        if (!_initialized)
        {
            // Mirroring runs only once; the collider-centre negation in InvertHUDIfNeeded would
            // undo itself if run a second time.
            InvertHUDIfNeeded(ownedByPlayer.transform);
            SetBuildingSceneDepths();
        }

        _initialized = true;
    }

    public void PlayEarthquakeParticleSystem()
    {
        earthQuakeParticleSystem.Play();
    }

    public void StopEarthquakeParticleSystem()
    {
        earthQuakeParticleSystem.Stop();
    }

    public override void Kill(UnitBase killedBy)
    {
        base.Kill(killedBy);

        // base.Kill may leave the unit alive, so the explosion and notification follow only a real
        // kill.
        if (IsKilled)
        {
            ShowExplosion();
            Messenger<BuildingUnit>.Invoke("NotifyBuildingDestroyed", this);
        }
    }

    private void ShowExplosion()
    {
        // The sprite swap happens 0.25 seconds after Explode calls back.
        var explosionChangeSpritesDelay = 0.25f;
		
        buildingExplosion.Explode(() =>
        {
            InvokeUtility.RunActionDelayed(() =>
            {
                // Every intact set of the owner's colour, including the no-auto-flip one, is
                // switched off recursively, and then the already active destroyed sprites of that
                // colour are unhidden.
                if (ownedByPlayer.PlayerColor == PlayerColor.Blue)
                {
                    foreach (var blueSprite in blueSprites)
                    {
                        blueSprite.gameObject.SetActiveRecursively(false);
                    }
					
					foreach (var noAutoFlip in blueSpritesNoAutoFlip)
					{
						noAutoFlip.gameObject.SetActiveRecursively(false);
					}
                }
                else
                {
                    foreach (var redSprite in redSprites)
                    {
                        redSprite.gameObject.SetActiveRecursively(false);
                    }
					
					foreach (var noAutoFlip in redSpritesNoAutoFlip)
					{
						noAutoFlip.gameObject.SetActiveRecursively(false);
					}
                }

                if (ownedByPlayer.PlayerColor == PlayerColor.Blue)
                {
                    foreach (var blueDestroyedSprite in blueDestroyedSprites)
                    {
                        blueDestroyedSprite.Hide(false);
                    }
                }
                else
                {
                    foreach (var redDestroyedSprite in redDestroyedSprites)
                    {
                        redDestroyedSprite.Hide(false);
                    }
                }
            }, explosionChangeSpritesDelay, this);
        });
    }

    /// <summary>
    /// Ranged living units get the ranged zones when they are enabled and not empty; every other
    /// unit, including non-living ones, gets the melee zones.
    /// </summary>
    public override AttackZone GetAttackZone(UnitBase forUnit)
    {
        AttackZone[] zones = null;

        // Short-circuiting means rangedAttackZones.Length is read only when useRangedAttackZones
        // is true.
        if (useRangedAttackZones && rangedAttackZones.Length > 0 && forUnit is LivingUnit && (forUnit as LivingUnit).isRanged)
        {
            zones = rangedAttackZones;
        }
        else
        {
            zones = attackZones;
        }

        var returnAttackZone = AttackZoneUtility.GetFreeOrClosestAttackZone(forUnit, zones);
        return returnAttackZone;
    }

    /// <summary>
    /// Checks only the melee attackZones; returns true at the first zone that has any attacker.
    /// </summary>
    public bool UnderAttack()
    {
        var returnBool = false;

        foreach (var attackZone in attackZones)
        {
            if (attackZone.GetAttackers().Count > 0)
            {
                returnBool = true;
                break;
            }
        }

        return returnBool;
    }

    /// <summary>
    /// Does nothing for right-side owners. For a left-side owner it mirrors the player transform,
    /// flips intact and destroyed sprites, and inverts the positions of the turret, health bar,
    /// explosion, attack zones, the ranged zones when enabled, and the earthquake particles.
    /// </summary>
    public void InvertHUDIfNeeded(Transform playerTransform)
    {
        if (ownedByPlayer.PlayerSide == PlayerSide.Left)
        {
            playerTransform.transform.InvertLocalPositionBasedOnORootObject(transform);

            foreach (var blueSprite in blueSprites)
            {
                transform.FlipObjectBasedOnORootObject(blueSprite.transform);
            }

            foreach (var redSprite in redSprites)
            {
                transform.FlipObjectBasedOnORootObject(redSprite.transform);
            }

            if (cannonTurretParent != null)
            {
                transform.InvertLocalPositionBasedOnORootObject(cannonTurretParent);
            }

            transform.InvertLocalPositionBasedOnORootObject(healthBarPosition.transform);
            transform.InvertLocalPositionBasedOnORootObject(buildingExplosion.transform);

            foreach (var blueDestroyedSprite in blueDestroyedSprites)
            {
                transform.FlipObjectBasedOnORootObject(blueDestroyedSprite.transform);
            }

            foreach (var redDestroyedSprite in redDestroyedSprites)
            {
                transform.FlipObjectBasedOnORootObject(redDestroyedSprite.transform);
            }

            foreach (var attackZone in attackZones)
            {
                transform.InvertLocalPositionBasedOnORootObject(attackZone.transform);
            }

            buildingExplosion.InvertExplosions();

            if (useRangedAttackZones)
            {
                foreach (var attackZone in rangedAttackZones)
                {
                    transform.InvertLocalPositionBasedOnORootObject(attackZone.transform);
                }
            }

            // Only box and sphere colliders are mirrored, by negating the centre's x: a centre of
            // (2, 1, 0) becomes (-2, 1, 0). Other collider types are left as they are.
            if (collider is BoxCollider)
            {
                var boxCollider = collider as BoxCollider;
                var boxColliderCenter = boxCollider.center;
                boxColliderCenter.x = -boxColliderCenter.x;
                boxCollider.center = boxColliderCenter;
            }
            else if (collider is SphereCollider)
            {
                var sphereCollider = collider as SphereCollider;
                var sphereColliderCenter = sphereCollider.center;
                sphereColliderCenter.x = -sphereColliderCenter.x;
                sphereCollider.center = sphereColliderCenter;
            }

            if (earthQuakeParticleSystem != null)
            {
                transform.InvertLocalPositionBasedOnORootObject(earthQuakeParticleSystem.transform);
            }
        }
    }

    /// <summary>
    /// Each building body gets its depth through the helper; the ground objects go on the ground
    /// layer, and a missing ground root logs an error.
    /// </summary>
    private void SetBuildingSceneDepths()
    {
        foreach (var buildingBody in buildingBodies)
        {
            SetSceneDepthWithPositionHelper(buildingBody);
        }

        if (groundObjects != null)
        {
            groundObjects.SetSceneDepth(SceneDepth.OnGround);
        }
        else
        {
            Debug.LogError("No ground objects set!");
        }
    }

    /// <summary>
    /// Looks for an "AboveGroundCalculationPosition" child first and falls back to "OnGround". Only
    /// the first name sets the AboveGround depth, measured from the helper's position; an
    /// "OnGround" match leaves the depth unchanged.
    /// </summary>
    private void SetSceneDepthWithPositionHelper(Transform childTransform)
    {
        var positionHelperTransform = childTransform.FindChild("AboveGroundCalculationPosition");

        if (positionHelperTransform == null)
        {
            positionHelperTransform = childTransform.FindChild("OnGround");
        }

        if (positionHelperTransform != null)
        {
            if (positionHelperTransform.name == "AboveGroundCalculationPosition")
            {
                childTransform.SetSceneDepth(SceneDepth.AboveGround, positionHelperTransform.position);
            }
        }
    }
}
