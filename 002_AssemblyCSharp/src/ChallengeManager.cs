/*
 * Runs the on-screen challenge panel as a scene-wide instance reachable through Current, set in
 * Awake and cleared in OnDestroy. StartChallenge stores the mode and callbacks and slides the
 * panel in with the mode's icon. For a time challenge it also starts a coroutine that redraws an
 * mm:ss countdown once a second from the level's time limit, turns it red near the end and calls
 * the failure callback once when time runs out. A unit challenge only hides the timer parts here.
 * StopChallenge stops the countdown and slides the panel out.
 */
using UnityEngine;

using System;
using System.Collections;

public class ChallengeManager : MonoBehaviour {

    private static ChallengeManager _current;
    public static ChallengeManager Current
    {
        get
        {
            return _current;
        }
    }

    public PackedSprite background;
    public PackedSprite timebarBg;
    public PackedSprite challengeIcon;
    public SpriteText countdown;
    public ScreenAnchor panelAnchor;
    public AnimateItIn panelAnimateItIn;
    public float redTimeThresholdPercentage; // time must be under this percentage of the time limit to turn red
    public float noTimeZModifier;

    private ChallengeMode _challengeMode;
    private Action _completedCallback;
    private Action _failureCallback;
    /// <summary>
    /// Time.time at the start of the countdown; GetTimeLeftOnTimeChallenge measures elapsed time
    /// from it.
    /// </summary>
    private float _timeChallengeStartTime;

    #region Lifecycle
    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        _current = null;
    }
    #endregion Lifecycle

    public void Initialize()
    {
        Debug.Log("QuestManager initialized!");
        panelAnchor.AnchorTransform();
        panelAnimateItIn.Initialize();
    }

    public void StartChallenge(ChallengeMode challengeMode, Player player, Action completedCallback, Action failureCallback)
    {
        _challengeMode = challengeMode;
        _completedCallback = completedCallback;
        _failureCallback = failureCallback;

        SetupAsChallengeMode();
        StartChallengeMode();
    }

    private void SetupAsChallengeMode()
    {
        // ChallengeMode.None leaves the panel hidden and untouched.
        if( _challengeMode != ChallengeMode.None )
        {
            panelAnimateItIn.BringIn(panelAnimateItIn.animateInDuration, 1f);
            // The icon animation is looked up by the enum value's name, so the sprite needs an
            // animation with that exact name.
            challengeIcon.PlayAnim(_challengeMode.ToString());

            if( _challengeMode == ChallengeMode.TimeChallenge )
            {
                timebarBg.Hide(false);
                countdown.Hide(false);

            }
            else if( _challengeMode == ChallengeMode.UnitChallenge )
            {
                // Translate moves relative to the current position, so the z offset adds up each
                // time this branch runs.
                background.transform.Translate(new Vector3(0, 0, noTimeZModifier));
                timebarBg.Hide(true);
                countdown.Hide(true);
            }
        }
    }

    /// <summary>
    /// Rereads the level's limit on each call and goes negative once elapsed time passes it; for
    /// example, a limit of 90 with 100 s elapsed gives -10.
    /// </summary>
    public float GetTimeLeftOnTimeChallenge()
    {
        var limit = CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelSettingForLevel(AppManager.Current.currentLevel).timeChallengeTimeLimit;
        var timeElapsed = Time.time - _timeChallengeStartTime;
        float timeLeft = limit - timeElapsed;

        return timeLeft;
    }

    private void StartChallengeMode()
    {
        if( _challengeMode == ChallengeMode.TimeChallenge )
        {
            StartCoroutine(TimeChallengeCR());
        }
        else if( _challengeMode == ChallengeMode.UnitChallenge )
        {
        }
    }

    private IEnumerator TimeChallengeCR()
    {
        _timeChallengeStartTime = Time.time;
        float timeChallengeLimit = CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelSettingForLevel(AppManager.Current.currentLevel).timeChallengeTimeLimit;
        bool failed = false;
        bool textIsRed = false;

        while( !failed )
        {
            float timeLeft = GetTimeLeftOnTimeChallenge();

            if( timeLeft >= 0 )
            {
                // Hours are dropped: 125.7 s shows as 02:05.
                TimeSpan t = TimeSpan.FromSeconds( timeLeft );
                countdown.Text = t.Minutes.ToString("D2") + ":" + t.Seconds.ToString("D2");
                
                // The threshold is a fraction of the limit: 0.25 with a 120 s limit turns the text
                // red under 30 s, and only once.
                if( !textIsRed && timeLeft < redTimeThresholdPercentage * timeChallengeLimit )
                {
                    countdown.SetColor(AutoSetTextColor.OutlineRed);
                    textIsRed = true;
                }
            }
            else
            {
                // Ends the loop after this pass, so the failure callback fires a single time.
                failed = true;
                if(_failureCallback != null)
                {
                    _failureCallback();
                }
            }

            yield return new WaitForSeconds(1);
        }

        yield break;
    }

    public void StopChallenge()
    {
        StopAllCoroutines();
        if( _challengeMode != ChallengeMode.None )
        {
            panelAnimateItIn.BringOut();
        }
    }
}
