/*
 * Drives one level's banner on a world map: dot, banner flag, lock, medal and current-level arrow,
 * chosen from the player's progress for that level and whether the map is in multiplayer. Awake
 * hooks up the button and records the lock and dot scales; Initialize caches progress, unlock and
 * completion state and hides everything; UpdateBanner then shows the parts and plays a one-time
 * unlock celebration whose shown state is stored in PlayerPrefs per mode. The arrow updates only
 * after the banner's show animation ends. Clicks lead to the next menu screen and send a tracking
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelBanner : MonoBehaviour
{
    public const string UNLOCK_SHOWN_KEY = "UNLOCK_SHOWN_";

    private const float ANIM_DURATION = 0.3f;

    public UIButton bannerButton;

    private bool _multiplayer;

    public Level level;

    public PackedSprite bannerSprite;

    public PackedSprite medalSprite;

    public PackedSprite dotSprite;

    public PackedSprite lockSprite;

    public CurrentLevelArrow currentLevelArrow;

    public ParticleSystem unlockParticleSystem;

    /// <summary>
    /// Shared by every banner, so many banners unlocking at once play a single sound.
    /// </summary>
    private static float _lastUnlockSoundTime = 0;

    private bool _levelUnlocked;

    private bool _levelCompleted;

    /// <summary>
    /// While set, clicks are ignored, including those passed on from the arrow.
    /// </summary>
    private bool _controlsLocked;

    private Vector3 _lockStartScale;

    private Vector3 _dotStartScale;

    private LevelProgress _levelProgression;

    public bool ControlsLocked
    {
        get
        {
            return this._controlsLocked;
        }
        set
        {
           this._controlsLocked = value;
        }
    }

    private void Awake()
    {
        this.bannerButton.actionToInvoke = new Action(this.OnLevelBannerClicked);
        this._dotStartScale = this.dotSprite.transform.localScale;
        this._lockStartScale = this.lockSprite.transform.localScale;
    }

    /// <summary>
    /// Must run before UpdateBanner. When no progress is found it logs and returns early, leaving
    /// the cached state and the parts' visibility untouched.
    /// </summary>
    public void Initialize(bool multiplayer)
    {
        this._multiplayer = multiplayer;
        this._levelProgression = AppManager.Current.currentPlayerProfile.GetLevelProgressByLevel(this.level);
        if (this._levelProgression == null)
        {
            Debug.LogError("Level progress is null!");
            return;
        }
        this._levelUnlocked = AppManager.Current.IsLevelUnlocked(this._levelProgression);
        this._levelCompleted = AppManager.Current.IsLevelCompleted(this._levelProgression);
        this.HideBannerAndDot();
    }

    /// <summary>
    /// Zeroing the dot and banner scales lets a later show either spring them up from zero or snap
    /// them to full size.
    /// </summary>
    public void HideBannerAndDot()
    {
        this.bannerSprite.Hide(true);
        this.medalSprite.Hide(true);
        this.dotSprite.Hide(true);
        this.lockSprite.Hide(true);
        this.dotSprite.transform.localScale = Vector3.zero;
        this.bannerSprite.transform.localScale = Vector3.zero;
        this.currentLevelArrow.StopPointingAndHide();
    }

    public void StopAllAnimationsAndParticleSystem()
    {
        EZAnimator.StopAnimationsIncludeChildren(base.gameObject);
        this.unlockParticleSystem.Stop();
        this.unlockParticleSystem.Clear();
    }

    public void UpdateBanner(bool forceAnimateUpOnShow = false)
    {
        // Both flags are computed before any shown key is written, so the celebrating banner still
        // gets its scale-up animation. Each Has check returns true for the other mode, so flag can
        // only be set in singleplayer and flag2 only in multiplayer.
        bool flag = false;
        if (this._levelUnlocked && !this.HasUnlockedBeenShownForBannerInSingleplayer())
        {
            flag = true;
        }
        bool flag2 = false;
        if (this._levelUnlocked && !this.HasUnlockedBeenShownForBannerInMultiplayer())
        {
            flag2 = true;
        }
        this.UpdateDotState(forceAnimateUpOnShow);
        this.UpdateBannerLockSpriteState(forceAnimateUpOnShow);
        this.UpdateMedalState(forceAnimateUpOnShow);
        // Only the singleplayer path reports the unlock to achievements.
        if (flag && !this._multiplayer)
        {
            this.unlockParticleSystem.Emit(10);
            LevelBanner.PlayUnlockSoundIfNotJustDid();
            this.SetUnlockShownInSinglePlayer();
            GameAchievementsManager.Current.LevelUnlocked(this.level);
        }
        else if (flag2 && this._multiplayer)
        {
            this.unlockParticleSystem.Emit(10);
            LevelBanner.PlayUnlockSoundIfNotJustDid();
            this.SetUnlockShownInMultiplayer();
        }

        // The arrow waits for this callback, so it appears after the banner has finished growing.
        this.UpdateBannerFlagState(flag, flag2, forceAnimateUpOnShow, delegate
        {
            this.UpdateArrow();
        });
    }

    /// <summary>
    /// Plays only when more than 2 seconds passed since the last play. Example: a play at time 10.0
    /// stores 10.0; a banner at 11.5 is 1.5 later and stays silent, one at 12.1 plays. Since the
    /// stamp starts at 0, nothing plays in the first 2 seconds after startup.
    /// </summary>
    private static void PlayUnlockSoundIfNotJustDid()
    {
        if (Time.time - LevelBanner._lastUnlockSoundTime > 2f)
        {
            LevelBanner._lastUnlockSoundTime = Time.time;
            SoundManager.Current.Play(GameSounds.LevelUnlocked);
        }
    }

    private void UpdateDotState(bool forceAnimateUpOnShow)
    {
        if (this._levelUnlocked)
        {
            this.dotSprite.PlayAnim("Enabled");
        }
        else
        {
            this.dotSprite.PlayAnim("Disabled");
        }
        this.dotSprite.Hide(false);
        // When forced, the dot springs from zero to full size over 0.3 seconds; otherwise it snaps
        // to scale one.
        if (forceAnimateUpOnShow)
        {
            AnimateScale.Do(this.dotSprite.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one, EZAnimation.spring, 0.3f, 0f, null, null);
        }
        else
        {
            this.dotSprite.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Locked singleplayer banners stay hidden; multiplayer banners always show, as Multiplayer
    /// when unlocked and Locked otherwise; unlocked singleplayer banners show their static frame.
    /// doneCallback runs on every path, either at once or when the scale animation ends.
    /// </summary>
    private void UpdateBannerFlagState(bool didJustUnlockInSingleplayer, bool didJustUnlockInMultiplayer, bool forceAnimateUpOnShow, Action doneCallback)
    {
        if (this._multiplayer || this._levelUnlocked)
        {
            if (this._multiplayer)
            {
                if (this._levelUnlocked)
                {
                    this.bannerSprite.PlayAnim("Multiplayer");
                }
                else
                {
                    this.bannerSprite.PlayAnim("Locked");
                }
            }
            else if (this._levelUnlocked)
            {
                this.bannerSprite.RevertToStatic();
            }
            else
            {
                this.bannerSprite.PlayAnim("Locked");
            }
            this.bannerSprite.Hide(false);
            if (forceAnimateUpOnShow || didJustUnlockInSingleplayer || didJustUnlockInMultiplayer)
            {
                AnimateScale.Do(this.bannerSprite.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one, EZAnimation.spring, 0.3f, 0f, null, delegate(EZAnimation anim)
                {
                    doneCallback();
                });
            }
            else
            {
                this.bannerSprite.transform.localScale = Vector3.one;
                doneCallback();
            }
        }
        else
        {
            this.bannerSprite.Hide(true);
            doneCallback();
        }
    }

    /// <summary>
    /// The lock appears only on locked multiplayer banners, at the scale recorded in Awake.
    /// </summary>
    private void UpdateBannerLockSpriteState(bool forceAnimateUpOnShow)
    {
        if (this._multiplayer && !this._levelUnlocked)
        {
            this.lockSprite.Hide(false);
            this.lockSprite.transform.localScale = this._lockStartScale;
        }
        else
        {
            this.lockSprite.Hide(true);
        }
    }

    /// <summary>
    /// The animation name is the text of the highest beaten difficulty, so medal animations must
    /// carry DifficultyMode names. When that is None the medal is left as it was, which is hidden
    /// after HideBannerAndDot.
    /// </summary>
    private void UpdateMedalState(bool forceAnimateUpOnShow)
    {
        if (!this._multiplayer && this._levelCompleted)
        {
            DifficultyMode difficulty = AppManager.Current.HighestBeatenDifficulty(this._levelProgression);
            if (difficulty != DifficultyMode.None)
            {
                this.medalSprite.PlayAnim(difficulty.ToString());
                this.medalSprite.Hide(false);
                this.medalSprite.transform.localScale = Vector3.one;
            }
        }
        else
        {
            this.medalSprite.Hide(true);
        }
    }

    /// <summary>
    /// Points at an unlocked but uncompleted singleplayer level; tapping the arrow acts like
    /// tapping the banner.
    /// </summary>
    private void UpdateArrow()
    {
        if (!this._multiplayer && this._levelUnlocked && !this._levelCompleted)
        {
            this.currentLevelArrow.StartPointingAndShow(new Action(this.OnLevelBannerClicked));
        }
        else
        {
            this.currentLevelArrow.StopPointingAndHide();
        }
    }

    /// <summary>
    /// The locked branch checks the app's session mode, not this banner's _multiplayer. A locked
    /// banner in a singleplayer session does nothing.
    /// </summary>
    private void OnLevelBannerClicked()
    {
        if (this.ControlsLocked)
        {
            return;
        }
        if (AppManager.Current.activeGameSessionMode == GameSessionMode.MultiPlayer && !this._levelUnlocked)
        {
            MenuScreenManager.Current.GoToUnlockLevelsScreen();
        }
        else if (this._levelUnlocked)
        {
            if (this._multiplayer)
            {
                MenuScreenManager.Current.GoToMultiplayerSelectSidesScreen(this.level);
            }
            else
            {
                MenuScreenManager.Current.GoToSinglePlayerDifficultyScreen(this.level);
            }
            // The event records the level, the active mode, and cleared as true once any
            // progression item is defeated; the loop stops at the first such item.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary["level"] = this.level.ToString();
            dictionary["cleared"] = "false";
            if (AppManager.Current.activeGameSessionMode == GameSessionMode.MultiPlayer)
            {
                dictionary["multiplayer"] = "true";
            }
            else
            {
                dictionary["singleplayer"] = "true";
            }
            foreach (DifficultyItem current in this._levelProgression.progressionItems)
            {
                if (current.defeated)
                {
                    dictionary["cleared"] = "true";
                    break;
                }
            }
            AppManager.Current.Track(TrackEvents.LevelSelected, dictionary);
        }
    }

    /// <summary>
    /// Level1, Level.None and multiplayer banners count as already shown, so they never start the
    /// singleplayer celebration; otherwise the stored value must equal 1.
    /// </summary>
    private bool HasUnlockedBeenShownForBannerInSingleplayer()
    {
        if (this.level == Level.Level1 || this.level == Level.None || this._multiplayer)
        {
            return true;
        }
        int @int = PlayerPrefs.GetInt(this.GetUnlockShownKey(true), 0);
        return @int == 1;
    }

    private bool HasUnlockedBeenShownForBannerInMultiplayer()
    {
        if (this.level == Level.Level1 || this.level == Level.None || !this._multiplayer)
        {
            return true;
        }
        int @int = PlayerPrefs.GetInt(this.GetUnlockShownKey(false), 0);
        return @int == 1;
    }

    /// <summary>
    /// Writes both mode keys, so a level celebrated in singleplayer is not celebrated again in
    /// multiplayer.
    /// </summary>
    private void SetUnlockShownInSinglePlayer()
    {
        PlayerPrefs.SetInt(this.GetUnlockShownKey(true), 1);
        PlayerPrefs.SetInt(this.GetUnlockShownKey(false), 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The singleplayer key is also written only when no progression item has unlockedMultiplayer
    /// set; otherwise a later singleplayer view can still celebrate.
    /// </summary>
    private void SetUnlockShownInMultiplayer()
    {
        bool flag = false;
        foreach (DifficultyItem current in this._levelProgression.progressionItems)
        {
            if (current.unlockedMultiplayer)
            {
                flag = true;
                break;
            }
        }
        if (!flag)
        {
            PlayerPrefs.SetInt(this.GetUnlockShownKey(true), 1);
        }
        PlayerPrefs.SetInt(this.GetUnlockShownKey(false), 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The bool concatenates as True or False, giving one key per mode per level, such as
    /// UNLOCK_SHOWN_True followed by the level name.
    /// </summary>
    private string GetUnlockShownKey(bool singlePlayerUnlocked)
    {
        return "UNLOCK_SHOWN_" + singlePlayerUnlocked + this.level.ToString();
    }
}
