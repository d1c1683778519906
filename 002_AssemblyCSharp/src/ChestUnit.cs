/*
 * Runs a pickup chest that falls from the sky, takes no ordinary damage, and opens through Kill or
 * ActivateChestForUnitAndKill. InitializeChestUnit resets its sprites and particles, sets its
 * health from game settings and animates a three-second fall, and PositionDepth re-layers it by
 * state. Opening it either breaks it with effects or shrinks it away, then informs achievements
 * and "NotifyPlayerGotChest" listeners. DestroyChest fades the chest out and passes it to
 * ResourceManager. ChestTypeColor entries map chest types to effect and combat-text colours.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A chest type paired with a colour; the lookups below take the first matching entry.
/// </summary>
[Serializable]
public class ChestTypeColor
{
    public ChestType chestType;
    public Color colorForChestType;
}

public class ChestUnit : UnitBase
{
    public PackedSprite chestSprite;
    public PackedSprite chestBreakSprite;
    public PackedSprite chestDebrisSprite;

    public ChestType chestType;

    public ParticleSystem chestDustParticleSystem;
    public ParticleSystem chestBreakParticleSystem;

    public ChestEffect chestEffect;

    public Transform depthCalculationPoint;

    public SpriteFader spriteFader;

	public ChestTypeColor[] chestTypeColors;
    public ChestTypeColor[] chestCombatTextTypeColors; 

    public GameObject chestExplodePrefab;

    /// <summary>
    /// Guards health bar creation and the one-time capture of the chest sprite's scale, so reused
    /// chests keep the first bar and size.
    /// </summary>
    private bool _initialized;
    private Vector3 _endPosition;
    private Vector3 _chestSpriteSize;
    private bool _isFalling;
    public bool IsFalling
    {
        get { return _isFalling; }
    }

    public void InitializeChestUnit(ChestType chestType, Vector3 spawnPosition)
    {
        if (!_initialized)
        {
            healthBar = InstantiateUtility.Instantiate<UnitHealthBar>(UnitManager.Current.healthBarPrefab, false);
            // Captured only once because the shrink on activation leaves the sprite at zero scale.
            _chestSpriteSize = chestSprite.transform.localScale;
        }

        // Clears break, debris and particle leftovers from any earlier use of this chest.
        chestBreakSprite.Hide(true);
        chestDebrisSprite.Hide(true);
        chestDustParticleSystem.Clear();
        chestDustParticleSystem.Stop();
        chestBreakParticleSystem.Clear();
        chestBreakParticleSystem.Stop();

        this.chestType = chestType;

        SetMaxHealth(CRGameSettingsManager.Current.GetActiveGameSettings().gamePlayerSettings.chestHealthIfAttacked, true);
        // A null owner is passed, so the chest belongs to no player.
        InitializeUnitBase(null);

        chestSprite.Hide(false);
        var duration = 3f;
        _endPosition = spawnPosition;
        _isFalling = true;
        spriteFader.Initialize(true);
        chestEffect.StopAndCleanup();
        AnimateScale.Do(chestSprite.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, _chestSpriteSize, EZAnimation.quarticIn, duration, 0f, null, null);
        // Starts the falling sound so that it ends at landing: a 1.2-second sound with a 3-second
        // fall starts at 1.8 seconds, and a sound longer than the fall is clamped to start at
        // once.
        var playSoundOffset = Mathf.Clamp(duration - SoundManager.Current.GetSoundLength(GameSounds.ChestFalling), 0f, duration);
        InvokeUtility.RunActionDelayed(() =>
        {
            SoundManager.Current.Play(GameSounds.ChestFalling);
        }, playSoundOffset, this);
        PositionDepth();
        // Drops from 7 units up and 20 units further along z onto the spawn point, with the same
        // easing and duration as the scale-in.
        AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3(_endPosition.x, 7f, _endPosition.z + 20f), _endPosition, EZAnimation.quarticIn, duration,
                            0f, null, delegate(EZAnimation anim)
        {
            // On landing the chest stops falling, puts out 10 dust particles, moves to the
            // above-ground depth and plays the landing sound.
            _isFalling = false;
            chestDustParticleSystem.Emit(10);
            PositionDepth();
            SoundManager.Current.Play(GameSounds.ChestLand);
        });

        _initialized = true;
    }

    /// <summary>
    /// Falling chests sit in the sky layer and landed live chests sit above ground; a killed chest
    /// moves only its debris sprite to the ground layer.
    /// </summary>
    private void PositionDepth()
    {
        if (_isFalling)
        {
            transform.SetSceneDepth(SceneDepth.InSky, depthCalculationPoint.position);
        }
        else if (!IsKilled)
        {
            transform.SetSceneDepth(SceneDepth.AboveGround, depthCalculationPoint.position);
        }
        else
        {
            chestDebrisSprite.transform.SetSceneDepth(SceneDepth.OnGround);
        }
    }

    public override AttackZone GetAttackZone(UnitBase forUnit)
    {
        return AttackZoneUtility.GetFreeOrClosestAttackZone(forUnit, attackZones);
    }

    /// <summary>
    /// Both Damage overloads are empty, so hits never lower the chest's health; it ends only
    /// through Kill or activation.
    /// </summary>
    public override void Damage(float baseDamage, float piercingDamage, bool critt, UnitBase damageFrom, AttackZone attackZone)
    {

    }

    public override void Damage(float baseDamage, float piercingDamage, bool critt, UnitBase damageFrom, bool showCombatText, AttackZone attackZone)
    {

    }

    public override void Kill(UnitBase killedBy)
    {
        // A kill counts as an attacked opening, so the break effects play.
        ActivateChestForUnitAndKill(killedBy, true);
    }

    public void ActivateChestForUnitAndKill(UnitBase activatedByUnit, bool attacked)
    {
        // Later calls do nothing once IsKilled is set.
        if (!IsKilled)
        {
            // With a null activator no effects, notifications or DestroyChest run; only base.Kill
            // does.
            if (activatedByUnit != null)
            {
                // Stops pending delayed actions on this chest, such as the falling sound, before
                // the delayed DestroyChest below is scheduled on it.
                StopAllCoroutines();
                // An attacked chest breaks with sound, debris, 40 particles and its type effect,
                // then fades over 0.5 seconds after a 2-second wait. Otherwise it shrinks to zero
                // over 0.5 seconds and is removed without a fade.
                if (attacked)
                {
                    SoundManager.Current.Play(GameSounds.ChestBreak);
                    chestSprite.Hide(true);
                    chestBreakParticleSystem.Emit(40);
                    chestBreakSprite.Hide(false);
                    chestDebrisSprite.Hide(false);
                    chestEffect.InitializeAndStart(GetCenterPosition(), chestType, GetEffectColorForChest());
                    InvokeUtility.RunActionDelayed(() =>
                    {
                        DestroyChest(0.5f);
                    }, 2f, this);
                }
                else
                {
                    chestBreakSprite.Hide(true);
                    chestDebrisSprite.Hide(true);
                    AnimateScale.Do(chestSprite.gameObject, EZAnimation.ANIM_MODE.FromTo, _chestSpriteSize, Vector3.zero, EZAnimation.quarticIn, 0.5f, 0f, null, delegate(EZAnimation anim)
                    {
                        DestroyChest(0f);
                    });
                }

                chestDustParticleSystem.Clear();
                chestDustParticleSystem.Stop();
                
                PositionDepth();
                GameAchievementsManager.Current.UnitCollectedChest(activatedByUnit);
                Messenger<ChestUnit, UnitBase>.Invoke("NotifyPlayerGotChest", this, activatedByUnit);
            }

            base.Kill(activatedByUnit);
        }
    }

    /// <summary>
    /// Returns the first entry matching chestType, or white when none does.
    /// </summary>
    public Color GetEffectColorForChest()
    {
        foreach (var chestTypeColor in chestTypeColors)
        {
            if (chestTypeColor.chestType == chestType)
            {
                return chestTypeColor.colorForChestType;
            }
        }

        return Color.white;
    }

    public Color GetCombatTextColorForChest()
    {
        foreach (var chestTypeColor in chestCombatTextTypeColors)
        {
            if (chestTypeColor.chestType == chestType)
            {
                return chestTypeColor.colorForChestType;
            }
        }

        return Color.white;
    }

    public void DestroyChest(float fadeOutDuration)
    {
        // Stops any running fall or scale animation before the fade, and the chest goes to
        // ResourceManager.DestroyChest when the fade completes.
        EZAnimator.StopAnimations(base.gameObject);

        spriteFader.FadeOut(fadeOutDuration, status =>
        {
            ResourceManager.Current.DestroyChest(this);
        });
    }
}
