/*
 * Runs the single-player screen where the player picks Casual, Normal or Heroic for a level and
 * optionally a challenge before moving on. Initialize stores the level in AppManager, loads the
 * profile's LevelProgress for it and picks a starting difficulty. Every difficulty change goes
 * through SelectDifficultyMode, which starts a coroutine that cross-fades the difficulty sprites,
 * sets the arrow buttons, and halfway through refreshes the medal locker and the challenge button.
 * The current level, difficulty and challenge live in AppManager.Current, where NextButtonClicked
 * reads them back to choose between unit selection and starting a unit challenge at once. Start
 * records the original label position and font size that the later challenge-label updates
 * restore.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SinglePlayerDifficultyScreen : MenuScreen
{
	public AnimateItIn leftAnimateIn;
	public AnimateItIn rightAnimateIn;
	public AnimateItIn bottomAnimateIn;
	public AnimateItIn bottomMedalLockerAnimateIn;
	public AnimateItIn leaderboardButtonAnimateIn;
	public Transform levelPreviewParent;
	public LevelPreviewer levelPreviewer;
	public PackedSprite difficultySpriteCasual;
	public PackedSprite difficultySpriteNormal;
	public PackedSprite difficultySpriteHeroic;
	public SpriteText mapNameLabel;
	public UIActionBtn reduceDifficultyButton;
	public PackedSprite reduceDifficultyArrow;
	public UIActionBtn increaseDifficultyButton;
	public PackedSprite increaseDifficultyArrow;
	public UIButton goToLeaderboardButton;
	public UIButton selectChallengeModeButton;
	public SpriteText selectChallengeModeButtonLabel;
	public Transform selectChallengeModeNoneButtonPosition;
	/// <summary>
	/// Captured in Start; the challenge button label is moved back here when a challenge is shown
	/// or challenges are locked.
	/// </summary>
	private Vector3 _selectChallengeModeButtonLabelOriginalLocalPosition;
	public PackedSprite selectChallengeModeLock;
	public PackedSprite selectChallengeModeTimeIcon;
	public PackedSprite selectChallengeModeUnitIcon;
	public PackedSprite smallMedal;
	public SpriteText timeText;
	public SpriteText scoreText;
	public UIButton nextButton;
	public SpriteText nextLabel;
	/// <summary>
	/// The next button's label text as first seen by Initialize, put back whenever no challenge is
	/// selected.
	/// </summary>
	private string _orgNextLabelText;
	public PackedSprite timeChallengeMedal;
	public PackedSprite unitChallengeMedal;
	/// <summary>
	/// Progress of the current profile on the current level, set in Initialize and read by the
	/// medal locker, the challenge button lock and the analytics in GoToUnitSelect.
	/// </summary>
	private LevelProgress _levelProgress;
	/// <summary>
	/// Set after the first Initialize so the next label's original text is captured only once,
	/// before any challenge has rewritten it.
	/// </summary>
	private bool _initialized = false;
	private float _originalNextLabelfontSizeMultiplier;
	/// <summary>
	/// Guard for SelectDifficultyMode: while a transition coroutine runs, further difficulty
	/// requests are dropped, not queued; cleared at the end of ChangeDifficultyTransitionCR.
	/// </summary>
	private bool _difficultyTransitionInProgress = false;

	protected void OnDestroy()
	{
	}

	/// <summary>
	/// Records the label's start position and font multiplier so UpdateChallengeModeButtonText and
	/// UpdateChallengeModeButton can restore them after a challenge changed them.
	/// </summary>
	void Start()
	{
		_selectChallengeModeButtonLabelOriginalLocalPosition = selectChallengeModeButtonLabel.transform.localPosition;
		_originalNextLabelfontSizeMultiplier = nextLabel.fontSizeMultiplier;
	}

	private void CloseButtonClicked()
	{
		GoBackAndClose();
	}

	/// <summary>
	/// Makes the unit preset configured for the current level and difficulty the left player's
	/// units, then branches on the chosen challenge: a unit challenge starts the game straight
	/// away, anything else goes to unit selection.
	/// </summary>
	private void NextButtonClicked()
	{
		List<SelectedUnitSetting> seletedUnitsSetting = CRGameSettingsManager.Current.GetActiveGameSettings().
			GetLevelDifficultySettingForLevelAndDifficulty(AppManager.Current.currentLevel, AppManager.Current.currentLevelDifficulty).GetSelectedUnitsPresetType();

		AppManager.Current.LeftPlayerSelectedUnits = AppManager.Current.GetSelectedUnitsListBasedOnSelectedUnitSettings(seletedUnitsSetting);

		if (AppManager.Current.currentLevelChallenge != ChallengeMode.UnitChallenge)
		{
			GoToUnitSelect();
		}
		else
		{
			StartUnitChallenge();
		}
	}



	#region Implement MenuScreen

	/// <summary>
	/// Starts every panel's in animation and stops the money bar from showing on this screen; the
	/// next button pulses only if it carries a PulsateSprite.
	/// </summary>
	public override void OnBringIn()
	{
		leftAnimateIn.BringIn();
		rightAnimateIn.BringIn();
		bottomAnimateIn.BringIn();
		bottomMedalLockerAnimateIn.BringIn();

		if (GameServicesManager.Current.IsAuthenticated())
		{
			// The leaderboard button comes in only for an authenticated game services user, with
			// the left panel's in duration passed as its second argument.
			leaderboardButtonAnimateIn.BringIn(leaderboardButtonAnimateIn.animateInDuration, leftAnimateIn.animateInDuration);
		}

		MenuScreenManager.Current.CloseMoneyBar();

		PulsateSprite pulsateSprite = nextButton.GetComponent<PulsateSprite>();
		if (pulsateSprite != null)
		{
			pulsateSprite.StartScaleSprite();
		}

		base.OnBringIn();
	}


	/// <summary>
	/// Starts every out animation, the leaderboard button's included even when it never came in,
	/// and waits the bottom panel's out duration before handing doneCallback to the base bring-out.
	/// </summary>
	public override void OnBringOut(System.Action doneCallback)
	{
		leftAnimateIn.BringOut();
		rightAnimateIn.BringOut();
		bottomAnimateIn.BringOut();
		bottomMedalLockerAnimateIn.BringOut();
		leaderboardButtonAnimateIn.BringOut();

		PulsateSprite pulsateSprite = nextButton.GetComponent<PulsateSprite>();
		if (pulsateSprite != null)
		{
			pulsateSprite.StopScalSprite();
		}

		InvokeUtility.RunActionDelayed(() =>
		                    {
			base.OnBringOut(doneCallback);
		}, bottomAnimateIn.animateOutDuration, this);
	}

	#endregion

	/// <summary>
	/// Sets the level, loads its progress, logs an analytics event, shows the map name and preview,
	/// then picks the starting difficulty: the last single-player difficulty if one is set,
	/// otherwise the highest beaten one, with None mapped to Casual. Example: no last mode and
	/// Normal beaten opens on Normal. The change uses a zero transition and no medal-locker slide,
	/// but still goes through the guard, so it is dropped if a transition is running.
	/// </summary>
	public void Initialize(Level level)
	{

		if (!_initialized)
		{
			_orgNextLabelText = nextLabel.Text;
		}

		AppManager.Current.currentLevel = level;
		_levelProgress = AppManager.Current.currentPlayerProfile.GetLevelProgressByLevel(AppManager.Current.currentLevel);

		Dictionary<string, string> data = new Dictionary<string, string>();
		data["level"] = AppManager.Current.currentLevel.ToString();
		AppManager.Current.Track(TrackEvents.DifficultySelectionOpened, data);

		mapNameLabel.Text = Levels.GetLevelFormattedName(level);

		levelPreviewer.ShowForLevel(AppManager.Current.currentLevel, levelPreviewParent);

		// Reset before selecting the difficulty so the challenge button refresh shows the
		// no-challenge state for the new level.
		AppManager.Current.currentLevelChallenge = ChallengeMode.None;

		DifficultyMode startDifficulty = AppManager.Current.lastSinglePlayerDifficultyMode;
		if (startDifficulty == DifficultyMode.None)
		{
			startDifficulty = _levelProgress.GetHighestDifficultyModeBeaten();
		}

		if (startDifficulty == DifficultyMode.None || startDifficulty == DifficultyMode.Casual)
		{
			SelectDifficultyMode(DifficultyMode.Casual, 0.0f, false);
		}
		else
		{
			SelectDifficultyMode(startDifficulty, 0.0f, false);
		}

		goToLeaderboardButton.actionToInvoke = ShowLeaderboard;

		_initialized = true;
	}


	/// <summary>
	/// Steps one level down; Casual has no lower level, and the reduce button is disabled there by
	/// ChangeDifficultyTransitionCR.
	/// </summary>
	private void ReduceDifficulty()
	{
		switch (AppManager.Current.currentLevelDifficulty)
		{
		case DifficultyMode.Casual:
			// Can't happen...
			break;

		case DifficultyMode.Normal:
			SelectDifficultyMode(DifficultyMode.Casual);
			break;

		case DifficultyMode.Heroic:
			SelectDifficultyMode(DifficultyMode.Normal);
			break;
		}
	}

	/// <summary>
	/// Steps one level up; Heroic is the top, and the increase button is disabled there by
	/// ChangeDifficultyTransitionCR.
	/// </summary>
	private void IncreaseDifficulty()
	{
		switch (AppManager.Current.currentLevelDifficulty)
		{
		case DifficultyMode.Casual:
			SelectDifficultyMode(DifficultyMode.Normal);
			break;

		case DifficultyMode.Normal:
			SelectDifficultyMode(DifficultyMode.Heroic);
			break;

		case DifficultyMode.Heroic:
			//Can't happen...
			break;
		}
	}

	/// <summary>
	/// Looks up the leaderboard for the current level and difficulty; when the lookup returns null
	/// nothing is opened.
	/// </summary>
	private void ShowLeaderboard()
	{
		string leaderboardId = GameLeaderboards.GetLeaderboardIdForLevel(AppManager.Current.currentLevel, AppManager.Current.currentLevelDifficulty);

    	if ( leaderboardId != null )
    	{
    		GameServicesManager.Current.ShowLeaderboards(GameServiceType.GooglePlayGameServices, GameServicesTimeScope.AllTime, leaderboardId, null);
    	}
	}

	/// <summary>
	/// User-driven change: half-second transition with the medal locker sliding out and back in.
	/// </summary>
	private void SelectDifficultyMode(DifficultyMode difficulty)
	{
		SelectDifficultyMode(difficulty, 0.5f, true);
	}

	/// <summary>
	/// Only one transition runs at a time. With 0.5 s the guard stays set for about 0.25 s plus 0.3
	/// s, so arrow taps in those 0.55 s are lost.
	/// </summary>
	private void SelectDifficultyMode(DifficultyMode difficulty, float transitionTime, bool reanimateInMedalLocker)
	{
		if (_difficultyTransitionInProgress)
		{
			return;
		}

		_difficultyTransitionInProgress = true;

		StartCoroutine(ChangeDifficultyTransitionCR(difficulty, transitionTime, reanimateInMedalLocker));
	}

	/// <summary>
	/// The difficulty medal (animation named after the mode) and the unit and time challenge medals
	/// appear only if the level was beaten on that difficulty; otherwise all three are hidden. Time
	/// and score labels update in every case and show "-" when the profile has no time or no entry
	/// for the difficulty.
	/// </summary>
	private void UpdateMedalLocker(DifficultyMode difficulty)
	{

		if (_levelProgress.IsDefeatedOnDifficulty(difficulty))
		{
			smallMedal.PlayAnim(difficulty.ToString());
			smallMedal.Hide(false);

			DifficultyItem difficultyItem = AppManager.Current.currentPlayerProfile.GetLevelProgressByLevel(AppManager.Current.currentLevel).GetDifficultyItemByMode(difficulty);
			if (difficultyItem.GetChallengeItemByMode(ChallengeMode.UnitChallenge).defeated)
			{
				unitChallengeMedal.Hide(false);
			}
			else
			{
				unitChallengeMedal.Hide(true);
			}

			if (difficultyItem.GetChallengeItemByMode(ChallengeMode.TimeChallenge).defeated)
			{
				timeChallengeMedal.Hide(false);
			}
			else
			{
				timeChallengeMedal.Hide(true);
			}
		}
		else
		{
			smallMedal.Hide(true);
			unitChallengeMedal.Hide(true);
			timeChallengeMedal.Hide(true);
		}

		SetCompletionTime(timeText, difficulty);
		DifficultyItem diffItem = _levelProgress.GetDifficultyItemByMode(difficulty);

		if (diffItem != null)
		{
			scoreText.Text = diffItem.score.ToString();
		}
		else
		{
			scoreText.Text = "-";
		}
	}



	/// <summary>
	/// When the difficulty is beaten, the button opens the challenge screen, whose choice comes
	/// back through SelectChallengeCallback. When it is not, the button shows a message box naming
	/// the difficulty captured by the lambda, and any chosen challenge is cleared.
	/// </summary>
	private void UpdateChallengeModeButton(DifficultyMode difficulty)
	{
		if (_levelProgress.IsDefeatedOnDifficulty(difficulty))
		{
			UpdateChallengeModeButtonText();
			selectChallengeModeButton.actionToInvoke = () =>
			{
				MenuScreenManager.Current.OpenChallengeModeScreen(SelectChallengeCallback);
			};

			selectChallengeModeLock.Hide(true);
		}
		else
		{
			selectChallengeModeButton.actionToInvoke = () =>
			{
				MenuScreenManager.Current.ShowMsgBox("Challenges Locked", "Aha! Thought you could skip ahead ey?!\nYou have to complete the level on "+difficulty+" difficulty to unlock challenges.", 2, "Yes Sire");
			};

			// This runs UpdateChallengeModeButtonText for None, which sets the label text and
			// moves it to the none position; the lines after it must follow so the locked text,
			// position and lock icon win.
			SelectChallengeCallback(ChallengeMode.None);
			nextLabel.Text = _orgNextLabelText;

			selectChallengeModeButtonLabel.Text = "LOCKED";
			selectChallengeModeButtonLabel.transform.localPosition = _selectChallengeModeButtonLabelOriginalLocalPosition;
			selectChallengeModeLock.Hide(false);
		}
	}

	/// <summary>
	/// Only the four adjacent steps cross-fade: the old sprite fades out over 40% of
	/// transitionTime, then the new one fades in over 60%. Any other pair, such as the same mode
	/// twice or Casual to Heroic, snaps the target sprite to half visibility and hides the rest.
	/// Example: 0.5 s Casual to Normal fades out for 0.2 s, waits 0.2 s, then fades in for 0.3 s.
	/// </summary>
	private IEnumerator FadeDifficultySpriteFromTo(DifficultyMode fromMode, DifficultyMode toMode, float transitionTime)
	{
		PackedSprite fromSprite = null;
		PackedSprite toSprite = null;
		PackedSprite otherSprite = null;

		bool shouldAnimate = false;

		if (fromMode == DifficultyMode.Casual && toMode == DifficultyMode.Normal)
		{
			fromSprite = difficultySpriteCasual;
			toSprite = difficultySpriteNormal;
			otherSprite = difficultySpriteHeroic;

			shouldAnimate = true;
		}
		else if (fromMode == DifficultyMode.Normal && toMode == DifficultyMode.Heroic)
		{
			fromSprite = difficultySpriteNormal;
			toSprite = difficultySpriteHeroic;
			otherSprite = difficultySpriteCasual;

			shouldAnimate = true;
		}
		else if (fromMode == DifficultyMode.Heroic && toMode == DifficultyMode.Normal)
		{
			fromSprite = difficultySpriteHeroic;
			toSprite = difficultySpriteNormal;
			otherSprite = difficultySpriteCasual;

			shouldAnimate = true;
		}
		else if (fromMode == DifficultyMode.Normal && toMode == DifficultyMode.Casual)
		{
			fromSprite = difficultySpriteNormal;
			toSprite = difficultySpriteCasual;
			otherSprite = difficultySpriteHeroic;

			shouldAnimate = true;
		}
		// or just change instantly.!
		else if (toMode == DifficultyMode.Casual)
		{
			difficultySpriteCasual.SetColor(Colors.visibleHalf);
			difficultySpriteNormal.SetColor(Colors.invisible);
			difficultySpriteHeroic.SetColor(Colors.invisible);
		}
		else if (toMode == DifficultyMode.Normal)
		{
			difficultySpriteCasual.SetColor(Colors.invisible);
			difficultySpriteNormal.SetColor(Colors.visibleHalf);
			difficultySpriteHeroic.SetColor(Colors.invisible);
		}
		else if (toMode == DifficultyMode.Heroic)
		{
			difficultySpriteCasual.SetColor(Colors.invisible);
			difficultySpriteNormal.SetColor(Colors.invisible);
			difficultySpriteHeroic.SetColor(Colors.visibleHalf);
		}

		// Start colours are set explicitly so the fade always begins with the old sprite at half
		// visibility and the other two hidden.
		if (fromSprite != null && toSprite != null && otherSprite != null && shouldAnimate)
		{
			fromSprite.SetColor(Colors.visibleHalf);
			toSprite.SetColor(Colors.invisible);
			otherSprite.SetColor(Colors.invisible);

			FadeSpriteUtility.FadeOut(fromSprite, transitionTime * 0.4f, null);
			yield return new WaitForSeconds(transitionTime * 0.4f);
			FadeSpriteUtility.FadeIn(toSprite, transitionTime * 0.6f, null);
		}


		yield return new WaitForEndOfFrame();
	}

	private IEnumerator ChangeDifficultyTransitionCR(DifficultyMode difficulty, float transitionTime, bool reanimateInMedalLocker)
	{

		// Half the time slides the locker out, the other half slides it back after the content
		// changes.
		float halfTransitionTime = transitionTime * 0.5f;

		if (reanimateInMedalLocker)
		{
			bottomMedalLockerAnimateIn.BringOut(halfTransitionTime, 0f);
		}

		// Must run before the assignment below, because it reads the old difficulty; swapped, both
		// modes would match and the sprite would snap with no fade.
		StartCoroutine(FadeDifficultySpriteFromTo(AppManager.Current.currentLevelDifficulty, difficulty, transitionTime));

		AppManager.Current.currentLevelDifficulty = difficulty;

		// Toggle the arrows in a nice way
		if (difficulty == DifficultyMode.Casual)
		{
			// Casual is the lowest mode, so only the increase arrow stays active; Normal enables
			// both, Heroic only the reduce arrow.
			increaseDifficultyArrow.RevertToStatic();
			increaseDifficultyButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

			reduceDifficultyArrow.PlayAnim("Disabled");
			reduceDifficultyButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else if (difficulty == DifficultyMode.Normal)
		{
			increaseDifficultyArrow.RevertToStatic();
			increaseDifficultyButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

			reduceDifficultyArrow.RevertToStatic();
			reduceDifficultyButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else if (difficulty == DifficultyMode.Heroic)
		{
			increaseDifficultyArrow.PlayAnim("Disabled");
			increaseDifficultyButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);

			reduceDifficultyArrow.RevertToStatic();
			reduceDifficultyButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}

		// The medal locker and challenge button change only after this wait, while the locker is
		// out of view; with a zero transition it still yields before going on.
		yield return new WaitForSeconds(halfTransitionTime);

		UpdateMedalLocker(difficulty);
		UpdateChallengeModeButton(difficulty);

		if (reanimateInMedalLocker)
		{
			bottomMedalLockerAnimateIn.BringIn(halfTransitionTime, 0f);
		}

		// Extra pause before new difficulty requests are accepted again.
		yield return new WaitForSeconds(0.3f);

		_difficultyTransitionInProgress = false;
	}

	/// <summary>
	/// With a challenge chosen, the next label shrinks to 0.6 of its size and reads "Start
	/// challenge", and the challenge button shows the matching icon: a time challenge shows the
	/// level's configured limit formatted by TimeHelper, a unit challenge shows the challenge's
	/// name. With none, the original next label text and size return, both icons hide and the label
	/// moves to the none position.
	/// </summary>
	private void UpdateChallengeModeButtonText()
	{
		if (AppManager.Current.currentLevelChallenge != ChallengeMode.None)
		{
			nextLabel.fontSizeMultiplier = 0.6f;
			nextLabel.Text = "Start challenge";
			nextLabel.CalcSize();

			if (AppManager.Current.currentLevelChallenge == ChallengeMode.TimeChallenge)
			{
				selectChallengeModeTimeIcon.Hide(false);
				selectChallengeModeUnitIcon.Hide(true);

				float timeLimit = (CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelSettingForLevel(AppManager.Current.currentLevel).timeChallengeTimeLimit);

				selectChallengeModeButtonLabel.Text = "BEAT " + TimeHelper.GetFormattedTimeFromFloat(timeLimit);

			}
			else if (AppManager.Current.currentLevelChallenge == ChallengeMode.UnitChallenge)
			{
				selectChallengeModeTimeIcon.Hide(true);
				selectChallengeModeUnitIcon.Hide(false);

				selectChallengeModeButtonLabel.Text = Challenges.GetChallengeFormattedName(AppManager.Current.currentLevelChallenge);

			}

			selectChallengeModeButtonLabel.transform.localPosition = _selectChallengeModeButtonLabelOriginalLocalPosition;
		}
		else
		{
			nextLabel.fontSizeMultiplier = _originalNextLabelfontSizeMultiplier;
			nextLabel.Text = _orgNextLabelText;
			nextLabel.CalcSize();

			selectChallengeModeTimeIcon.Hide(true);
			selectChallengeModeUnitIcon.Hide(true);
			selectChallengeModeButtonLabel.transform.localPosition = selectChallengeModeNoneButtonPosition.localPosition;
			selectChallengeModeButtonLabel.Text = Challenges.GetChallengeFormattedName(AppManager.Current.currentLevelChallenge);
		}
	}

	/// <summary>
	/// Called by the challenge screen and by the locked branch; storing the choice in AppManager is
	/// what NextButtonClicked later reads.
	/// </summary>
	private void SelectChallengeCallback(ChallengeMode challengeMode)
	{
		AppManager.Current.currentLevelChallenge = challengeMode;

		UpdateChallengeModeButtonText();
	}

	/// <summary>
	/// The 100000 starting value is always overwritten through the out parameter. The label shows
	/// the formatted time only when the profile has one for this level and mode, otherwise "-".
	/// </summary>
	private void SetCompletionTime(SpriteText timeLabel, DifficultyMode mode)
	{
		float time = 100000f;
		if (AppManager.Current.currentPlayerProfile.TryToGetCompletionTimeOnDifficultyMode(AppManager.Current.currentLevel, mode, out time))
		{
			timeLabel.Text = TimeHelper.GetFormattedTimeFromFloat(time);
		}
		else
		{
			timeLabel.Text = "-";
		}
	}

	/// <summary>
	/// The right player's units come from the level's unit-challenge setup rather than from a
	/// selection screen, and the game starts at once.
	/// </summary>
	private void StartUnitChallenge()
	{
		List<SelectedUnitSetting> selectedUnitsSettings = CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelSettingForLevel(AppManager.Current.currentLevel).GetUnitChallengeSetup();
		AppManager.Current.RightPlayerSelectedUnits = AppManager.Current.GetSelectedUnitsListBasedOnSelectedUnitSettings(selectedUnitsSettings);
		MenuScreenManager.Current.StartGame();
	}

	/// <summary>
	/// Logs the close with this screen's name, then goes back one screen.
	/// </summary>
	private void GoBackAndClose()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data["fromScreen"] = "SinglePlayerDifficultyScreen";
		AppManager.Current.Track(TrackEvents.CloseButton, data);

		MenuScreenManager.Current.GoBackToPreviousMenuScreen(1);
	}

	/// <summary>
	/// Logs level and difficulty, plus "cleared" as "true" or "false" from the progress entry for
	/// that difficulty when one exists. It then sets left to red and right to blue and opens unit
	/// selection for the right side.
	/// </summary>
	private void GoToUnitSelect()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		data["level"] = AppManager.Current.currentLevel.ToString();
		data["difficulty"] = AppManager.Current.currentLevelDifficulty.ToString();

		if (_levelProgress != null)
		{
			foreach (DifficultyItem item in _levelProgress.progressionItems)
			{
				if (item.difficultyMode == AppManager.Current.currentLevelDifficulty)
				{
					data["cleared"] = item.defeated.ToString().ToLower();
				}
			}
		}
		AppManager.Current.Track(TrackEvents.DifficultySelected, data);

		AppManager.Current.leftPlayerColor = PlayerColor.Red;
		AppManager.Current.rightPlayerColor = PlayerColor.Blue;

		MenuScreenManager.Current.GoToSelectUnitsScreen(PlayerSide.Right, false);
	}
}
