/*
 * Runs both players' super weapons, missile and frostbolt rain, through a shared singleton that
 * holds one cooldown for each weapon and side. Awake publishes the instance as Current. Initialize
 * then sizes each cooldown from the active game settings and subscribes to its ready event, which
 * is broadcast as a message. FireMissile and FireMagic fire only when the matching cooldown is
 * ready. Each consumes that cooldown, spawns the projectile and hands it an impact callback that
 * calls ApplySuperWeaponDamage, which damages enemy units within the configured radius. Craters
 * from impacts are tracked so they can be faded out on a timer or cleared all at once.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class SuperWeaponManager : MonoBehaviour {

    /// <summary>
    /// When true, missile damage falls off with distance from the impact point; see
    /// ApplySuperWeaponDamage.
    /// </summary>
    public bool lerpMissileDamageFromCentroid = false;
    /// <summary>
    /// Only the x positions of the two border transforms are used; they bound the missile zone and
    /// set its width.
    /// </summary>
    public Transform leftBorderZoneMissile;
    public Transform rightBorderZoneMissile;
    public GameObject missilePrefab;
    public GameObject rainOfArrowsPrefab;
    public GameObject craterPrefab;

    /// <summary>
    /// One cooldown per weapon type and side; GetSuperWeaponCooldown maps each type and side pair
    /// to its field.
    /// </summary>
    public Cooldown leftMissileTowerCooldown;
    public Cooldown rightMissileTowerCooldown;
    public Cooldown leftMagicTowerCooldown;
    public Cooldown rightMagicTowerCooldown;

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so it is null before the manager wakes and after
    /// it is destroyed.
    /// </summary>
    private static SuperWeaponManager _current = null;
    public static SuperWeaponManager Current {
        get {
            return _current;
        }
    }

    private bool _initialized = false;
    private bool _superWeaponCooldownOverriden = false;
    /// <summary>
    /// Every crater from SpawnCrater is listed here until its fade finishes or
    /// CleanupAndRemoveCraters clears the list.
    /// </summary>
    private List<Crater> _spawnedCraters = new List<Crater>();

    void Awake() {
        _current = this;
    }

    public void Initialize()
    {
        // The guard makes repeat calls no-ops. Handlers are therefore added only once, and a
        // second call neither resets the cooldowns nor clears craters.
        if (!_initialized)
        {
            _initialized = true;
            InitializeAndResetCooldowns();
            leftMissileTowerCooldown.CooldownReady += OnCooldownReady;
            rightMissileTowerCooldown.CooldownReady += OnCooldownReady;
            leftMagicTowerCooldown.CooldownReady += OnCooldownReady;
            rightMagicTowerCooldown.CooldownReady += OnCooldownReady;

            CleanupAndRemoveCraters();
        }
    }

    /// <summary>
    /// Maps the cooldown that became ready to its side and weapon type; a cooldown matching none of
    /// the four fields is reported as the right-side missile.
    /// </summary>
    private void OnCooldownReady(Cooldown cooldown)
    {
        var playerSide = PlayerSide.Right;
        var superWeaponType = SuperWeaponType.Missile;
        if (cooldown == leftMissileTowerCooldown)
        {
            playerSide = PlayerSide.Left;
            superWeaponType = SuperWeaponType.Missile;
        }
        else if (cooldown == rightMissileTowerCooldown)
        {
            playerSide = PlayerSide.Right;
            superWeaponType = SuperWeaponType.Missile;
        }
        else if (cooldown == leftMagicTowerCooldown)
        {
            playerSide = PlayerSide.Left;
            superWeaponType = SuperWeaponType.FrostboltRain;
        }
        else if (cooldown == rightMagicTowerCooldown)
        {
            playerSide = PlayerSide.Right;
            superWeaponType = SuperWeaponType.FrostboltRain;
        }

        Messenger<SuperWeaponType, Player>.Invoke("NotifySuperWeaponReadyToFire", superWeaponType, PlayerManager.Current.GetPlayerOnSide(playerSide));
    }

    private void InitializeAndResetCooldowns()
    {
        // Each cooldown length is the coolDown value of the settings entry for that weapon type.
        leftMissileTowerCooldown.InitializeAndReset(GetSuperWeaponMaxCooldown(SuperWeaponType.Missile));
        rightMissileTowerCooldown.InitializeAndReset(GetSuperWeaponMaxCooldown(SuperWeaponType.Missile));
        leftMagicTowerCooldown.InitializeAndReset(GetSuperWeaponMaxCooldown(SuperWeaponType.FrostboltRain));
        rightMagicTowerCooldown.InitializeAndReset(GetSuperWeaponMaxCooldown(SuperWeaponType.FrostboltRain));
    }

    private void CleanupAndRemoveCraters()
    {
        foreach(var crater in _spawnedCraters)
        {
            InstantiateUtility.Destroy(crater.gameObject);
        }
        _spawnedCraters.Clear();
    }

    /// <summary>
    /// Moves the start x onto the player's border, then shifts it toward the other side by
    /// firePower times the zone width. Example: with borders at x = -10 and 10, the width is 20, so
    /// a left player with firePower 0.5 aims at -10 + 10 = 0.
    /// </summary>
    public void FireMissile(Player player, Vector3 startPosition, float firePower)
    {
        var validatedMissileStartPosition = GetValidatedMissileStartPosition(player, startPosition);
        var fireAtPosition = GetMissileFireAtPositionForPlayer(player, validatedMissileStartPosition, firePower);
        FireMissile(player, fireAtPosition);
    }

    public void FireMissile(Player player, Vector3 fireAtPosition)
    {
        var superWeaponMissile = GetSuperWeaponCooldown(SuperWeaponType.Missile, player.PlayerSide);

        // When the cooldown is not ready, nothing is fired and no message is sent.
        if(superWeaponMissile.IsReady())
        {
            // The cooldown is consumed before the missile is launched, so the on-cooldown message
            // goes out before the fired message.
            ConsumeCooldown(SuperWeaponType.Missile, player.PlayerSide);
            FireMissileAtPositionForPlayer(player, fireAtPosition);
            Messenger<Player>.Invoke("NotifyPlayerFiredMissile", player);
        }
    }

    private Vector3 GetValidatedMissileStartPosition(Player player, Vector3 startPosition)
    {
        // Only x is replaced; y and z are kept from the caller's position.
        var validatedMissileStartPosition = startPosition;
        if (player.PlayerSide == PlayerSide.Right)
        {
            validatedMissileStartPosition.x = rightBorderZoneMissile.position.x;
        }
        else
        {
            validatedMissileStartPosition.x = leftBorderZoneMissile.position.x;
        }
        return validatedMissileStartPosition;
    }

    public Vector3 GetMissileFireAtPositionForPlayer(Player player, Vector3 startPosition, float firePower)
    {
        var fireAtPosition = startPosition;
        if (player.PlayerSide == PlayerSide.Right)
        {
            // The right player fires toward negative x and the left player toward positive x.
            fireAtPosition.x -= GetXDistanceBetweenMissileZoneLines() * firePower;
        }
        else
        {
            fireAtPosition.x += GetXDistanceBetweenMissileZoneLines() * firePower;
        }

        return fireAtPosition;
    }

    public float GetXDistanceBetweenMissileZoneLines()
    {
        // Zeroing y and z leaves only the x separation, so the result equals the absolute
        // difference of the two border x values.
        var leftPosition = leftBorderZoneMissile.position;
        leftPosition.y = 0;
        leftPosition.z = 0;
        var rightPosition = rightBorderZoneMissile.position;
        rightPosition.y = 0;
        rightPosition.z = 0;

        return Vector3.Distance(leftPosition, rightPosition);
    }

    public void PutAllOnCooldown()
    {
        // Each consume also broadcasts NotifySuperWeaponOnCooldown, so this sends four messages.
        ConsumeCooldown(SuperWeaponType.FrostboltRain, PlayerSide.Left);
        ConsumeCooldown(SuperWeaponType.Missile, PlayerSide.Left);
        ConsumeCooldown(SuperWeaponType.FrostboltRain, PlayerSide.Right);
        ConsumeCooldown(SuperWeaponType.Missile, PlayerSide.Right);
    }

    private void ConsumeCooldown(SuperWeaponType superWeaponType, PlayerSide playerSide)
    {
        var superWeaponCooldown = GetSuperWeaponCooldown(superWeaponType, playerSide);
        superWeaponCooldown.ConsumeCooldown();
        Messenger<SuperWeaponType, Player>.Invoke("NotifySuperWeaponOnCooldown", superWeaponType, PlayerManager.Current.GetPlayerOnSide(playerSide));
    }

    private void FireMissileAtPositionForPlayer(Player player, Vector3 fireToPosition)
    {
        // Only the first Missile entry in the settings is used because of the break; with no such
        // entry nothing is fired.
        foreach (var superWeaponTypeInfo in CRGameSettingsManager.Current.GetActiveGameSettings().GetSuperWeaponSettings())
        {
            if (superWeaponTypeInfo.superWeaponType == SuperWeaponType.Missile)
            {
                var damagePositionModified = fireToPosition;
                // Both endpoints are set to y = 5 before the trajectory height and attack time are
                // computed, so their original heights play no part.
                damagePositionModified.y = 5f;
                var fromPosition = player.missileTower.fireFromPosition.position;
                fromPosition.y = 5f;
                float trajectoryHeight = CannonSuperWeapon.CalculateTrajectoryHeight(damagePositionModified, fromPosition);
                float attackSpeed = CannonSuperWeapon.CalculateAttackTime(trajectoryHeight);

                // The projectile is created and fired only in the completion callback, after the
                // turret has aligned to the target.
                player.cannonTurret.AlignCannonTurret(damagePositionModified, trajectoryHeight, () =>
                {

                    SoundManager.Current.Play(GameSounds.FireMissile);

                    var cannonSuperWeapon = InstantiateUtility.Instantiate<CannonSuperWeapon>(missilePrefab, true);
                    
                    // A target on water passes false to Fire, and its callback only records the
                    // achievement; it deals no damage, sends no dealt-damage message and leaves no
                    // crater.
                    if (IsPositionInsideWaterAreas(damagePositionModified))
                    {
                        cannonSuperWeapon.Fire(
                            damagePositionModified,
                            player.missileTower.fireFromPosition,
                            trajectoryHeight,
                            attackSpeed,
                            false,
                            (Vector3 damagePosition) =>
                            {
                                GameAchievementsManager.Current.FiredMissile(player);
                                // NOTHING - EVADE
                            }
                        );

                    }
                    else
                    {
                        cannonSuperWeapon.Fire(
                            damagePositionModified,
                            player.missileTower.fireFromPosition,
                            trajectoryHeight,
                            attackSpeed,
                            true,
                            (Vector3 damagePosition) =>
                            {
                                // A land hit is applied as damage pass 1 of 1.
                                ApplySuperWeaponDamage(
                                    player,
                                    superWeaponTypeInfo,
                                    damagePosition,
                                    1,
                                    1
                                );

                                Messenger<Player>.Invoke("NotifyPlayerMissileDealtDamage", player);
                                GameAchievementsManager.Current.FiredMissile(player);
                                SpawnCrater(damagePosition);
                            }
                        );
                    }
                });
                break;
            }
        }
    }

    /// <summary>
    /// The crater sits at ground height y = 0 under the hit's x and z. MagicSuperWeapon also calls
    /// this for every comet, using the default scale and fade time.
    /// </summary>
    public void SpawnCrater(Vector3 damagePosition, float scale = 1f, float fadeOutTime = 10f)
    {
        var crater = InstantiateUtility.Instantiate<Crater>(craterPrefab, true);
        crater.transform.position = new Vector3(damagePosition.x, 0, damagePosition.z);
        _spawnedCraters.Add(crater);
        crater.Show(scale);
        StartCoroutine(FadeOutAndRemoveCraterCR(crater, fadeOutTime));
    }

    /// <summary>
    /// Waits fadeOutTime seconds and then fades the crater. When the fade finishes, the crater is
    /// destroyed and untracked. The null and Contains checks let the callback cope with a crater
    /// already removed by CleanupAndRemoveCraters.
    /// </summary>
    private IEnumerator FadeOutAndRemoveCraterCR(Crater crater, float fadeOutTime = 10f)
    {
        yield return new WaitForSeconds(fadeOutTime);
        crater.FadeOut((SpriteFaderStatus status) => {
            if(crater != null) {
                InstantiateUtility.Destroy(crater.gameObject);
            }
            if(_spawnedCraters.Contains(crater)) {
                _spawnedCraters.Remove(crater);
            }
        });
    }

    public bool IsPositionInsideWaterAreas(Vector3 pos)
    {
        // Water is looked up by x and z only.
        return TileLevelLandscapeMetadata.Current.IsWaterAtWorldPosition(pos.x, pos.z);
    }

    /// <summary>
    /// A unit counts only when its centre x is strictly between the two border x values; a unit
    /// exactly on a border is left out, and y and z are ignored.
    /// </summary>
    public List<LivingUnit> GetUnitsInsideMissileZone(List<LivingUnit> units)
    {
        var insideUnits = new List<LivingUnit>();

        foreach(var unit in units)
        {
            if (unit.GetCenterPosition().x > leftBorderZoneMissile.position.x)
            {
                if (unit.GetCenterPosition().x < rightBorderZoneMissile.position.x)
                {
                    insideUnits.Add(unit);
                }
            }
        }

        return insideUnits;
    }

    public void FireMagic(Player player, Vector3 firePosition)
    {
        var superWeaponMagic = GetSuperWeaponCooldown(SuperWeaponType.FrostboltRain, player.PlayerSide);

        if(superWeaponMagic.IsReady())
        {
            float delay = 1.65f;
            // The weapon object is created and the cooldown consumed at once, but the comets start
            // only after the 1.65 s delay.
            MagicSuperWeapon magicSuperWeapon = InstantiateUtility.Instantiate<MagicSuperWeapon>(rainOfArrowsPrefab, true);

            ConsumeCooldown(SuperWeaponType.FrostboltRain, player.PlayerSide);
            Messenger<Player>.Invoke("NotifyPlayerFiredMagic", player);

            // If the settings hold no FrostboltRain entry, Explode is never called on the created
            // weapon.
            foreach (var superWeaponTypeInfo in CRGameSettingsManager.Current.GetActiveGameSettings().GetSuperWeaponSettings())
            {
                if (superWeaponTypeInfo.superWeaponType == SuperWeaponType.FrostboltRain)
                {
                    InvokeUtility.RunActionDelayed(() =>
                    {
                        magicSuperWeapon.Explode(firePosition, (Vector3 damagePosition, MagicSuperWeaponDoDamageInfo doDamageInfo) =>
                        {
                            // Keeps the comet's landing x and z but uses the original target's y.
                            var damagePositionModified = new Vector3(damagePosition.x, firePosition.y, damagePosition.z);
                            ApplySuperWeaponDamage(
                                player,
                                superWeaponTypeInfo,
                                damagePositionModified,
                                doDamageInfo.frostballIndex,
                                doDamageInfo.frostballTotalCount
                            );

                            Messenger<Player>.Invoke("NotifyPlayerMagicDealtDamage", player);
                        });
                    }, delay, this);

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Finds enemy units in the radius and rolls damage separately for each one. A kill is counted
    /// only for units alive before the hit and killed by it. The achievements manager receives the
    /// full unit list with the pass number and total, for example comet 2 of 5 or missile 1 of 1.
    /// </summary>
    public void ApplySuperWeaponDamage(Player player, SuperWeaponTypeInfo superWeaponTypeInfo, Vector3 firePosition, int applyDamageNr, int applyDamageTotalCount)
    {
        var firePositionUpdated = firePosition;
        // This depth-adjusted position is used only for the falloff distance; the unit search
        // adjusts its own copy.
        firePositionUpdated.y = SceneDepths.GetSceneDepth(SceneDepth.Units);

        var units = GetUnitsWithinSuperWeaponRadiusAtPosition(player, superWeaponTypeInfo, firePosition);
        foreach(var unit in units)
        {
            bool isUnkilledBeforehand = !unit.IsKilled;
            DamageInfo attackDamage = DamageUtility.GenerateAttackDamage(0, 0, superWeaponTypeInfo.minDamage, superWeaponTypeInfo.maxDamage, superWeaponTypeInfo.crittChance, 2f);
            if(superWeaponTypeInfo.superWeaponType == SuperWeaponType.Missile && lerpMissileDamageFromCentroid)
            {
                var centroidDistance = Vector3.Distance(unit.GetCenterPosition(), firePositionUpdated);
                // Example: a unit 1 unit from the centre with explosionRadius 4 gives lerpRatio
                // 0.75, so a base damage of 100 becomes 50 + 37.5 = 87.5. Units at or beyond the
                // radius keep half.
                var lerpRatio = 1f - Mathf.Clamp(centroidDistance/superWeaponTypeInfo.explosionRadius, 0f, 1f);
                attackDamage.baseDamage = attackDamage.baseDamage * 0.5f + attackDamage.baseDamage * lerpRatio * 0.5f;
                attackDamage.piercingDamage = attackDamage.piercingDamage * 0.5f + attackDamage.piercingDamage * lerpRatio * 0.5f;
            }
            unit.Damage(attackDamage.baseDamage, attackDamage.piercingDamage, attackDamage.critt, null, null);

            if(isUnkilledBeforehand && unit.IsKilled) {
                switch(superWeaponTypeInfo.superWeaponType) {
                    case SuperWeaponType.Missile:
                        // Kill stats are keyed by the side name from PlayerSide.ToString().
                        StatsManager.Current.IncreaseStatValue("UnitsKilledWithMortar", player.PlayerSide.ToString());
                        break;
                    case SuperWeaponType.FrostboltRain:
                        StatsManager.Current.IncreaseStatValue("UnitsKilledWithMagic", player.PlayerSide.ToString());
                        break;
                }
            }
        }
        GameAchievementsManager.Current.SuperWeaponDamagedPlayers(player, superWeaponTypeInfo, units, applyDamageNr, applyDamageTotalCount);
    }

    public List<LivingUnit> GetUnitsWithinSuperWeaponRadiusAtPosition(Player player, SuperWeaponTypeInfo superWeaponTypeInfo, Vector3 firePosition)
    {
        var unitsInExplosionRadius = new List<LivingUnit>();
        var firePositionUpdated = firePosition;
        firePositionUpdated.y = SceneDepths.GetSceneDepth(SceneDepth.Units);
        // The sphere is centred at unit depth and filtered to the Units layer; every collider it
        // finds is expected to carry a UnitReference.
        var colliders = Physics.OverlapSphere(firePositionUpdated, superWeaponTypeInfo.explosionRadius, PhysicLayerMask.Units);

        foreach (var collider in colliders)
        {
            var unit = collider.GetComponent<UnitReference>().LivingUnit;
            if (unit != null && !unit.IsKilled)
            {
                bool hasEffect = true;
                // Only units owned by someone other than the firing player are returned, and
                // killed units are skipped.
                if (unit.ownedByPlayer == player)
                {
                    hasEffect = false;
                }
                else
                {
                    hasEffect = true;
                }
                if (hasEffect)
                {
                    unitsInExplosionRadius.Add(unit);
                }
            }
        }
        return unitsInExplosionRadius;
    }

    /// <summary>
    /// Gives all four cooldowns the same length; ResetSuperWeaponsCooldownOverride restores the
    /// per-type lengths from the settings.
    /// </summary>
    public void OverrideSuperWeaponCooldowns(float newCooldown)
    {
        _superWeaponCooldownOverriden = true;
        leftMissileTowerCooldown.InitializeAndReset(newCooldown);
        rightMissileTowerCooldown.InitializeAndReset(newCooldown);
        leftMagicTowerCooldown.InitializeAndReset(newCooldown);
        rightMagicTowerCooldown.InitializeAndReset(newCooldown);
    }

    public bool IsSuperWeaponReady(SuperWeaponType superWeaponType, PlayerSide playerSide)
    {
        return GetSuperWeaponCooldown(superWeaponType, playerSide).IsReady();
    }

    public Cooldown GetSuperWeaponCooldown(SuperWeaponType superWeaponType, PlayerSide playerSide)
    {
        // Returns null for any type and side pair outside the four listed.
        if (superWeaponType == SuperWeaponType.Missile && playerSide == PlayerSide.Left)
        {
            return leftMissileTowerCooldown;
        }
        else if (superWeaponType == SuperWeaponType.Missile && playerSide == PlayerSide.Right)
        {
            return rightMissileTowerCooldown;
        }
        else if (superWeaponType == SuperWeaponType.FrostboltRain && playerSide == PlayerSide.Left)
        {
            return leftMagicTowerCooldown;
        }
        else if (superWeaponType == SuperWeaponType.FrostboltRain && playerSide == PlayerSide.Right)
        {
            return rightMagicTowerCooldown;
        }

        return null;
    }

    public void ResetSuperWeaponsCooldownOverride()
    {
        _superWeaponCooldownOverriden = false;
        InitializeAndResetCooldowns();
    }

    void OnDestroy()
    {
        // Stops pending Invoke calls and coroutines, so scheduled crater fades no longer run.
        // Handlers are removed only if Initialize added them.
        CancelInvoke();
		StopAllCoroutines();
        if(_initialized)
        {
            leftMissileTowerCooldown.CooldownReady -= OnCooldownReady;
            rightMissileTowerCooldown.CooldownReady -= OnCooldownReady;
            leftMagicTowerCooldown.CooldownReady -= OnCooldownReady;
            rightMagicTowerCooldown.CooldownReady -= OnCooldownReady;
        }
        _current = null;
    }

    public float GetSuperWeaponMaxCooldown(SuperWeaponType superWeaponType)
    {
        var typeInfo = GetSuperWeaponTypeInfo(superWeaponType);
        return typeInfo.coolDown;
    }

    private SuperWeaponTypeInfo GetSuperWeaponTypeInfo(SuperWeaponType superWeaponType)
    {
        // Linear scan that returns the first entry of the requested type, or null when none
        // matches.
        foreach(var superWeaponTypeInfo in CRGameSettingsManager.Current.GetActiveGameSettings().GetSuperWeaponSettings())
        {
            if(superWeaponTypeInfo.superWeaponType == superWeaponType)
            {
                return superWeaponTypeInfo;
            }
        }
        return null;
    }
}
