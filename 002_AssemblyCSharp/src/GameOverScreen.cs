/*
 * Builds and runs the end-of-match screen from a GameSessionResult. InitializeAndShow stores the
 * result and records where the duration and gem groups start. It sets a gem step, fades in the
 * game-over music and wires the buttons. It then takes one of three setup paths (challenge, single
 * player or multiplayer), which set labels, sigils, medals, the challenge card and the banner
 * colour. Some outcomes start a coroutine that shows the money bar counting up, and a replay
 * thumbnail decides whether the replay panel shows. Leaving for the map or a rematch goes through
 * BringOutScreen, which stops the gem animation, animates out, shows a loading screen and only
 * then navigates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MenuScreen supplies the base bring-in and bring-out behaviour; the overrides below wrap it with
/// the left and right panel animations.
/// </summary>
public class GameOverScreen : MenuScreen {

    private const string DRAW_TEXT = "Draw";
    private const string VICTORY_TEXT = "Victory!";
    private const string VICTORY_BODY_TEXT = "We stand in awe of your greatness.";
    private const string DEFEATED_TEXT = "Defeated";
    private const string DEFEATED_BODY_TEXT = "You lost. Don't be a crybaby about it.";
    private const string CHALLENGE_PASSED_TEXT = "Challenge Passed!";
    private const string CHALLENGE_PASSED_UPPER_BODY_TEXT = "Good job!";
    private const string CHALLENGE_TIME_PASSED_BODY_TEXT = "You really are quick like a fox aren't you?";
    private const string CHALLENGE_UNIT_PASSED_BODY_TEXT = "We salute you! You are a true gladiator.";
    private const string CHALLENGE_FAILED_TEXT = "Challenge Failed";
    private const string CHALLENGE_FAILED_UPPER_BODY_TEXT = "Tough luck";
    private const string CHALLENGE_TIME_FAILED_BODY_TEXT = "To be quick like a fox you have to think like a fox!";
    private const string CHALLENGE_UNIT_FAILED_BODY_TEXT = "Only the toughest raiders can be gladiators.";
    private const string MULTIPLAYER_DRAW_BODY_TEXT = "Are you giving up already? Come on, there are castles that need to be raided and wood that needs to be chopped!";
    private const string REAVERS_WON_TEXT = "Reavers Won";
    private const string UNION_WON_TEXT = "Union Won";
    /// <summary>
    /// The embedded newline splits this text onto two lines in the body label.
    /// </summary>
    private const string MP_WON_TEXT = "Congratulations! *Pause for victory dance and mocking remarks from the winner*\nNow, think you can do it again?";

    public AnimateItIn leftAnimateIn;
    public AnimateItIn rightAnimateIn;
    public PackedSprite topBanner;
    public PanelTabs panelTabs;
    public StatisticsTab statisticsTab;
    public UIButton continueButton;
    public SpriteText continueButtonLabel;
    public UIButton rematchButton;
    public UIButton bragButton;
    public PackedSprite matchScoreStarIcon;
    public SpriteText matchScoreLabel;
    public SpriteText matchDurationLabel;
    public Transform matchDurationGroup;
    public Transform diamondGroup;
    public Transform tieMatchDurationPosition;
    public Transform challengeDiamondPosition;
    public Transform challengeDurationPosition;
    public SpriteText matchGemsEarnedLabel;
    public PackedSprite matchGemsEarnedSprite;
    public IconCurveAnimation gemBarIconCurveAnimation;
    public MoneyBar moneyBar;
    public AnimateItIn moneyBarAnimateItIn;
    public PackedSprite sigil;
    public PackedSprite reaverTieSigil;
    public PackedSprite unionTieSigil;
    public PackedSprite challengeCardBackground;
    public PackedSprite challegenCardColorFlare;
    public PackedSprite challengeCardSpriteTime;
    public PackedSprite challengeCardSpriteUnit;
    public PackedSprite challengeCardCompletionIcon;
    public PackedSprite challengeCardLeftWreth;
    public PackedSprite challengeCardRightWreth;
    public SpriteText lowerBodyText;
    public RotateSprite lowerMedalGlowRotate;
    public PulsateSprite lowerMedalGlowPulsate;
    public PackedSprite lowerVictoryMedal;
    public PackedSprite lowerChallengeMedal;
    public PackedSprite lowerMedalShadow;
    public UIButton watchReplayButton;
    public UIButton shareReplayButton;
    public PackedSprite watchReplayPlaceholder;
    public PackedSprite watchReplayBackground;
    public PackedSprite watchReplayNotSupportedReplacementSprite;
    public Shader everyplayThumbShaderToUse;
    public CurvedText screenLabel;
    public LoadingScreen loadingScreen;
    public SwitchSidesScreen switchSidesScreen;
    public ShareScreen shareScreen;

    /// <summary>
    /// Set only by InitializeAndShow and null before it; almost every helper reads it through the
    /// GameSessionResult property, so no setup or button method may run earlier.
    /// </summary>
    private GameSessionResult _gameSessionResult;
    /// <summary>
    /// Captured before any setup path moves the groups, so UpdateTimeLabel and
    /// EnableAndUpdateDiamondLabel can put them back when no special position applies.
    /// </summary>
    private Vector3 _orgDurationLocalPosition;
    private Vector3 _orgDiamondLocalPosition;
    private bool _initialized;
    /// <summary>
    /// Profile gold minus gems earned, computed in ShowMoneyBarAndIncrementGemsCR;
    /// IncrementMoneyBarCountCR counts up from this base.
    /// </summary>
    private int _goldBeforeGame;
    /// <summary>
    /// Both a re-entry guard and a cancel flag for IncrementGemBarCR. It is cleared by the second
    /// panel-tab callback, by StopAndHideIncrementing, or when the loop ends.
    /// </summary>
    private bool _incrementGemsRunning;
    /// <summary>
    /// Placeholder only; InitializeAndShow replaces it with a value from 10 to 50 scaled by gems
    /// earned.
    /// </summary>
    private int _gemsIncrementPerStep = 10;

    public GameSessionResult GameSessionResult {
        get { return _gameSessionResult; }
    }

    /// <summary>
    /// Awake runs before Start, so the "not supported" sprite stays hidden until EnableEveryplay or
    /// a thumbnail callback decides which replay graphics to show.
    /// </summary>
    private void Awake() {
        SetStartPosition();
        watchReplayNotSupportedReplacementSprite.gameObject.SetActive(false);
    }

    public override void OnBringIn() {
        leftAnimateIn.BringIn();
        rightAnimateIn.BringIn();
        base.OnBringIn();
    }

    /// <summary>
    /// The base bring-out, and with it doneCallback, is delayed by the right panel's out duration,
    /// so callers get control only after the panels have left.
    /// </summary>
    public override void OnBringOut(Action doneCallback) {
        leftAnimateIn.BringOut();
        rightAnimateIn.BringOut();
        InvokeUtility.RunActionDelayed(() => {
            base.OnBringOut(doneCallback);
        }, rightAnimateIn.animateOutDuration, this);
    }

    /// <summary>
    /// Handlers are attached here and detached in OnDisable, so a disabled screen receives no
    /// replay-closed or dialog events. The replay subscription is skipped when no shared instance
    /// exists.
    /// </summary>
    void OnEnable() {
        if(Everyplay.SharedInstance != null) {
            Everyplay.SharedInstance.WasClosed += OnEveryplayReplayWasClosed;
        }

        FacebookManager.dialogCompletedWithUrlEvent += OnDialogCompleted;

    }

    void OnDisable() {
        if(Everyplay.SharedInstance != null) {
            Everyplay.SharedInstance.WasClosed -= OnEveryplayReplayWasClosed;
        }

        FacebookManager.dialogCompletedWithUrlEvent -= OnDialogCompleted;
    }

    /// <summary>
    /// The result comes from what the app manager kept from the last match, so the screen needs no
    /// caller to hand it in.
    /// </summary>
    void Start () {
        FadeToBlack.Current.FadeOut(0, null);
		InitializeAndShow(AppManager.Current.lastGameSessionResult);
	}

	public void InitializeAndShow(GameSessionResult gameSessionResult) {
		_gameSessionResult = gameSessionResult;

		// Stored before any setup method moves these groups; the setup paths depend on these
		// values when they restore the default layout.
		_orgDurationLocalPosition = matchDurationGroup.transform.localPosition;
		_orgDiamondLocalPosition = diamondGroup.transform.localPosition;

        // The float cast avoids integer division. For example, 750 gems gives 750/1500 = 0.5, Lerp
        // gives 30 and the step is 30; 0 gems gives 10, and 1500 or more gives 50.
        float gemsToGetTP = Mathf.Clamp( (float)GameSessionResult.gemsEarned / (250 * 6), 0f, 1f);
        _gemsIncrementPerStep = Mathf.FloorToInt( Mathf.Lerp( 10f, 50f, gemsToGetTP) );

		// The game-over volume value is kept in a local, zeroed while the music starts, passed to
		// FadeVolume with 1, and written back, so the field holds the same value after this block
		// as before it.
		float musicTotalFadeDuration = MusicManager.Current.gameOverVolume;
		MusicManager.Current.gameOverVolume = 0; // Ugly
		MusicManager.Current.StartGameOverMusic();
		MusicManager.Current.FadeVolume(musicTotalFadeDuration, 1);
		MusicManager.Current.gameOverVolume = musicTotalFadeDuration;

		continueButton.actionToInvoke = GoToMap;
		rematchButton.actionToInvoke = GoToRematch;
		// The second callback also clears _incrementGemsRunning, so the gem-flight loop in
		// IncrementGemBarCR ends at its next check before the statistics tab fills.
		panelTabs.Initialize(()=>{ statisticsTab.ClearStats(); }, ()=>{ _incrementGemsRunning = false; statisticsTab.Initialize(); });
		EnableEveryplay(AppManager.Current.EveryplayEnabled);

		// Default label; only the single-player win path changes it, to "CONTINUE".
		continueButtonLabel.Text = "MAP";

		// The challenge test comes first because a challenge session is also a SinglePlayer
		// session. A mode that is neither SinglePlayer nor MultiPlayer runs no setup path and
		// leaves the scene layout as it is.
		if(GameSessionResult.gameSessionMode == GameSessionMode.SinglePlayer && GameSessionResult.challengeMode != ChallengeMode.None) {
			SetupAsChallangeMode();
		} else if(GameSessionResult.gameSessionMode == GameSessionMode.SinglePlayer) {
			SetupAsSingleplayer();
		} else if (GameSessionResult.gameSessionMode == GameSessionMode.MultiPlayer) {
			SetupAsMultiplayer();
		}

        // The panels animate in half a second after the layout is set, so they appear already
        // populated.
        InvokeUtility.RunActionDelayed( () => { OnBringIn(); }, 0.5f, this);
    }

	/// <summary>
	/// Winning side None (draw) and Left both show the defeat layout, and Right is treated as the
	/// player's win. Only Left and Right start the money bar, and a side such as Both matches no
	/// branch.
	/// </summary>
	private void SetupAsSingleplayer() {
		UpdateTimeLabel(false, false);
		EnableChallengeCard(false);

		// A single-player draw reuses the defeat text and red banner but, unlike the Left branch,
		// starts no money bar animation.
		if(GameSessionResult.winningPlayerSide == PlayerSide.None) {
			EnableAndUpdateScoreLabel(true);
			EnableAndUpdateDiamondLabel(true, false);
			EnableSigil(true, false);
			EnableBragButton(false);
			EnableSinglePlayerMedal(false);
			EnableChallengeMedal(false);
			lowerMedalShadow.Hide(false);

			lowerBodyText.Text = DEFEATED_BODY_TEXT;

			screenLabel.Initialize(DEFEATED_TEXT);
			continueButtonLabel.Text = "MAP";
			topBanner.PlayAnim(PlayerColor.Red.ToString());
			SetBannerTextColor(PlayerColor.Red);

        } else if (GameSessionResult.winningPlayerSide == PlayerSide.Left) {
            EnableAndUpdateScoreLabel(true);
            EnableAndUpdateDiamondLabel(true, false);
            EnableSigil(true, false);
            EnableBragButton(false);
            EnableSinglePlayerMedal(false);
            EnableChallengeMedal(false);
            lowerMedalShadow.Hide(false);

            lowerBodyText.Text = DEFEATED_BODY_TEXT;

            screenLabel.Initialize(DEFEATED_TEXT);
            continueButtonLabel.Text = "MAP";
            topBanner.PlayAnim(PlayerColor.Red.ToString());
            SetBannerTextColor(PlayerColor.Red);

            // The money bar still animates after a loss, one second after setup.
            StartCoroutine(ShowMoneyBarAndIncrementGemsCR(1.0f));

        } else if (GameSessionResult.winningPlayerSide == PlayerSide.Right) {
			EnableAndUpdateScoreLabel(true);
			EnableAndUpdateDiamondLabel(true, false);
			EnableSigil(true, false);
			EnableBragButton(true);
			EnableSinglePlayerMedal(true);
			EnableChallengeMedal(false);
			lowerMedalShadow.Hide(true);

			lowerBodyText.Text = VICTORY_BODY_TEXT;

			continueButtonLabel.Text = "CONTINUE";
			screenLabel.Initialize(VICTORY_TEXT);
			topBanner.PlayAnim(PlayerColor.Blue.ToString());
			SetBannerTextColor(PlayerColor.Blue);

			StartCoroutine(ShowMoneyBarAndIncrementGemsCR(1.0f));
        }
    }

	/// <summary>
	/// Multiplayer hides score and gems, moves the duration group to the tie position and shows no
	/// medals. Only the sigil, banner and texts depend on the winner.
	/// </summary>
	private void SetupAsMultiplayer() {
		UpdateTimeLabel(true, false);
		EnableAndUpdateScoreLabel(false);
		EnableAndUpdateDiamondLabel(false, false);
		EnableChallengeCard(false);
		EnableSinglePlayerMedal(false);
		EnableChallengeMedal(false);
		lowerMedalShadow.Hide(true);

		if(GameSessionResult.winningPlayerSide == PlayerSide.None) {
			EnableBragButton(false);
			// On a draw the two tie sigils replace the single winner sigil.
			EnableSigil(false, true);
			screenLabel.Initialize(DRAW_TEXT);
			lowerBodyText.Text = MULTIPLAYER_DRAW_BODY_TEXT;
		} else {
			EnableBragButton(true);
			EnableSigil(true, false);
			screenLabel.Initialize(GetWinningSideText());
			lowerBodyText.Text = GetMulitplayerBodyText();
		}

        // The banner is set after the texts because its colour depends on the winner's colour
        // rather than on the side.
        SetTopBannerColorBasedOnWinner();
	}

	/// <summary>
	/// Challenge results show the challenge card and put the gems at the challenge position. Only a
	/// passed challenge shows the medal, turns the banner blue and starts the money bar.
	/// </summary>
	private void SetupAsChallangeMode() {
		EnableSigil(false, false);
		UpdateTimeLabel(false, true);
		EnableAndUpdateScoreLabel(false);
		EnableSinglePlayerMedal(false);
		EnableChallengeCard(true);

		if(GameSessionResult.challengeModeCompleted) {
			EnableChallengeMedal(true);
			// Both outcomes show the gem label at the challenge position; the values differ only
			// in medal, banner and text.
			EnableAndUpdateDiamondLabel(true, true);
			screenLabel.Initialize(CHALLENGE_PASSED_TEXT);
			topBanner.PlayAnim(PlayerColor.Blue.ToString());
			SetBannerTextColor(PlayerColor.Blue);
			lowerMedalShadow.Hide(true);
			EnableBragButton(true);
			// A challenge mode other than Time or Unit leaves the body text empty.
			if(GameSessionResult.challengeMode == ChallengeMode.TimeChallenge) {
				lowerBodyText.Text = CHALLENGE_TIME_PASSED_BODY_TEXT;
			} else if(GameSessionResult.challengeMode == ChallengeMode.UnitChallenge) {
				lowerBodyText.Text = CHALLENGE_UNIT_PASSED_BODY_TEXT;
			} else {
				lowerBodyText.Text = string.Empty;
			}

			StartCoroutine(ShowMoneyBarAndIncrementGemsCR(1.0f));
		} else {
			EnableChallengeMedal(false);
			EnableAndUpdateDiamondLabel(true, true);
			screenLabel.Initialize(CHALLENGE_FAILED_TEXT);
			topBanner.PlayAnim(PlayerColor.Red.ToString());
			SetBannerTextColor(PlayerColor.Red);
			lowerMedalShadow.Hide(false);
			EnableBragButton(false);
			if(GameSessionResult.challengeMode == ChallengeMode.TimeChallenge) {
				lowerBodyText.Text = CHALLENGE_TIME_FAILED_BODY_TEXT;
			} else if(GameSessionResult.challengeMode == ChallengeMode.UnitChallenge) {
				lowerBodyText.Text = CHALLENGE_UNIT_FAILED_BODY_TEXT;
			} else {
				lowerBodyText.Text = string.Empty;
			}
		}
	}

    /// <summary>
    /// Every "%CHALLENGE" in text is replaced by the mode's formatted name followed by "
    /// challenge".
    /// </summary>
    private string ReplacePlaceholderWithChallengeModeName(string text, ChallengeMode challengeMode) {
        return text.Replace("%CHALLENGE", Challenges.GetChallengeFormattedName(challengeMode) + " challenge");
    }

    /// <summary>
    /// Faction text depends on the winning side and the left player's colour only. Left+Red or
    /// Right+Blue gives "Reavers Won", Left+Blue or Right+Red gives "Union Won", and anything else
    /// gives an empty string.
    /// </summary>
    private string GetWinningSideText() {
        if (GameSessionResult.winningPlayerSide == PlayerSide.Left && GameSessionResult.leftPlayerColor == PlayerColor.Red) {
            return REAVERS_WON_TEXT;
        } else if (GameSessionResult.winningPlayerSide == PlayerSide.Left && GameSessionResult.leftPlayerColor == PlayerColor.Blue) {
            return UNION_WON_TEXT;
        } else if (GameSessionResult.winningPlayerSide == PlayerSide.Right && GameSessionResult.leftPlayerColor == PlayerColor.Red) {
            return UNION_WON_TEXT;
        } else if (GameSessionResult.winningPlayerSide == PlayerSide.Right && GameSessionResult.leftPlayerColor == PlayerColor.Blue) {
            return REAVERS_WON_TEXT;
        } else {
            return String.Empty;
        }
    }

    private string GetMulitplayerBodyText() {
        return MP_WON_TEXT;
    }

	/// <summary>
	/// None and Both give a red banner. For a single winner the winner's own colour is used (left
	/// colour for Left, right colour for Right), and an unmatched pair leaves the banner unchanged.
	/// </summary>
	private void SetTopBannerColorBasedOnWinner() {
        if(GameSessionResult.winningPlayerSide == PlayerSide.None || GameSessionResult.winningPlayerSide == PlayerSide.Both) {
			topBanner.PlayAnim(PlayerColor.Red.ToString());
			SetBannerTextColor(PlayerColor.Red);
        } else if (GameSessionResult.winningPlayerSide == PlayerSide.Left && GameSessionResult.leftPlayerColor == PlayerColor.Red) {
            topBanner.PlayAnim(PlayerColor.Red.ToString());
            SetBannerTextColor(PlayerColor.Red);
        } else if (GameSessionResult.winningPlayerSide == PlayerSide.Left && GameSessionResult.leftPlayerColor == PlayerColor.Blue) {
            topBanner.PlayAnim(PlayerColor.Blue.ToString());
            SetBannerTextColor(PlayerColor.Blue);
        } else if (GameSessionResult.winningPlayerSide == PlayerSide.Right && GameSessionResult.rightPlayerColor == PlayerColor.Red) {
            topBanner.PlayAnim(PlayerColor.Red.ToString());
            SetBannerTextColor(PlayerColor.Red);
        } else if (GameSessionResult.winningPlayerSide == PlayerSide.Right && GameSessionResult.rightPlayerColor == PlayerColor.Blue) {
            topBanner.PlayAnim(PlayerColor.Blue.ToString());
            SetBannerTextColor(PlayerColor.Blue);
        }
    }

    /// <summary>
    /// Any colour other than Red gets the blue outline.
    /// </summary>
    private void SetBannerTextColor(PlayerColor color) {
        if(color == PlayerColor.Red) {
            screenLabel.SetColor(AutoSetTextColor.OutlineRed);
        } else {
            screenLabel.SetColor(AutoSetTextColor.OutlineBlue);
        }
    }

	/// <summary>
	/// The steps run in order: wait, show the bar at pre-match gold, wait for the bar's animate-in
	/// plus half a second, jump the label to the profile value, play the cash sound, then pulse the
	/// gem label from scale 1 to 1.5 and back over 0.2 s each.
	/// </summary>
	private IEnumerator ShowMoneyBarAndIncrementGemsCR(float delay) {
		yield return new WaitForSeconds(delay);

		// The profile already includes this match's gems, so they are subtracted to get the start
		// value. For example, 1200 gold bars with 200 gems earned starts the bar at 1000.
		_goldBeforeGame = AppManager.Current.currentPlayerProfile.GoldBars - GameSessionResult.gemsEarned;
		moneyBar.SetGoldLabelManual(_goldBeforeGame, false);
		moneyBarAnimateItIn.BringIn();

		yield return new WaitForSeconds(moneyBarAnimateItIn.animateInDuration);
		yield return new WaitForSeconds(0.5f);
		moneyBar.UpdateGoldLabel();
		SoundManager.Current.Play(GameSounds.Cash);

		float animTime = 0.2f;
		AnimateScale.Do(matchGemsEarnedLabel.gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, Vector3.one * 1.5f, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ElasticOut), animTime, 0, null);
		yield return new WaitForSeconds(animTime);
		AnimateScale.Do(matchGemsEarnedLabel.gameObject, EZAnimation.ANIM_MODE.To, Vector3.one * 1.5f, Vector3.one, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ElasticOut), animTime, 0, null);
		yield return new WaitForSeconds(animTime);
	}

	/// <summary>
	/// Only one run can be active because of the flag check. Each 0.1 s tick plays a sound,
	/// launches one icon along the curve and advances by the step size. For example, 95 gems at
	/// step 10 takes ten ticks (10, 20 … 90, then 95 after clamping).
	/// </summary>
	private IEnumerator IncrementGemBarCR() {
		if(!_incrementGemsRunning) {
			_incrementGemsRunning = true;
			// Each point first takes the world position of its source icon, then gets local y set
			// to 0, which keeps the flight in the curve's own plane.
			gemBarIconCurveAnimation.startPoint.position = matchGemsEarnedSprite.transform.position;
			gemBarIconCurveAnimation.startPoint.localPosition = new Vector3(gemBarIconCurveAnimation.startPoint.localPosition.x, 0.0f, gemBarIconCurveAnimation.startPoint.localPosition.z);
			gemBarIconCurveAnimation.endPoint.position = moneyBar.gemIcon.transform.position;
			gemBarIconCurveAnimation.endPoint.localPosition = new Vector3(gemBarIconCurveAnimation.endPoint.localPosition.x, 0.0f, gemBarIconCurveAnimation.endPoint.localPosition.z);

			// The counter coroutine runs alongside this loop with the same step, so the label
			// rises as the icons arrive.
			StartCoroutine(IncrementMoneyBarCountCR()); // Ugly, I know.

			int gemCount = 0;
			// The loop stops early when the flag is cleared or when the first tab is no longer
			// selected.
			while(_incrementGemsRunning && (gemCount < GameSessionResult.gemsEarned && panelTabs.IsTab1Selected)) {
				SoundManager.Current.Play(GameSounds.Diamond);
				gemBarIconCurveAnimation.DoAnimation();				
				gemCount = Mathf.Clamp(gemCount + _gemsIncrementPerStep, 0, GameSessionResult.gemsEarned);
				yield return new WaitForSeconds(.1f);
			}

			_incrementGemsRunning = false;
		}
	}

	/// <summary>
	/// Starting after 60% of one icon's flight time makes the first count change roughly as the
	/// first icon reaches the bar.
	/// </summary>
	private IEnumerator IncrementMoneyBarCountCR() {
		yield return new WaitForSeconds(gemBarIconCurveAnimation.animationTime * 0.6f);

        int gemCount = 0;
		// This loop does not check _incrementGemsRunning; it stops only when the total is reached
		// or the first tab is left.
		while(gemCount < GameSessionResult.gemsEarned && panelTabs.IsTab1Selected) {
			gemCount = Mathf.Clamp(gemCount + _gemsIncrementPerStep, 0, GameSessionResult.gemsEarned);
			int currentGemAmount = _goldBeforeGame + gemCount;
			moneyBar.SetGoldLabelManual(currentGemAmount, false);
            yield return new WaitForSeconds(0.1f);
		}

		// However the loop ended, the label finishes on the profile's actual gold value.
		moneyBar.SetGoldLabelManual(AppManager.Current.currentPlayerProfile.GoldBars, false);
	}

	private void EnableBragButton(bool enable) {
        bragButton.actionToInvoke = () => { };
		bragButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// When enabled, the thumbnail loads from the last saved path, and the replay graphics are
	/// switched on or off later by ThumbnailSuccess or ThumbnailError.
	/// </summary>
	private void EnableEveryplay(bool enable) {
		if(enable) {
			Everyplay.SharedInstance.LoadThumbnailFromFilePath(AppManager.Current.EveryplayLastThumbnailPath, ThumbnailSuccess, ThumbnailError);
		} else {
			SetEveryplayGraphicsToOff();
		}
		
	}

	/// <summary>
	/// Besides hiding the replay controls, the button actions are replaced with empty lambdas so
	/// the hidden buttons do nothing.
	/// </summary>
	private void SetEveryplayGraphicsToOff() {
		watchReplayBackground.gameObject.SetActive(false);
		watchReplayButton.gameObject.SetActive(false);
		shareReplayButton.gameObject.SetActive(false);
		watchReplayPlaceholder.gameObject.SetActive(false);
		watchReplayNotSupportedReplacementSprite.gameObject.SetActive(true);
		watchReplayButton.actionToInvoke = () => {};
		shareReplayButton.actionToInvoke = () => {};
	}

	/// <summary>
	/// Mirrors SetEveryplayGraphicsToOff and rewires both buttons to their real handlers.
	/// </summary>
	private void SetEveryplayGraphicsToOn() {
		watchReplayBackground.gameObject.SetActive(true);
		watchReplayButton.gameObject.SetActive(true);
		shareReplayButton.gameObject.SetActive(true);
		watchReplayPlaceholder.gameObject.SetActive(true);
		watchReplayNotSupportedReplacementSprite.gameObject.SetActive(false);
		watchReplayButton.actionToInvoke = WatchReplayButtonPressed;
		shareReplayButton.actionToInvoke = ShareReplayButtonPressed;
	}

	/// <summary>
	/// The tie position wins over the challenge position. Both copy a world position, while the
	/// default restores the local position saved in InitializeAndShow.
	/// </summary>
	private void UpdateTimeLabel(bool isInTiePosition, bool isChallengePosition) {
		matchDurationLabel.Text = GameSessionResult.GetMatchDurationFormatted();

		if(isInTiePosition) {
			matchDurationGroup.transform.position = tieMatchDurationPosition.transform.position;
		} else if(isChallengePosition) {
			matchDurationGroup.transform.position = challengeDurationPosition.transform.position;
		} else {
			matchDurationGroup.transform.localPosition = _orgDurationLocalPosition;
		}
	}

	/// <summary>
	/// The text is refreshed only when shown; both the star and the label follow the enable flag.
	/// </summary>
	private void EnableAndUpdateScoreLabel(bool enable) {
		if(enable) {
			matchScoreLabel.Text = GameSessionResult.matchScore.ToString();
		}
		matchScoreStarIcon.Hide(!enable);
		matchScoreLabel.Hide(!enable);
	}

	/// <summary>
	/// When disabled, the group keeps whatever position it already had and only the label and
	/// sprite are hidden.
	/// </summary>
	private void EnableAndUpdateDiamondLabel(bool enable, bool isChallengePosition) {
		if(enable) {
			matchGemsEarnedLabel.Text = GameSessionResult.gemsEarned.ToString();

			if(isChallengePosition) {
				diamondGroup.transform.position = challengeDiamondPosition.transform.position;
			} else {
				diamondGroup.transform.localPosition = _orgDiamondLocalPosition;
			}
		}

		matchGemsEarnedLabel.Hide(!enable);
		matchGemsEarnedSprite.Hide(!enable);
	}

	/// <summary>
	/// The sigil animation follows the winner's colour, and None or Both fall back to "Red". The
	/// tie sigils are controlled separately, so both kinds can be hidden at once.
	/// </summary>
	private void EnableSigil(bool enable, bool enableTieSigils) {
		if(enable) {
			if(GameSessionResult.winningPlayerSide == PlayerSide.Left && GameSessionResult.leftPlayerColor == PlayerColor.Red) {
				sigil.PlayAnim("Red");
			} else if(GameSessionResult.winningPlayerSide == PlayerSide.Left && GameSessionResult.leftPlayerColor == PlayerColor.Blue) {
				sigil.PlayAnim("Blue");
			} else if(GameSessionResult.winningPlayerSide == PlayerSide.Right && GameSessionResult.rightPlayerColor == PlayerColor.Red) {
				sigil.PlayAnim("Red");
			} else if(GameSessionResult.winningPlayerSide == PlayerSide.Right  && GameSessionResult.rightPlayerColor == PlayerColor.Blue) {
				sigil.PlayAnim("Blue");
			} else {
				sigil.PlayAnim("Red");
			}
		}

		sigil.Hide(!enable);
		reaverTieSigil.Hide(!enableTieSigils);
		unionTieSigil.Hide(!enableTieSigils);
	}

	/// <summary>
	/// The medal animation is named after the difficulty mode. The glow objects are shared with
	/// EnableChallengeMedal, so whichever of the two runs last decides the glow's state.
	/// </summary>
	private void EnableSinglePlayerMedal(bool enable) {
		if(enable) {
			lowerVictoryMedal.PlayAnim(_gameSessionResult.difficultyMode.ToString());
			lowerMedalGlowPulsate.StartScaleSprite();
			lowerMedalGlowRotate.Hide(false);
		} else {
			lowerMedalGlowPulsate.StopScalSprite();
			lowerMedalGlowRotate.Hide(true);
		}
		lowerVictoryMedal.Hide(!enable);
	}

	private void EnableChallengeMedal(bool enable) {
		if(enable) {
			// The animation name is the challenge mode name plus "Medal", such as
			// "TimeChallengeMedal".
			lowerChallengeMedal.PlayAnim(GameSessionResult.challengeMode.ToString() + "Medal");
			lowerMedalGlowPulsate.StartScaleSprite();
			lowerMedalGlowRotate.Hide(false);
		} else {
			lowerMedalGlowPulsate.StopScalSprite();
			lowerMedalGlowRotate.Hide(true);
		}
		lowerChallengeMedal.Hide(!enable);
	}

	/// <summary>
	/// This also shows or hides lowerChallengeMedal, so the challenge path calls
	/// EnableChallengeMedal after it to set the medal's final visibility. It sets the same pass or
	/// fail title that SetupAsChallangeMode sets.
	/// </summary>
	private void EnableChallengeCard(bool enable) {
		if(enable) {
			if(GameSessionResult.challengeMode == ChallengeMode.TimeChallenge) {
				challengeCardSpriteTime.Hide(false);
				challengeCardSpriteUnit.Hide(true);
			} else if(GameSessionResult.challengeMode == ChallengeMode.UnitChallenge) {
				challengeCardSpriteTime.Hide(true);
				challengeCardSpriteUnit.Hide(false);
			} else {
				challengeCardSpriteTime.Hide(true);
				challengeCardSpriteUnit.Hide(true);
			}

			if(GameSessionResult.challengeModeCompleted) {
				screenLabel.Initialize(CHALLENGE_PASSED_TEXT);
				challengeCardCompletionIcon.PlayAnim("Passed");
			} else {
				screenLabel.Initialize(CHALLENGE_FAILED_TEXT);
				challengeCardCompletionIcon.PlayAnim("Failed");
			}
		} else {
			challengeCardSpriteTime.Hide(true);
			challengeCardSpriteUnit.Hide(true);
		}
		lowerChallengeMedal.Hide(!enable);
		challegenCardColorFlare.Hide(!enable);
		challengeCardBackground.Hide(!enable);
		challengeCardCompletionIcon.Hide(!enable);
		challengeCardLeftWreth.Hide(!enable);
		challengeCardRightWreth.Hide(!enable);
	}
	
	/// <summary>
	/// The thumbnail gets a new material with the given shader and bilinear filtering, and its UVs
	/// cover the whole texture. It is then clipped to 95% of the sprite, centred: for a 200×100
	/// sprite the rect is (-95, -47.5, 190, 95).
	/// </summary>
	public void ThumbnailSuccess(Texture2D texture) {
		SetEveryplayGraphicsToOn();
		Material mat = new Material(everyplayThumbShaderToUse);
		texture.filterMode = FilterMode.Bilinear;
		mat.SetTexture("_MainTex", texture);

		watchReplayPlaceholder.SetMaterial(mat);
        watchReplayPlaceholder.SetUVsFromPixelCoords(new Rect(0, 0, texture.width - 1, texture.height - 1));
		float clippingSize = 0.95f;
		float renderWidth = watchReplayPlaceholder.width * clippingSize;
		float renderHeight = watchReplayPlaceholder.height * clippingSize;
		watchReplayPlaceholder.SetLocalClippingRect(new Rect(-0.5f * renderWidth, -0.5f * renderHeight, renderWidth, renderHeight));
        watchReplayPlaceholder.Reinitialize();
	}

	public void ThumbnailError(String error) {
		SetEveryplayGraphicsToOff();
	}

	/// <summary>
	/// Recording is stopped before the metadata is sent and the last recording is played back.
	/// </summary>
	private void WatchReplayButtonPressed() {
		if(AppManager.Current.EveryplayEnabled) {
			Everyplay.SharedInstance.StopRecording();

            WatchReplayButtonPressedTrack();

			Everyplay.SharedInstance.PlayLastRecording();
			
		}
	}

    /// <summary>
    /// Sends an analytics event and attaches replay metadata. The left loadout is included only in
    /// multiplayer, and slot keys count from 1, so each key in the dictionary is unique for Add.
    /// </summary>
    private void WatchReplayButtonPressedTrack() {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["level"] = GameSessionResult.level.ToString();
        parameters["outcome"] = GetTrackOutcome();
        parameters["time"] = GameSessionResult.matchDuration.ToString("F2");
        AppManager.Current.Track(TrackEvents.EveryplayReplayViewed, parameters);


        Dictionary<string, object> metaParameters = new Dictionary<string, object>();
        metaParameters.Add("level_name", Levels.GetLevelFormattedName(GameSessionResult.level));
        metaParameters.Add("difficulty_mode", GameSessionResult.difficultyMode.ToString());
        metaParameters.Add("duration", GameSessionResult.GetMatchDurationFormatted());
        metaParameters.Add("outcome", GetTrackOutcome().ToString());
        metaParameters.Add("session_mode", GameSessionResult.gameSessionMode.ToString());
        // Non-challenge sessions record the score; challenge sessions record the challenge mode
        // instead.
        if (GameSessionResult.challengeMode == ChallengeMode.None) {
            metaParameters.Add("score", GameSessionResult.matchScore.ToString());
        } else {
            metaParameters.Add("challenge_mode", GameSessionResult.challengeMode.ToString());
        }
        int loadoutUnitCount = 1;
        if (GameSessionResult.gameSessionMode == GameSessionMode.MultiPlayer) {
            foreach (SelectedUnit selectedUnit in AppManager.Current.LeftPlayerSelectedUnits) {
                metaParameters.Add("loadout_left_slot_" + loadoutUnitCount, GetLoadoutTextForUnit(selectedUnit.unitType, AppManager.Current.leftPlayerColor));
                loadoutUnitCount++;
            }
        }

        loadoutUnitCount = 1;
        foreach (SelectedUnit selectedUnit in AppManager.Current.RightPlayerSelectedUnits) {
            metaParameters.Add("loadout_right_slot_" + loadoutUnitCount, GetLoadoutTextForUnit(selectedUnit.unitType, AppManager.Current.rightPlayerColor));
            loadoutUnitCount++;
        }
        Everyplay.SharedInstance.SetMetadata(metaParameters);
    }

	private void ShareReplayButtonPressed() {
		if(AppManager.Current.EveryplayEnabled) {
			Everyplay.SharedInstance.StopRecording();

            ShareReplayButtonPressedTrack();
			
			Everyplay.SharedInstance.ShowSharingModal();
		}
	}

    /// <summary>
    /// Uses the "match_"-prefixed metadata keys, records the score in every mode, and takes the
    /// level name from the app manager's current level rather than from the result.
    /// </summary>
    private void ShareReplayButtonPressedTrack() {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["level"] = GameSessionResult.level.ToString();
        parameters["outcome"] = GetTrackOutcome();
        parameters["time"] = GameSessionResult.matchDuration.ToString("F2");
        AppManager.Current.Track(TrackEvents.EveryplayReplayShared, parameters);

        Dictionary<string, object> metaParameters = new Dictionary<string, object>();
        metaParameters.Add("level_name", Levels.GetLevelFormattedName(AppManager.Current.currentLevel));
        metaParameters.Add("score", GameSessionResult.matchScore.ToString());
        metaParameters.Add("match_difficulty", GameSessionResult.difficultyMode.ToString());
        metaParameters.Add("match_duration", GameSessionResult.matchDuration.ToString("F2"));
        metaParameters.Add("match_outcome", GetTrackOutcome().ToString());
        metaParameters.Add("match_session_mode", GameSessionResult.gameSessionMode.ToString());
        int loadoutUnitCount = 1;
        if (GameSessionResult.gameSessionMode == GameSessionMode.MultiPlayer) {
            foreach (SelectedUnit selectedUnit in AppManager.Current.LeftPlayerSelectedUnits) {
                metaParameters.Add("loadout_left_slot_" + loadoutUnitCount, GetLoadoutTextForUnit(selectedUnit.unitType, AppManager.Current.leftPlayerColor));
                loadoutUnitCount++;
            }
        }
        loadoutUnitCount = 1;
        foreach (SelectedUnit selectedUnit in AppManager.Current.RightPlayerSelectedUnits) {
            metaParameters.Add("loadout_right_slot_" + loadoutUnitCount, GetLoadoutTextForUnit(selectedUnit.unitType, AppManager.Current.rightPlayerColor));
            loadoutUnitCount++;
        }
        Everyplay.SharedInstance.SetMetadata(metaParameters);
    }

    /// <summary>
    /// Closing a replay counts toward the watched-replay achievement.
    /// </summary>
    private void OnEveryplayReplayWasClosed() {
		GameAchievementsManager.Current.WatchedReplay();
	}

	/// <summary>
	/// The unit's formatted name gets a suffix for upgrade levels 1 to 3; any other level returns
	/// the bare name. The level always comes from the current player's profile, whichever side the
	/// unit is on.
	/// </summary>
	private String GetLoadoutTextForUnit(UnitType unitType, PlayerColor playerColor) {
		string returnString = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitType).GetUnitFormatedName(playerColor);

		switch(AppManager.Current.currentPlayerProfile.GetUpgradeLevelForUnit(unitType)) {
			case 1: returnString += " (level 1)"; break;
			case 2: returnString += " (level 2)"; break;
			case 3: returnString += " (level 3)"; break;
			default: break;
		}

		return returnString;
	}

	private void GoToMap() {
		bool needToGoStraightToMap = true;
		if (GameSessionResult == null) {
			MsgBox.Show("gameOverScreen.GameResultStat IS NULL!");
		}
        // The review prompt is offered only after a win: any multiplayer game with a winner, or a
        // single-player game won by the Right side. If the prompt is shown, this method does not
        // navigate.
        if (GameSessionResult.winningPlayerSide != PlayerSide.None) {
            if (GameSessionResult.gameSessionMode == GameSessionMode.MultiPlayer || 
                (GameSessionResult.gameSessionMode == GameSessionMode.SinglePlayer && 
				 GameSessionResult.winningPlayerSide == PlayerSide.Right) ) {
                if (AppManager.Current.TryToShowAskForReview()) {
                    needToGoStraightToMap = false;
                }
            }
        }

        if (needToGoStraightToMap) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["level"] = GameSessionResult.level.ToString();
            // The tracking fields follow the app manager's active mode, while the difficulty below
            // follows the result's mode.
            if (AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer) {
                parameters["outcome"] = GetTrackOutcome();
                parameters["time"] = GameSessionResult.matchDuration.ToString("F2");
                parameters["singleplayer"] = "true";
            } else {
                parameters["multiplayer"] = "true";
            }
            // Single-player results remember their difficulty; any other mode resets it to None.
            if (GameSessionResult.gameSessionMode == GameSessionMode.SinglePlayer) {
                AppManager.Current.lastSinglePlayerDifficultyMode = GameSessionResult.difficultyMode;
            } else {
                AppManager.Current.lastSinglePlayerDifficultyMode = DifficultyMode.None;
            }
            AppManager.Current.Track(TrackEvents.GameOverMapPressed, parameters);
            BringOutScreen(() => AppManager.Current.GoToMenu());
        }
    }

	/// <summary>
	/// Clearing the flag ends IncrementGemBarCR's loop at its next tick, and the curve animation's
	/// icons are stopped and destroyed.
	/// </summary>
	private void StopAndHideIncrementing() {
		_incrementGemsRunning = false;
		gemBarIconCurveAnimation.StopAndDestroy();
	}

	/// <summary>
	/// The money bar leaves and the gem flight stops before the panels animate out. Once they have,
	/// a loading screen with a random tip comes in, and doneCallback runs only after its top
	/// panel's animate-in time.
	/// </summary>
	private void BringOutScreen(Action doneCallback) {
		moneyBarAnimateItIn.BringOut();
		StopAndHideIncrementing();
		OnBringOut(() => {
			loadingScreen.Initialize(CRGameSettingsManager.Current.GetActiveGameSettings().GetRandomTip());
			loadingScreen.OnBringIn();
			InvokeUtility.RunActionDelayed(() => doneCallback(), loadingScreen.topAnimateIn.animateInDuration, this);
		});
	}

	/// <summary>
	/// Multiplayer asks whether to switch sides first; single player restarts directly without
	/// switching.
	/// </summary>
	private void GoToRematch() {
		if(GameSessionResult.gameSessionMode == GameSessionMode.MultiPlayer) {
			switchSidesScreen.Initialize(SwitchSidesAndStartGame, DontSwitchSidesAndStartGame);
			switchSidesScreen.OnBringIn();
		} else {
			DontSwitchSidesAndStartGame();
		}
	}

	/// <summary>
	/// Both loadouts are copied into new lists before the swap, so each side gets a fresh list
	/// instead of the other side's list object. The colours are swapped too before the same level
	/// reloads.
	/// </summary>
	private void SwitchSidesAndStartGame() {
		List<SelectedUnit> tempLeftHandSide = new List<SelectedUnit>();

		for (int i = 0; i < AppManager.Current.LeftPlayerSelectedUnits.Count; i++) {
			tempLeftHandSide.Add(AppManager.Current.LeftPlayerSelectedUnits[i]);
		}

		List<SelectedUnit> tempRightHandSide = new List<SelectedUnit>();

		for (int i = 0; i < AppManager.Current.RightPlayerSelectedUnits.Count; i++) {
			tempRightHandSide.Add(AppManager.Current.RightPlayerSelectedUnits[i]);
		}

		AppManager.Current.LeftPlayerSelectedUnits = tempRightHandSide;
		AppManager.Current.RightPlayerSelectedUnits = tempLeftHandSide;

		PlayerColor tempLeftPlayerColor = AppManager.Current.leftPlayerColor;
		AppManager.Current.leftPlayerColor = AppManager.Current.rightPlayerColor;
		AppManager.Current.rightPlayerColor = tempLeftPlayerColor;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters["level"] = GameSessionResult.level.ToString();
		if (GameSessionResult.gameSessionMode == GameSessionMode.SinglePlayer) {
			parameters["outcome"] = GetTrackOutcome();
			parameters["time"] = GameSessionResult.matchDuration.ToString("F2");
			parameters["singleplayer"] = "true";
		} else {
			parameters["multiplayer"] = "true";
		}
		AppManager.Current.Track(TrackEvents.GameOverSwitchAndRematchPressed, parameters);
		BringOutScreen(() => StartSameLevelAgain());
	}

	private void DontSwitchSidesAndStartGame() {
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters["level"] = GameSessionResult.level.ToString();
		if (GameSessionResult.gameSessionMode == GameSessionMode.SinglePlayer) {
			parameters["outcome"] = GetTrackOutcome();
			parameters["time"] = GameSessionResult.matchDuration.ToString("F2");
			parameters["singleplayer"] = "true";
		} else {
			parameters["multiplayer"] = "true";
		}
		AppManager.Current.Track(TrackEvents.GameOverRematchPressed, parameters);
		BringOutScreen(() => StartSameLevelAgain());
	}

	/// <summary>
	/// Reloads the level from the result, which keeps loadouts and colours as they stand in the app
	/// manager.
	/// </summary>
	private void StartSameLevelAgain() {
		AppManager.Current.GoToLevel(GameSessionResult.level);
	}

    /// <summary>
    /// Tracks the brag event, then opens the share screen with this result; the share callback
    /// ignores whether sharing happened.
    /// </summary>
    private void BragPressed() {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["level"] = GameSessionResult.level.ToString();
        if (GameSessionResult.gameSessionMode == GameSessionMode.SinglePlayer) {
            parameters["outcome"] = GetTrackOutcome();
            parameters["time"] = GameSessionResult.matchDuration.ToString("F2");
            parameters["singleplayer"] = "true";
        } else {
            parameters["multiplayer"] = "true";
        }
        AppManager.Current.Track(TrackEvents.GameOverBragPressed, parameters);

        shareScreen.Initialize(GameSessionResult, didShare => { });
        shareScreen.OnBringIn();
    }

    private void OnDialogCompleted(string url) {
		AppManager.Current.Track(TrackEvents.GameOverBragSharedFacebook);
    }

    /// <summary>
    /// Outcome is from the player's point of view in single player: None is "Draw", Left is "Lost"
    /// and Right is "Won". Multiplayer is always "Multiplayer", and anything else returns an empty
    /// string.
    /// </summary>
    private string GetTrackOutcome() {
        if (GameSessionResult.gameSessionMode == GameSessionMode.SinglePlayer) {
            if (GameSessionResult.winningPlayerSide == PlayerSide.None) {
                return DRAW_TEXT;
            } else if (GameSessionResult.winningPlayerSide == PlayerSide.Left) {
                return "Lost";
            } else if (GameSessionResult.winningPlayerSide == PlayerSide.Right) {
                return "Won";
            }
        } else if (GameSessionResult.gameSessionMode == GameSessionMode.MultiPlayer) {
            return "Multiplayer";
        }
        return String.Empty;
    }

}
