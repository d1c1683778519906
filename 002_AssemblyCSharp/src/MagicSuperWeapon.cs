/*
 * Drops a volley of comets around a target point, lands each one with a visible explosion, reports
 * the damage and leaves a crater. Explode is the entry point. For every comet it picks a random
 * landing offset and a random start delay, then animates the comet from the sky layer down to that
 * point. When a comet arrives, SpawnExplosion calls the caller's damage callback and then runs the
 * sound, explosion and crater effects. The weapon object removes itself on a fixed timer, not when
 * the last comet lands.
 */
using System;
using UnityEngine;

public class MagicSuperWeapon : SuperWeapon 
{
    public GameObject fallingCometPrefab;
    public GameObject explosionPrefab;
    public float skyZValue;

    public float fallingCometYValue = 6f;
    public int numberOfFallingComets;
    public float maxRandomDelayTime = 1f;
    public float maxRandomSpread = .7f;
    public float cometFallSpeed = .7f;

    public void Explode(Vector3 explodePosition, Action<Vector3, MagicSuperWeaponDoDamageInfo> doDamageAction)
    {
        var defaultPosition = new Vector3(explodePosition.x, explodePosition.y, explodePosition.z);

        for(int i =0; i < numberOfFallingComets; i++)
        {
            // Each comet gets its own info object with its index and the volley size, so the
            // damage callback can tell which hit of the volley it is handling.
            MagicSuperWeaponDoDamageInfo doDamageInfo = new MagicSuperWeaponDoDamageInfo();
            doDamageInfo.frostballTotalCount = numberOfFallingComets;
            doDamageInfo.frostballIndex = i;

            // Both the offset and the info are declared inside the loop, so each comet's
            // completion delegate keeps its own values.
            var cometExplodePosition = defaultPosition;
            cometExplodePosition.x += UnityEngine.Random.Range(-maxRandomSpread, maxRandomSpread);
            cometExplodePosition.z += UnityEngine.Random.Range(-maxRandomSpread, maxRandomSpread);

            var comet = InstantiateUtility.Instantiate<MagicComet>(fallingCometPrefab, true);

            comet.sprite.Hide(false);
            // The comet starts at its landing x and y but at skyZValue on z, so the animation only
            // moves it along z.
            comet.transform.position = new Vector3(cometExplodePosition.x, cometExplodePosition.y, skyZValue);

            // The animation uses cometFallSpeed and a random delay between 0 and
            // maxRandomDelayTime as its timing arguments; damage and visuals happen only in the
            // completion delegate.
            AnimatePosition.Do(
                comet.gameObject,
                EZAnimation.ANIM_MODE.To,
                cometExplodePosition,
                EZAnimation.linear,
                cometFallSpeed,
                UnityEngine.Random.Range(0f, maxRandomDelayTime),
                null,
                delegate(EZAnimation anim)
                {
                    SpawnExplosion(cometExplodePosition, doDamageInfo, doDamageAction);

                    comet.Explode();
                    // The comet's particles are cleared and its object destroyed one second after
                    // impact.
                    InvokeUtility.RunActionDelayed(() => {
                        comet.ClearParticles();
                        InstantiateUtility.Destroy(comet.gameObject);
                    }, 1f, this);
                }
            );
        }

        // With the defaults, the latest comet lands at about 1 + 0.7 = 1.7 s and is removed at 2.7
        // s, before this 3 s teardown.
        InvokeUtility.RunActionDelayed(() => {
            InstantiateUtility.Destroy(base.gameObject);
        }, 2f + maxRandomDelayTime, this);
    }

    private void SpawnExplosion(Vector3 explodePosition, MagicSuperWeaponDoDamageInfo doDamageInfo, Action<Vector3, MagicSuperWeaponDoDamageInfo> doDamageAction)
    {
        // Damage is reported before any effect is spawned.
        doDamageAction(explodePosition, doDamageInfo);

        SoundManager.Current.Play(GameSounds.ScorchedEarth);

        var explosion = InstantiateUtility.Instantiate<Explosion>(explosionPrefab, true);
        explosion.Explode(explodePosition);
        SuperWeaponManager.Current.SpawnCrater(explodePosition);
    }
}
