/*
 * Runs one match in the scene, from setup to the game-over scene. Awake publishes the instance
 * through Current and reads which levels carry story chapters. Start launches InitializeCR, which
 * sets up managers, players and placed level objects, plays any intro slideshow and tutorial,
 * waits for the loadout screen and then calls StartGame. During play the class regenerates
 * resources, queues units against a player's resources, fires super weapons, applies chest pickups
 * and toggles pause through the Messenger event. A home base being destroyed starts a chain of
 * steps, GameOver_GOStep1 through GameOverFinal_GOStep5, joined by coroutines and callbacks, that
 * stores results and loads the GameOver scene.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Prefab instantiated once for each computer-controlled player by CreateAIBrain.
	/// </summary>
	public GameObject aiBrainPrefab;
	/// <summary>
	/// Pause layer moved along z: set to 0 when pausing and 30 when resuming, keeping its y;
	/// StopGame puts it back at the position captured in Awake.
	/// </summary>
	public Transform pauseManager;
	public UIActionBtn pauseButton;
	public AnimateItIn pauseButtonAnimateItIn;
	public GameNotice rightPlayerGameNotice;
	public GameNotice leftPlayerGameNotice;
	
	private float _gameTimeElapsed;
	private float _debugStartTimeForTimeBar;

	public SuddenDeath suddenDeath;
	/// <summary>
	/// Set only through the multiplayer UseSuddenDeath option; StartGame resets it to false just
	/// before applying those options.
	/// </summary>
	private bool _suddenDeathEnabled;

	public UnitLoadoutPresenter unitLoadoutPresenter;
	public MatchOutcomePresenter matchOutcomePresenter;

	public GameObject dragonPrefab;
	/// <summary>
	/// Created on first use in StartDragon and reused; StopDragon destroys it and sets it back to
	/// null.
	/// </summary>
	private Dragon _dragon;

	/// <summary>
	/// Looked up in the scene by InitializeCR; used for sudden death shakes and reset when the
	/// match stops.
	/// </summary>
	private CameraShaker _cameraShaker;

	/// <summary>
	/// Seconds between regeneration ticks and the base amount per tick, both read for the current
	/// level before RegenResources starts.
	/// </summary>
	private float _resourceRegenTime;
	private float _regenAmount;

	/// <summary>
	/// _prePauseTimeScale keeps the time scale in force when pausing, so a game speed of 0.5 or 2
	/// comes back on resume instead of 1.
	/// </summary>
	private bool _gamePaused;
	private float _prePauseTimeScale = 1.0f;
	/// <summary>
	/// Set by StopGame; it blocks a second game over and stops OnApplicationPause from pausing a
	/// finished match.
	/// </summary>
	private bool _matchGameOver;
	private Vector3 _pauseStartPosition;
	
	// The Levels to show Intro stories on. Read in on Awake
	private Level _levelIndexChapter1Intro = Level.Level1;
	/// <summary>
	/// These starting values are replaced in Awake by the levels read from the story settings.
	/// </summary>
	private Level _levelIndexChapter1Outro = Level.Level9;
	private Level _levelIndexChapter2Intro = Level.Level10;
	private Level _levelIndexChapter2Outro = Level.Level20;

	/// <summary>
	/// Brains of the computer players, rebuilt by CreateAIBrains and emptied by DestroyAllAIBrains.
	/// </summary>
	private List<AIBrain> _aiBrains;
	
	public bool debugAlwaysShowTutorial;

    /// <summary>
    /// Found by object name, and only in single player, so it stays null elsewhere; when set it
    /// scales the AI's regeneration.
    /// </summary>
    private LevelGameSettingsOverride _levelGameSettingsOverride;

	/// <summary>
	/// Unit caps saved before UnitLimitEnable(false) replaced them with 9999; only the first value
	/// per type is kept, so a repeated call cannot save 9999 as the original.
	/// </summary>
	private Dictionary<UnitType, int> _originalUnitCaps = new Dictionary<UnitType, int>();

	/// <summary>
	/// Time of the last check that found enough peasants. Starting at -1 means that, with a 10
	/// second delay, the hint can first appear once Time.time passes 9.
	/// </summary>
	private float _lastTimePeasantThresholdPassed = -1;
	/// <summary>
	/// Seconds without enough peasants before the hint shows, and how many living right-side
	/// peasants count as enough.
	/// </summary>
	public float peasantHelperDelay = 10;
	public int peasantAmountNotToShowHelper = 1;
	private float _rightPlayerlastBuildPeasantTime;
	private bool _showPeasantHelper;
	private bool _peasantHelperIsRunning;
	private bool _peasantNoticeIsQueued;

	/// <summary>
	/// Gate units found in the level; MoveToLoosingBase_GOStep2_2 opens one of them when the match
	/// ends.
	/// </summary>
	private UnityEngine.Object[] _homebaseGates;
	
	/// <summary>
	/// Read when the match starts, so that winning the level in this match does not hide the
	/// unit-unlocked tutorial.
	/// </summary>
	private bool _levelWasCompletedBeforeThisgame;

	/// <summary>
	/// Sum of the build costs of living units killed by each side's units; the right side's sum
	/// feeds score and gem gains.
	/// </summary>
	private int _leftPlayerKilledUnitsResourceAmount;
	private int _rightPlayerKilledUnitsResourceAmount;

	/// <summary>
	/// Time scale applied in Awake when both sides are AI controlled.
	/// </summary>
	public float __DEBUG_ALL_AI_VARIABLES_TIME_SCALE = 1f;

	private static GameManager _current = null;

	void Update ()
	{
		// Escape only opens the pause; while paused it is ignored here, so resuming needs another
		// source of RequestToggleGamePause.
		if (!_gamePaused)
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				TogglePauseGame();
			}
		}
	}
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before this object wakes and after it
	/// is destroyed.
	/// </summary>
	public static GameManager Current
	{
		get { return _current; }
	}

	void Awake()
	{
		_current = this;
		_aiBrains = new List<AIBrain>();
		// Captured before anything moves the pause layer; StopGame restores this position.
		_pauseStartPosition = pauseManager.position;
     
		_levelIndexChapter1Intro = CRGameSettingsManager.Current.offlineGameSettings.storySettings.LevelToShowChapterOn(SlideshowChapters.Chapter1Intro);
		_levelIndexChapter1Outro = CRGameSettingsManager.Current.offlineGameSettings.storySettings.LevelToShowChapterOn(SlideshowChapters.Chapter1Outro);
		_levelIndexChapter2Intro = CRGameSettingsManager.Current.offlineGameSettings.storySettings.LevelToShowChapterOn(SlideshowChapters.Chapter2Intro);
		_levelIndexChapter2Outro = CRGameSettingsManager.Current.offlineGameSettings.storySettings.LevelToShowChapterOn(SlideshowChapters.Chapter2Outro);

		// For an all-AI match, sound and music are turned off, the debug time scale is applied and
		// each side gets a random roster before the match is set up.
		if (AppManager.Current.activeGameSessionMode == GameSessionMode.AllAI1337Mode)
		{
			SoundManager.Current.DisableSound();
			MusicManager.Current.DisableMusic();
			Time.timeScale = __DEBUG_ALL_AI_VARIABLES_TIME_SCALE;
			AppManager.Current.LeftPlayerSelectedUnits = GetRandomUnitRoster();
			AppManager.Current.RightPlayerSelectedUnits = GetRandomUnitRoster();
		}
	}

	private bool _initialized;
	/// <summary>
	/// Guarded so that only one setup coroutine is ever started, even if Initialize is called
	/// again.
	/// </summary>
	void Initialize()
	{
		if (!_initialized)
		{
			StartCoroutine(InitializeCR());
			_initialized = true;
		}
	}

	private bool _isTutorialActive;
	/// <summary>
	/// True only while the tutorial chapter is playing; the peasant hint skips its checks during
	/// that time.
	/// </summary>
	public bool IsTutorialActive { get { return _isTutorialActive; } }

	private void InitializePlayerAndUnits(List<SelectedUnit> leftPlayerSelectedUnits, List<SelectedUnit> rightPlayerSelectedUnits)
	{
		PlayerManager.Current.Initialize(AppManager.Current.leftPlayerColor, AppManager.Current.rightPlayerColor, leftPlayerSelectedUnits, rightPlayerSelectedUnits);
	}

	/// <summary>
	/// Initializes every guard zone, barricade, turret and home base gate placed in the scene, then
	/// lets the prespawn points spawn their units.
	/// </summary>
	private void InitializeLevelSpecialUnits()
	{
		var guardZones = FindObjectsOfType(typeof(GuardZone)) as GuardZone[];
		foreach (var guardZone in guardZones)
		{
			guardZone.Initialize();
		}

		var barricadeUnits = FindObjectsOfType(typeof(BarricadeUnit));
		foreach (BarricadeUnit barricadeUnit in barricadeUnits)
		{
			barricadeUnit.InitializeBarricadeUnit();
		}

		var turretUnits = FindObjectsOfType(typeof(TurretUnit));
		foreach (TurretUnit turretUnit in turretUnits)
		{
			turretUnit.InitializeTurretUnit();
		}
		
		_homebaseGates = FindObjectsOfType(typeof(HomebaseGateUnit));
		foreach(HomebaseGateUnit homebaseGateUnit in _homebaseGates)
		{
			homebaseGateUnit.InitializeHomebaseGateUnit();
		}	

		var prespawnUnitPoints = FindObjectsOfType(typeof(PrespawnUnitPoint));
		foreach (PrespawnUnitPoint prespawnUnitPoint in prespawnUnitPoints)
		{
			prespawnUnitPoint.SpawnUnits();
		}
	}

	/// <summary>
	/// Called from StartGame so that the traps start only once the match itself begins.
	/// </summary>
	private void StartSpikeTraps ()
	{
		var spiketrapGroups = FindObjectsOfType(typeof(SpiketrapGroup)) as SpiketrapGroup[];
		foreach (var spiketrapGroup in spiketrapGroups)
		{
			spiketrapGroup.StartSpikeTrapGroup();
		}
	}

	private IEnumerator InitializeCR()
	{
		// The match is only set up once the MelneVelManager is loaded
		if (MelneVelManager.IsLoaded == false)
		{
			// Leaving here skips the whole setup, and because Initialize has already set
			// _initialized, it will not try again.
			yield break;
		}

		// Hidden at once, with no fade, so the banner cannot show during setup.
		suddenDeath.Hide(0);

		_cameraShaker = FindObjectOfType(typeof (CameraShaker)) as CameraShaker;
		_cameraShaker.StopAndResetInstantly();

		// Set up gamemode options
		if(AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer)
		{
			LevelSetting levelSettings = CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelSettingForLevel(AppManager.Current.currentLevel);
			UseDragonOptionEnable (levelSettings.useDragon);
			UseChestsOptionEnable (levelSettings.useChests);
		}
		else
		{
			UseDragonOptionEnable (false);
			UseChestsOptionEnable (false);
		}

		DrawDottedSplineManager.Current.Initialize();
		ChallengeManager.Current.Initialize();

		// One-shot flag: it is cleared before the intro tutorial's progress is reset, so the reset
		// happens only once.
		if (AppManager.Current.clearTutorialProgress)
		{
			AppManager.Current.clearTutorialProgress = false;
			TutorialManager.Current.ResetTutorialProgressForChapter(TutorialChapterType.TutorialIntro);
		}

		GameObject levelGameSettingsOverrideGameObject = GameObject.Find("LevelGameSettingsOverride");
		
		_gameTimeElapsed = Time.time;
		// The override is only looked up in single player, so it affects only single player
		// regeneration.
		if(levelGameSettingsOverrideGameObject != null && AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer)
		{
			_levelGameSettingsOverride = levelGameSettingsOverrideGameObject.GetComponent<LevelGameSettingsOverride>();
		}

		_resourceRegenTime = CRGameSettingsManager.Current.GetActiveGameSettings().GetResourceRegenTime(AppManager.Current.currentLevel);
		_regenAmount =  CRGameSettingsManager.Current.GetActiveGameSettings().GetResourceRegenAmount(AppManager.Current.currentLevel);

		SuperWeaponManager.Current.Initialize();
		BloodManager.Current.Initialize(CRGameSettingsManager.Current.offlineGameSettings.useBloodEffects);
		StatsManager.Current.Initialize();
		StatsManager.Current.Reset();

		TutorialManager.Current.Initialize();
		GameNoticeManager.Current.Initialize();

		pauseButtonAnimateItIn.Initialize();

		// Regeneration starts here, so it already runs during intros and the tutorial; StartGame
		// resets every player's resources before play begins.
		StartCoroutine(RegenResources());

		ResourceManager.Current.InitializeAndStartSpawning(true, true);
		// Hidden instantly during setup and brought back with animation by StartGame.
		HidePauseButton(true, false);


		// Players are set up with their real rosters before the prespawn points spawn units for
		// them.
		InitializePlayerAndUnits (AppManager.Current.LeftPlayerSelectedUnits, AppManager.Current.RightPlayerSelectedUnits);
		InitializeLevelSpecialUnits();

		// The intros play one after the other; each waits until its slideshow reports that it has
		// finished.
		if (ShouldPlayIntroChapter1())
		{
			yield return StartCoroutine(PlayIntroCR(SlideshowChapters.Chapter1Intro.ToString()));
		}
		if (ShouldPlayIntroChapter2())
		{
			yield return StartCoroutine(PlayIntroCR(SlideshowChapters.Chapter2Intro.ToString()));
		}

		// Set that the player has started a level
		if (AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer)
		{
			AppManager.Current.SetHaveStartedFirstLevelOnceInSingleplayer();
		}

		// Tutorial time
        TutorialChapterType tutorialChapterToShow = CRGameSettingsManager.Current.offlineGameSettings.TutorialChapterToPlay(AppManager.Current.currentLevel);
		// The tutorial runs only in single player, when the level names a chapter that has not
		// been played yet.
		if (AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer && tutorialChapterToShow != TutorialChapterType.None
            && !TutorialManager.Current.HasPlayedChapter(tutorialChapterToShow))
		{
			// Use a custom roster for the tutorial
			List<SelectedUnit> tutorialUnits = new List<SelectedUnit>();
			// Fixed tutorial roster of Peasant, Footman, Archer and Knight, given to both sides as
			// the same list.
			for(int i = 0; i < 4; i++)
			{
				SelectedUnit u = new SelectedUnit();
				u.unitUpgradeSettings = new UnitUpgradeSettings();

				switch(i)
				{
					case 0:
						u.unitType = UnitType.Peasant;
					break;
					case 1:
						u.unitType = UnitType.Footman;
					break;
					case 2:
						u.unitType = UnitType.Archer;
					break;
					case 3:
						u.unitType = UnitType.Knight;
					break;
				}
				tutorialUnits.Add(u);
			}

            InitializePlayerAndUnits(tutorialUnits, tutorialUnits);

			_isTutorialActive = true;
			
			// Starts as skipped; the callback passed to PlayTutorialCR overwrites it when the
			// chapter ends.
			PlayTutorialCRResult result = new PlayTutorialCRResult { skipped = true };
			yield return StartCoroutine(PlayTutorialCR(tutorialChapterToShow, returnValue => result = returnValue));
			// The achievement needs the intro chapter to be finished rather than skipped.
			if (!result.skipped && tutorialChapterToShow == TutorialChapterType.TutorialIntro)
			{
				GameAchievementsManager.Current.TutorialCompleted();
			}
			
			_isTutorialActive = false;
        }
		// Set back the normal rosters
		InitializePlayerAndUnits (AppManager.Current.LeftPlayerSelectedUnits, AppManager.Current.RightPlayerSelectedUnits);

		// Start the game!
		yield return StartCoroutine(ShowUnitLoadoutCR());

		// The match stopwatch is reset and started only after the loadout screen, so intros and
		// the tutorial do not count toward match duration.
		RegisterStatManager.Current.Reset();
		RegisterStatManager.Current.StartMatchStopWatch();

		SuperWeaponManager.Current.ResetSuperWeaponsCooldownOverride();

		StartGame();
	}

    /// <summary>
    /// Polls every 0.25 seconds until the presenter's callback sets the flag; WaitForSeconds uses
    /// scaled time, so the loop does not advance while Time.timeScale is 0.
    /// </summary>
    private IEnumerator ShowUnitLoadoutCR()
    {
        bool showedLoadout = false;
        unitLoadoutPresenter.ShowLoadouts( true, true, () => showedLoadout = true);
        while (!showedLoadout)
        {
            yield return new WaitForSeconds(0.25f);
        }
    }
	
	void Start()
	{
		Initialize();
	}

	private bool ShouldPlayIntroChapter1()
	{
		// All four conditions must hold; the null check comes before HaveShownChapter, so a
		// missing slideshow manager just returns false.
		return AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer
		       && AppManager.Current.currentLevel == _levelIndexChapter1Intro
		       && SlideshowChapterManager.Current != null
		       && !SlideshowChapterManager.Current.HaveShownChapter(SlideshowChapters.Chapter1Intro.ToString());
	}
	private bool ShouldPlayIntroChapter2()
	{
		return AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer
		       && AppManager.Current.currentLevel == _levelIndexChapter2Intro
		       && SlideshowChapterManager.Current != null
		       && !SlideshowChapterManager.Current.HaveShownChapter(SlideshowChapters.Chapter2Intro.ToString());
	}

	/// <summary>
	/// Plays the chapter, polls every 0.2 seconds until the end callback clears the flag, then
	/// stops the slideshow explicitly.
	/// </summary>
	private IEnumerator PlayIntroCR(string chapterKey)
	{
		bool playingIntro = true;
		SlideshowChapterManager.Current.PlayChapter(chapterKey, false, false, true, () => playingIntro = false, true);
		while (playingIntro)
		{
			yield return new WaitForSeconds(0.2f);
		}
		SlideshowChapterManager.Current.StopActiveSlideshow();
	}

	private IEnumerator PlayTutorialCR(TutorialChapterType tutorialChapterToShow, Action<PlayTutorialCRResult> playTutorialResultCallback)
	{
		bool playingTutorial = true;
		// The first callback reports the chapter as skipped and the second as completed; each
		// sends its result before clearing the flag that ends the polling loop.
		TutorialManager.Current.PlayChapter(tutorialChapterToShow, () =>
		                                                           {
			                                                           PlayTutorialCRResult result = new PlayTutorialCRResult();
			                                                           result.skipped = true;
			                                                           playTutorialResultCallback(result);
			                                                           playingTutorial = false;
		                                                           }
		        , () =>
		          {
			          PlayTutorialCRResult result = new PlayTutorialCRResult();
			          result.skipped = false;
			          playTutorialResultCallback(result);
			          playingTutorial = false;
		          }, null);
		while (playingTutorial)
		{
			yield return new WaitForSeconds(0.25f);
		}
	}

	private class PlayTutorialCRResult
	{
		public bool skipped;
	}

	/// <summary>
	/// Puts a Peasant first, then makes four attempts to add another type. Each attempt draws up to
	/// 50 random types and adds the first one IsUnitSelected does not report as already present. An
	/// attempt whose 50 draws all fail adds nothing, so the roster holds between one and five
	/// entries.
	/// </summary>
	private List<SelectedUnit> GetRandomUnitRoster()
	{
		List<SelectedUnit> selectedSelectedUnits = new List<SelectedUnit>();

		SelectedUnit u0 = new SelectedUnit();
		u0.unitType = UnitType.Peasant;
		u0.unitUpgradeSettings = new UnitUpgradeSettings();
		selectedSelectedUnits.Add(u0);

		UnitTypeInfo[] unitTypeInfo = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettings().units;

		for(int i = 0; i < 4; i++)
		{
			UnitType randomUnitType = UnitType.Peasant;
			for(int j = 0; j < 50; j++)
			{
				// Random.Range with int arguments excludes the upper bound, so the index always
				// falls inside the units array.
				randomUnitType = unitTypeInfo[UnityEngine.Random.Range(0, unitTypeInfo.Length)].unitType;
			
				if(AppManager.Current.IsUnitSelected(randomUnitType, selectedSelectedUnits) == false)
				{
					SelectedUnit selectedUnit = new SelectedUnit();
					selectedUnit.unitType = randomUnitType;
					selectedUnit.unitUpgradeSettings = new UnitUpgradeSettings();
					selectedSelectedUnits.Add(selectedUnit);
					break;
				}
			}
		}

		return selectedSelectedUnits;
	}
	
	private void StartGame()
	{
		foreach (Player player in PlayerManager.Current.GetAllPlayers())
		{
			// Clears whatever regeneration added during the intros and tutorial, so both sides
			// start the match from their reset amount.
			player.ResetResources();
		}
		
		ResourceManager.Current.InitializeAndStartSpawning(true, true);

        if (AppManager.Current.EveryplayEnabled)
        {
            // Any recording still running is stopped first, so each match starts a fresh
            // recording.
            if (Everyplay.SharedInstance.IsRecording())
                Everyplay.SharedInstance.StopRecording();
            Everyplay.SharedInstance.StartRecording();
        }
        
		SuperWeaponManager.Current.PutAllOnCooldown();

		GameAchievementsManager.Current.InitializeForNewGame();
		
		if (AppManager.Current.activeGameSessionMode == GameSessionMode.AllAI1337Mode)
		{
			// Difficulty is forced before CreateAIBrains, which reads it to choose the AI
			// settings.
			AppManager.Current.currentLevelDifficulty = DifficultyMode.Heroic;
		}
		
		CreateAIBrains();
		HidePauseButton(false, true);

		// Runs after CreateAIBrains has assigned every player's controller, so each HUD is set up
		// for the final human or computer role.
		foreach (Player player in PlayerManager.Current.GetAllPlayers())
		{
			player.PlayerHudManager.SetupMenubarForHumanOrAI();
		}

		foreach (AIBrain aiBrain in _aiBrains)
		{
			aiBrain.StartAIBrain();
		}
		
		// If tutorial music is playing, it fades out over 0.5 seconds and game music starts 1
		// second later; otherwise game music starts at once.
		if(MusicManager.Current.IsPlayingTutorialMusic())
		{
			MusicManager.Current.FadeVolume(0, 0.5f);
			InvokeUtility.RunActionDelayed (()=>MusicManager.Current.StartGameMusic(), 1, this);
		}
		else
		{
			MusicManager.Current.StartGameMusic();
		}

		_suddenDeathEnabled = false;
		
		_levelWasCompletedBeforeThisgame = AppManager.Current.currentPlayerProfile.GetIfLevelHasBeenBeaten(AppManager.Current.currentLevel);
		
		// The peasant hint is only used on the first single-player level.
		if(AppManager.Current.currentLevel == Level.Level1 && AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer)
		{
			StartPeasantHelper();
		}

		// Options are applied after the brains and players exist and before the dragon and chests
		// start, so the dragon, chest and sudden death flags set here take effect below.
		if(AppManager.Current.activeGameSessionMode == GameSessionMode.MultiPlayer)
		{
			SetUpMultiplayerOptions();
            AppManager.Current.currentLevelDifficulty = DifficultyMode.None;
		}

		StartDragon();
		StartChests();
		StartSpikeTraps();
		
		if(_suddenDeathEnabled)
		{
			// Invoked by name so that StopGame can cancel it with CancelInvoke when the match ends
			// first.
			Invoke("StartSuddenDeath", CRGameSettingsManager.Current.GetActiveGameSettings().GetTimeBeforeSuddenDeathInSeconds());
		}

		Dictionary<string, string> properties = new Dictionary<string, string>();
		properties.Add("level", AppManager.Current.currentLevel.ToString());
		properties.Add("sound", SoundManager.Current.IsSoundEnabled.ToString().ToLower());
		properties.Add("music", MusicManager.Current.IsMusicEnabled.ToString().ToLower());
		properties.Add("everyplay", "TODO");
		switch(AppManager.Current.activeGameSessionMode)
		{
		case GameSessionMode.SinglePlayer:
			properties.Add("singleplayer", "true");
			properties.Add("difficulty", AppManager.Current.currentLevelDifficulty.ToString());
			// Starts as false and is replaced by the defeated flag of the progress entry that
			// matches the current difficulty, if the profile has one.
			properties.Add("cleared", "false");
			LevelProgress levelProgress = AppManager.Current.currentPlayerProfile.GetLevelProgressByLevel (AppManager.Current.currentLevel);
			if (levelProgress != null)
			{
				foreach (DifficultyItem progressionItem in levelProgress.progressionItems)
				{
					if (progressionItem.difficultyMode == AppManager.Current.currentLevelDifficulty)
					{
						properties["cleared"] = progressionItem.defeated.ToString().ToLower();
					}
				}
			}
			break;
		case GameSessionMode.MultiPlayer:
			properties.Add("multiplayer", "true");
			break;
		case GameSessionMode.AllAI1337Mode:
			properties.Add ("AllAI1337Mode", "true");
			break;
		}
		
		properties.Add("leftControlledBy", PlayerManager.Current.GetPlayerOnSide(PlayerSide.Left).playerController.ToString());
		properties.Add("rightControlledBy", PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right).playerController.ToString());
		
		properties.Add("leftRoster", AppManager.Current.GetSortedRoster (AppManager.Current.LeftPlayerSelectedUnits));
		properties.Add("rightRoster", AppManager.Current.GetSortedRoster (AppManager.Current.RightPlayerSelectedUnits));
		properties.Add("leftRosterUpgrades", AppManager.Current.GetSortedRosterWithUnitUpgrades (AppManager.Current.LeftPlayerSelectedUnits));
		properties.Add("rightRosterUpgrades", AppManager.Current.GetSortedRosterWithUnitUpgrades (AppManager.Current.RightPlayerSelectedUnits));

		AppManager.Current.Track(TrackEvents.GameSessionStarted, properties);
		GameAchievementsManager.Current.GameStarted();

		if (AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer && AppManager.Current.currentLevelChallenge != ChallengeMode.None)
		{
			// ChallengeFailed is handed over as a callback, so a failed challenge ends the right
			// player's side of the match.
			ChallengeManager.Current.StartChallenge(AppManager.Current.currentLevelChallenge, PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right), null, ChallengeFailed);
		}

	}

	private void StartDragon()
	{
		// The dragon is initialized again on every start, so a reused instance picks up the
		// current level's settings.
		if(_useDragon)
		{
			if(_dragon == null)
			{
				_dragon = InstantiateUtility.Instantiate<Dragon>(dragonPrefab, false);
			}

			LevelSetting levelSettings = CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelSettingForLevel(AppManager.Current.currentLevel);
			_dragon.Initialize(_cameraShaker, 0, levelSettings);
			_dragon.StartDragon();
		}
	}

	private void StopDragon()
	{
		if(_dragon != null)
		{
			// Stopped before it is destroyed; the field is cleared so that the next StartDragon
			// creates a new instance.
			_dragon.StopDragon();
			InstantiateUtility.Destroy(_dragon.gameObject);
			_dragon = null;
		}
	}

	private void StartChests()
	{
		if(_useChest)
		{
			ResourceManager.Current.StartSpawningChests();
		}
	}

	private bool _useDragon;
	private bool _useChest;
	private void SetUpMultiplayerOptions()
	{
		// Toggle options treat a CurrentVal of 1 as on and any other value as off; handicaps pass
		// the raw value and game speed maps 0, 1 and 2 through SetGameSpeedOption.
		foreach(MultiPlayerOption multiPlayerOption in MultiPlayerOptionsManager.Current.options)
		{
			switch(multiPlayerOption.optionType)
			{
			case MultiPlayerOptionsEnums.UseChests:
				UseChestsOptionEnable(multiPlayerOption.CurrentVal == 1 ? true : false);
				break;
			case MultiPlayerOptionsEnums.UseDragon:
				UseDragonOptionEnable(multiPlayerOption.CurrentVal == 1 ? true : false);
				break;
			case MultiPlayerOptionsEnums.UnitLimit:
				UnitLimitEnable (multiPlayerOption.CurrentVal == 1 ? true : false);
				break;
			case MultiPlayerOptionsEnums.LeftPlayerHandicap:
				PlayerManager.Current.GetPlayerOnSide(PlayerSide.Left).SetHandicap(multiPlayerOption.CurrentVal);
				break;
			case MultiPlayerOptionsEnums.RightPlayerHandicap:
				PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right).SetHandicap(multiPlayerOption.CurrentVal);
				break;
			case MultiPlayerOptionsEnums.MoneyLimit:
				MoneyLimitEnable (multiPlayerOption.CurrentVal == 1 ? true : false);
				break;
			case MultiPlayerOptionsEnums.GameSpeed:
				SetGameSpeedOption (multiPlayerOption.CurrentVal);
				break;
			case MultiPlayerOptionsEnums.UseSuperWeapons:
				// Only a value of 0 locks both super weapon buttons for every player; any other
				// value leaves them as they are.
				if(multiPlayerOption.CurrentVal == 0)
				{
					foreach (Player player in PlayerManager.Current.GetAllPlayers())
					{
						player.PlayerHudManager.superWeaponMenuBar.missileTowerButton.SetLocked(HudActionButtonState.Disabled);
						player.PlayerHudManager.superWeaponMenuBar.magicTowerButton.SetLocked(HudActionButtonState.Disabled);
					}
				}
				break;
			case MultiPlayerOptionsEnums.UseSuddenDeath:
				if(multiPlayerOption.CurrentVal == 1)
				{
					_suddenDeathEnabled = true;
				}
				else
				{
					_suddenDeathEnabled = false;
				}
				break;
			default:
				Debug.LogError(multiPlayerOption.ToString() + " multiplayer option has not been created yet!");
				break;
			}
		}
	}

	private void SetGameSpeedOption(int val)
	{
		// 0 gives half speed and 2 double speed; any other value, including the 1 that StopGame
		// passes, gives normal speed.
		switch (val)
		{
			case 0:
			Time.timeScale = 0.5f;
			break;
			case 2:
			Time.timeScale = 2f;
			break;
		default:
			Time.timeScale = 1f;
			break;
		}
	}

	private void UseChestsOptionEnable(bool enable)
	{
		_useChest = enable;
	}

	/// <summary>
	/// Turning the option on lifts every player's resource cap to int.MaxValue. When enable is
	/// false nothing is changed and only a warning is logged.
	/// </summary>
	private void MoneyLimitEnable(bool enable)
	{
		if(PlayerManager.Current != null && enable == true)
		{
			foreach(Player player in PlayerManager.Current.GetAllPlayers())
			{
				player.OverrideMaxResources(int.MaxValue);
			}
		}
		else
		{
			Debug.LogWarning("Playermanager was null when trying to set up multiplayer options!");
		}
	}

	/// <summary>
	/// Besides storing the flag, hides the scene's dragon warning sign when the dragon is off and
	/// shows it when it is on.
	/// </summary>
	private void UseDragonOptionEnable(bool enable)
	{
		_useDragon = enable;
		
		DragonWarningSign dragonWarningSignInstance = (DragonWarningSign)FindObjectOfType(typeof(DragonWarningSign));
		if (dragonWarningSignInstance != null)
		{
			dragonWarningSignInstance.Hide(!_useDragon);
		}
	}
	
	/// <summary>
	/// Edits the unit settings held by the active game settings directly. Passing false saves each
	/// cap and sets it to 9999; passing true copies the saved caps back. For example, a Footman cap
	/// of 10 becomes 9999 and is later restored to 10. StopGame passes true so the caps are
	/// restored after every match.
	/// </summary>
	private void UnitLimitEnable (bool enable)
	{
		if (PlayerManager.Current != null)
		{
			if(enable == false)
			{
				foreach(UnitTypeInfo unitTypeSetting in CRGameSettingsManager.Current.GetActiveGameSettings().unitSettings.units)
				{
					if (!_originalUnitCaps.ContainsKey(unitTypeSetting.unitType))
					{
						_originalUnitCaps.Add(unitTypeSetting.unitType, unitTypeSetting.unitCap);
					}
					unitTypeSetting.unitCap = 9999;
				}
			}
			else
			{
				foreach(UnitTypeInfo unitTypeSetting in CRGameSettingsManager.Current.GetActiveGameSettings().unitSettings.units)
				{
					foreach(KeyValuePair<UnitType, int> unitTypeCap in _originalUnitCaps)
					{
						if (unitTypeCap.Key == unitTypeSetting.unitType)
						{	unitTypeSetting.unitCap = unitTypeCap.Value;	}
					}
				}
			}
		}
	}

	private void StartSuddenDeath()
	{
		// Adds a further 0.5 second delay on top of the Invoke delay set in StartGame.
		InvokeUtility.RunActionDelayed(()=>DoSuddenDeath(), 0.5f, this);
	}

	private void DoSuddenDeath()
	{
		// The earthquake lasts 1.5 times the shake time that ShakeIt returns; for example, a 2
		// second shake gives each player a 3 second earthquake.
		float shakeDuration = _cameraShaker.ShakeIt() * 1.5f;

		foreach(Player player in PlayerManager.Current.GetAllPlayers())
		{
			StartCoroutine(player.ApplyEarthquake(shakeDuration));
		}
		
		suddenDeath.Show();

		// The banner stays up for 3.5 seconds and is then hidden with a 0.2 argument.
		InvokeUtility.RunActionDelayed(() => suddenDeath.Hide(0.2f), 3.5f, this);
	}

	void OnApplicationPause(bool pause)
	{	
		// Pauses the match when the application is paused, but only if it is running and not
		// already paused; it does not resume on return.
		if (pause == true)
		{
			if (_gamePaused == false)
			{
				if (_matchGameOver == false)
				{
					TogglePauseGame();
				}
			}
		}
	}

	/// <summary>
	/// Sets the button's control state before animating it, so a hidden button cannot be pressed
	/// while it animates out; with animate false, zero arguments are passed to BringIn or BringOut.
	/// </summary>
	public void HidePauseButton(bool hide, bool animate = true)
	{
		if(hide == true)
		{
			pauseButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			if(animate == true)
			{
				pauseButtonAnimateItIn.BringOut();
			}
			else
			{
				pauseButtonAnimateItIn.BringOut(0, 0);
			}
		}
		else
		{
			pauseButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			if(animate == true)
			{
				pauseButtonAnimateItIn.BringIn();
			}
			else
			{
				pauseButtonAnimateItIn.BringIn(0, 0);
			}
		}

		pauseButton.Hide(hide);
	}

	private void TogglePauseGame()
	{
		// Goes through the Messenger so every listener of RequestToggleGamePause sees the request;
		// this object's own listener performs the actual toggle.
		Messenger.Invoke("RequestToggleGamePause");
	}
	
	/// <summary>
	/// Any old brains are destroyed first so a second call does not leave extra AIs running. Index
	/// 0 is the right player and index 1 the left one. In single player the human is on the right.
	/// </summary>
	private void CreateAIBrains()
	{
		foreach(AIBrain brain in _aiBrains)
		{
			Destroy(brain.gameObject);
		}
		_aiBrains.Clear();
		
		// Multiplayer creates no brains, since both players are human; only computer-controlled
		// players ever get one.
		switch(AppManager.Current.activeGameSessionMode)
		{
		case GameSessionMode.SinglePlayer:
			PlayerManager.Current.GetAllPlayers()[0].playerController = PlayerController.Human;
			PlayerManager.Current.GetAllPlayers()[1].playerController = PlayerController.Computer;
			CreateAIBrain(PlayerManager.Current.GetAllPlayers()[1], CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelDifficultySettingForLevelAndDifficulty(AppManager.Current.currentLevel,
                AppManager.Current.currentLevelDifficulty) , CRGameSettingsManager.Current.GetActiveGameSettings().GetAISettingForDifficulty(AppManager.Current.currentLevelDifficulty));
			break;
		case GameSessionMode.MultiPlayer:
			PlayerManager.Current.GetAllPlayers()[0].playerController = PlayerController.Human;
			PlayerManager.Current.GetAllPlayers()[1].playerController = PlayerController.Human;
			break;
		case GameSessionMode.AllAI1337Mode:
			PlayerManager.Current.GetAllPlayers()[0].playerController = PlayerController.Computer;
			PlayerManager.Current.GetAllPlayers()[1].playerController = PlayerController.Computer;
			CreateAIBrain(PlayerManager.Current.GetAllPlayers()[0], CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelDifficultySettingForLevelAndDifficulty(AppManager.Current.currentLevel,
                AppManager.Current.currentLevelDifficulty) , CRGameSettingsManager.Current.GetActiveGameSettings().GetAISettingForDifficulty(AppManager.Current.currentLevelDifficulty));
			CreateAIBrain(PlayerManager.Current.GetAllPlayers()[1], CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelDifficultySettingForLevelAndDifficulty(AppManager.Current.currentLevel,
                AppManager.Current.currentLevelDifficulty) , CRGameSettingsManager.Current.GetActiveGameSettings().GetAISettingForDifficulty(AppManager.Current.currentLevelDifficulty));
			break;
		}
	}

	/// <summary>
	/// Instantiates the brain prefab, initializes it for the given player with the chosen
	/// difficulty and AI settings, and records it so it can be looked up and destroyed later.
	/// </summary>
	private AIBrain CreateAIBrain(Player player, LevelDifficultySetting difficultySetting, AISetting aiSetting)
	{
		AIBrain aiBrain = InstantiateUtility.Instantiate<AIBrain>(aiBrainPrefab, true);
		aiBrain.Initialize(difficultySetting, aiSetting, player);
		
		_aiBrains.Add(aiBrain);
		
		return aiBrain;
	}
	
	/// <summary>
	/// Linear search that returns null when the player has no brain; RegenResources calls it only
	/// for computer players, which CreateAIBrains always gives a brain.
	/// </summary>
	private AIBrain GetAIBrainForPlayer (Player player)
	{
		foreach(AIBrain aiBrain in _aiBrains)
		{
			if(aiBrain.playerControlledByAI == player)
			{
				return aiBrain;
			}
		}
		return null;
	}
	
	void OnEnable()
	{
		// Every listener added here is removed in OnDisable with the same name and signature, so a
		// disabled manager does not receive events.
		Messenger.AddListener("RequestToggleGamePause", OnRequestToggleGamePause);
		Messenger<Player>.AddListener("NotifyPlayerReachedEnemyBase", OnNotifyPlayerReachedEnemyBase);
		Messenger<HarvestUnit>.AddListener("NotifyHarvestUnitReturnedToBase", OnNotifyHarvestUnitReturnedToBase);
		Messenger<ChestUnit, UnitBase>.AddListener("NotifyPlayerGotChest", OnNotifyPlayerGotChest);
		Messenger<BuildingUnit>.AddListener("NotifyBuildingDestroyed", OnNotifyBuildingDestroyed);
		Messenger<UnitBase, UnitBase>.AddListener("NotifyUnitDied", OnUnitDied);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("RequestToggleGamePause", OnRequestToggleGamePause);
		Messenger<Player>.RemoveListener("NotifyPlayerReachedEnemyBase", OnNotifyPlayerReachedEnemyBase);
		Messenger<HarvestUnit>.RemoveListener("NotifyHarvestUnitReturnedToBase", OnNotifyHarvestUnitReturnedToBase);
		Messenger<ChestUnit, UnitBase>.RemoveListener("NotifyPlayerGotChest", OnNotifyPlayerGotChest);
		Messenger<BuildingUnit>.RemoveListener("NotifyBuildingDestroyed", OnNotifyBuildingDestroyed);
		Messenger<UnitBase, UnitBase>.RemoveListener("NotifyUnitDied", OnUnitDied);
	}

	private void OnUnitDied(UnitBase unit, UnitBase killedBy)
	{
		// Only living units with a known killer count; the kill is credited to the killer's side
		// at the victim's build cost, and a unit killed with a null killer adds nothing.
		if (unit.unitTypeCategory == UnitTypeCategory.LivingUnit && killedBy != null)
		{
			if(killedBy.ownedByPlayer.PlayerSide == PlayerSide.Left)
			{
				_leftPlayerKilledUnitsResourceAmount += UnitManager.Current.GetUnitBuildCost(unit.unitType);
			}
			else
			{
				_rightPlayerKilledUnitsResourceAmount += UnitManager.Current.GetUnitBuildCost(unit.unitType);
			}
		}
	}

	private void StartPeasantHelper()
	{
		// The running flag makes sure that only one hint coroutine exists, however often this is
		// called.
		_showPeasantHelper = true;
		if(_showPeasantHelper && !_peasantHelperIsRunning)
		{
			StartCoroutine(CheckForPeasantsCR());
		}
	}
	
	/// <summary>
	/// Checks once per scaled second, so it stops while paused. With a threshold of 1 and a delay
	/// of 10, if the last check with a living right-side peasant was at t=39, the notice is added
	/// at the first check after t=49 and removed once a peasant is alive again. The loop never ends
	/// by itself; StopGame's StopAllCoroutines ends it.
	/// </summary>
	private IEnumerator CheckForPeasantsCR()
	{
		_peasantHelperIsRunning = true;
		
		while(true)
		{
			if(!Current.IsTutorialActive)
			{
				int peasantsAlive = UnitManager.Current.GetUnitTypeCountForPlayerSide(PlayerSide.Right, UnitType.Peasant);
				if(peasantsAlive >= peasantAmountNotToShowHelper)
				{
					_lastTimePeasantThresholdPassed = Time.time;
					if(_peasantNoticeIsQueued)
					{
						GameNoticeManager.Current.RemoveMessage("Train peasants", GameNoticeManager.GameNoticePosition.RightPlayer);
						_peasantNoticeIsQueued = false;
					}
				}
				else if(!_peasantNoticeIsQueued && Time.time > _lastTimePeasantThresholdPassed + peasantHelperDelay)
				{
					GameNoticeManager.Current.AddMessage("Train peasants", -1, GameNoticeManager.GameNoticePosition.RightPlayer);
					_peasantNoticeIsQueued = true;
				}
			}

			yield return new WaitForSeconds(1f);
		}
	}

	private void DestroyAllAIBrains()
	{
		if(_aiBrains.Count > 0)
		{
			// Destroys the brains from the last index down, then empties the list.
			for(int i = _aiBrains.Count-1;i >= 0;i--)
			{
				InstantiateUtility.Destroy(_aiBrains[i].gameObject);
			}
		}
		_aiBrains.Clear();
	}

	public void SpawnQueuedUnits(Player player, Vector3 spawnPosition)
	{
		// The enemy is looked up so that the spawned units know which player to fight.
		Player enemyPlayer = PlayerManager.Current.GetEnemyPlayer(player);
		
		UnitManager.Current.SpawnUnitsInQueueForPlayer(player, enemyPlayer, spawnPosition);
	}

	private void OnRequestToggleGamePause()
	{
		ToggleGamePause();
	}

	private void OnNotifyBuildingDestroyed(BuildingUnit buildingUnit)
	{
		// Only a destroyed home base ends the match; the owner's enemy is passed as the winner.
		if(buildingUnit.unitType == UnitType.HomeBase)
		{
			GameOver_GOStep1(PlayerManager.Current.GetEnemyPlayer(buildingUnit.ownedByPlayer));
		}
	}
	
	private void ChallengeFailed()
	{
		// Deals 10000 damage to the right player's home base, then clears its unit queue, aborts
		// any pending super weapon and kills every spawned unit with a null killer, which
		// OnUnitDied does not count.
		Player rightPlayer = PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right);

		// Kill all Human units and Base
		rightPlayer.homeBase.Damage(0f, 10000, true, null, rightPlayer.homeBase.attackZones[0]);
		rightPlayer.PlayerHudManager.unitMenuBar.ClearUnitQueue();
		rightPlayer.PlayerHudManager.superWeaponMenuBar.AbortSuperWeaponAction();
		UnitManager.Current.ClearUnitsInQueueForPlayer(rightPlayer);
		foreach(UnitBase unit in UnitManager.Current.GetSpawnedUnitsForPlayer(rightPlayer))
		{
			unit.Kill(null);
		}
	}

	private void GameOver_GOStep1(Player winningPlayer)
	{
		// StopGame sets _matchGameOver, so any later base destruction is ignored. The result is
		// built after StopGame has stopped the stopwatch, and the visuals coroutine is started
		// after StopGame's StopAllCoroutines so that it keeps running.
		if(_matchGameOver == false)
		{
			StopGame(false);
			
			AppManager.Current.lastGameSessionResult = GetMatchGameSessionResults(winningPlayer);

			MusicManager.Current.FadeVolume(0, 1f);
			Messenger.Invoke("NotifyGameOver");

			StartCoroutine(EndGameVisualsCR_GOStep2(winningPlayer));
		}
	}

	/// <summary>
	/// In single player, gems are added whenever there is a winner, including a computer winner.
	/// The level only counts as completed when the human on the right won.
	/// </summary>
	private void RegisterGemsAndScoreForLevel(Player winningPlayer)
	{
		if (AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer && winningPlayer != null)
		{
			AppManager.Current.currentPlayerProfile.AddGoldbars(AppManager.Current.lastGameSessionResult.gemsEarned);
		}

		if (IsSinglePlayerAndPlayerWon(winningPlayer))
		{
			AppManager.Current.currentPlayerProfile.RegisterCompletedLevel(AppManager.Current.lastGameSessionResult.level, AppManager.Current.lastGameSessionResult.difficultyMode, AppManager.Current.lastGameSessionResult.challengeMode, AppManager.Current.lastGameSessionResult.challengeModeCompleted, AppManager.Current.lastGameSessionResult.matchDuration, AppManager.Current.lastGameSessionResult.matchScore);
		}
	}
	
	/// <summary>
	/// Waits 0.5 seconds, fades out the music and waits another 0.5 seconds. With a winner, it
	/// shows the outcome screen for 3 seconds and moves on after its cleanup; with no winner, as
	/// for an aborted match, it moves straight on.
	/// </summary>
	private IEnumerator EndGameVisualsCR_GOStep2(Player winningPlayer)
	{
		MoveToLoosingBase_GOStep2_2(winningPlayer);
		
		yield return new WaitForSeconds(0.5f);
		MusicManager.Current.FadeOutAndStop(0, 1);
		yield return new WaitForSeconds(0.5f);
		
		if(winningPlayer != null)
		{
			float showTime = 3;
			matchOutcomePresenter.InitializeAndShow(winningPlayer.PlayerSide, AppManager.Current.leftPlayerColor, AppManager.Current.rightPlayerColor, AppManager.Current.activeGameSessionMode, showTime, 
			                                        ()=>matchOutcomePresenter.CleanupHideAndRunCallback(()=>ShowUnitUnlocked_GOStep3(winningPlayer)));
		}
		else
		{
			ShowUnitUnlocked_GOStep3(winningPlayer);
		}
	}
	
	private void MoveToLoosingBase_GOStep2_2 (Player winningPlayer)
	{
		Player loser = PlayerManager.Current.GetEnemyPlayer(winningPlayer);
		Vector3 loserBasePosition = loser.homeBase.GetCenterPosition();
		if(loser.PlayerSide == PlayerSide.Right)
			loserBasePosition.x = 10;
		else
			loserBasePosition.x = -10;
		
		// Opens the obstacle of the first gate whose owner is set and is not the winner, then
		// stops searching.
		foreach(HomebaseGateUnit homebaseGateUnit in _homebaseGates)
		{
			if(homebaseGateUnit.ownedByPlayer != winningPlayer && homebaseGateUnit.ownedByPlayer != null)
			{
				homebaseGateUnit.homebaseObstacle.TurnOff();
				break;
			}
		}
		
		if(winningPlayer != null)
		{
			// Every living unit of the winner that is still alive is sent to the
			// LookingForWinningPosition state.
			foreach(LivingUnit livingUnit in UnitManager.Current.GetSpawnedUnitsForPlayer(winningPlayer))
			{
				if(!livingUnit.IsKilled)
				{
					livingUnit.stateManager.GoToState<LookingForWinningPosition>();
				}
			}
		}

		// HomeBase is never going to die
		Destroy(loser.homeBase.GetComponent<BoxCollider>());
	}

	private void ShowUnitUnlocked_GOStep3(Player winningPlayer)
	{
		// The recording is stopped here rather than in StopGame, so a normal game over keeps
		// recording through the end-of-match visuals.
		if (AppManager.Current.EveryplayEnabled == true && Everyplay.SharedInstance.IsRecording() == true)
		{
			Everyplay.SharedInstance.StopRecording();
		}
		
		GameAchievementsManager.Current.GameOver(winningPlayer, AppManager.Current.lastGameSessionResult);
		RegisterGemsAndScoreForLevel(winningPlayer);
		MakeAllUnitsIdle();
		CleanUpCombatTextsProjectilesEtc();
		
		UnitType unlockedUnit = IsUnitUnlockedByThisLevel();

		// UnitType.Peasant stands for no unlock; the unlock tutorial needs a human win on the
		// right that is the first clear of this level, and both of its callbacks lead on to the
		// outro.
		if(winningPlayer != null && unlockedUnit != UnitType.Peasant && !_levelWasCompletedBeforeThisgame && IsSinglePlayerAndPlayerWon(winningPlayer))
		{
			Action nextTutorialNoticeCallback = () => ShowOutroStory_GOStep4(winningPlayer);
			TutorialManager.Current.PlayChapter(TutorialChapterType.UnitUnlocked, nextTutorialNoticeCallback, nextTutorialNoticeCallback, unlockedUnit);
		}
		else
		{
			ShowOutroStory_GOStep4(winningPlayer);
		}
	}

	private void ShowOutroStory_GOStep4(Player winningPlayer)
	{
		// Chapter 1's outro is checked before chapter 2's; a chapter that was already shown is
		// never chosen again.
		SlideshowChapters chapterToPlay = SlideshowChapters.None;
		if (AppManager.Current.currentLevel == _levelIndexChapter1Outro && !SlideshowChapterManager.Current.HaveShownChapter(SlideshowChapters.Chapter1Outro.ToString()))
		{
			chapterToPlay = SlideshowChapters.Chapter1Outro;
		}
		else if (AppManager.Current.currentLevel == _levelIndexChapter2Outro && !SlideshowChapterManager.Current.HaveShownChapter(SlideshowChapters.Chapter2Outro.ToString()))
		{
			chapterToPlay = SlideshowChapters.Chapter2Outro;
		}
		// The outro plays only after a human win in single player; the slideshow's end callback
		// continues to the final step with didShowOutro set to true.
		if (IsSinglePlayerAndPlayerWon(winningPlayer) && chapterToPlay != SlideshowChapters.None)
		{
			SlideshowChapterManager.Current.PlayChapter(chapterToPlay.ToString(), false, true, false, () => GameOverFinal_GOStep5(winningPlayer, true), true);
		}
		else
		{
			GameOverFinal_GOStep5(winningPlayer, false);
		}
	}
	
	private void GameOverFinal_GOStep5(Player winningPlayer, bool didShowOutro)
	{
		TrackGameSessionResults(AppManager.Current.lastGameSessionResult);
		
		// Results are tracked before the GameOver scene is requested.
		Application.LoadLevel("GameOver");
		
		if (didShowOutro)
		{
			// The slideshow is stopped one frame after the scene load is requested, not before it.
			InvokeUtility.RunActionDelayedOneFrame(()=> {SlideshowChapterManager.Current.StopActiveSlideshow ();}, this);
		}
	}
	
	private void CleanUpCombatTextsProjectilesEtc()
	{
		ProjectileManager.Current.CleanupAllProjectiles();
	}
	
	private GameSessionResult GetMatchGameSessionResults(Player winningPlayer)
	{
		GameSessionResult gameSessionResult = new GameSessionResult();
		
		gameSessionResult.level = AppManager.Current.currentLevel;
		gameSessionResult.difficultyMode = AppManager.Current.currentLevelDifficulty;
		gameSessionResult.gameSessionMode = AppManager.Current.activeGameSessionMode;
		gameSessionResult.challengeMode = AppManager.Current.currentLevelChallenge;
		
		gameSessionResult.leftPlayerColor = AppManager.Current.leftPlayerColor;
		gameSessionResult.rightPlayerColor = AppManager.Current.rightPlayerColor;

		if (winningPlayer != null)
		{
			gameSessionResult.winningPlayerSide = winningPlayer.PlayerSide;
		}
		else
		{
			gameSessionResult.winningPlayerSide = PlayerSide.None;
		}

		gameSessionResult.matchDuration = RegisterStatManager.Current.GetMatchStopWatchLastClockedTime();
		
		// A score is only given for a normal, non-challenge level won by the human on the right;
		// it is computed from difficulty, level, match duration and the right side's kill total.
		if(gameSessionResult.challengeMode == ChallengeMode.None && IsSinglePlayerAndPlayerWon(winningPlayer))
		{
			gameSessionResult.matchScore = CRGameSettingsManager.Current.GetActiveGameSettings().GetCalculatedScoreFromParameters(gameSessionResult.difficultyMode, gameSessionResult.level, gameSessionResult.matchDuration, _rightPlayerKilledUnitsResourceAmount);
		}
		else
		{
			gameSessionResult.matchScore = 0;
		}

		if (gameSessionResult.challengeMode != ChallengeMode.None && IsSinglePlayerAndPlayerWon(winningPlayer))
		{
			// A time challenge counts as completed only if time was left when the match ended; a
			// won unit challenge always counts; any other challenge mode does not.
			if(AppManager.Current.currentLevelChallenge == ChallengeMode.TimeChallenge && ChallengeManager.Current.GetTimeLeftOnTimeChallenge() > 0)
			{
				gameSessionResult.challengeModeCompleted = true;
			}
			else if(AppManager.Current.currentLevelChallenge == ChallengeMode.UnitChallenge)
			{
				gameSessionResult.challengeModeCompleted = true;
			}
			else
			{
				gameSessionResult.challengeModeCompleted = false;
			}
		}
		else
		{
			gameSessionResult.challengeModeCompleted = false;
		}

		if(AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer && winningPlayer != null)
		{
			// The winner's harvested resources are read as a float stat with a default of 0 and
			// truncated to an int before the gem gain is calculated.
			int resourcesHarvested = (int)StatsManager.Current.GetStatFloatValue("ResourcesHarvested", 0f, winningPlayer.PlayerSide.ToString());
			gameSessionResult.gemsEarned = CRGameSettingsManager.Current.GetActiveGameSettings().GetCalculatedDiamondGainFromParameters(AppManager.Current.currentLevel, AppManager.Current.currentLevelDifficulty, winningPlayer.PlayerSide, _rightPlayerKilledUnitsResourceAmount, resourcesHarvested);
		}
		else
		{
			gameSessionResult.gemsEarned = 0;
		}

		return gameSessionResult;
	}
	
	private void TrackGameSessionResults(GameSessionResult gameSessionResults)
	{
		// A match with a winning side is tracked as ended, with rosters, gems and score; a match
		// with PlayerSide.None is tracked as aborted, with fewer properties.
		if (gameSessionResults.winningPlayerSide == PlayerSide.Left || gameSessionResults.winningPlayerSide == PlayerSide.Right)
		{
			Dictionary<string, string> eventProperties = new Dictionary<string, string>();
			eventProperties.Add("gameMode", gameSessionResults.gameSessionMode.ToString());
			eventProperties.Add("level", gameSessionResults.level.ToString());
			// The duration is formatted with two decimals, so 93.456 becomes 93.46.
			eventProperties.Add("time", gameSessionResults.matchDuration.ToString("F2"));
			eventProperties.Add("winningSide", gameSessionResults.winningPlayerSide.ToString());
			eventProperties.Add("difficulty", gameSessionResults.difficultyMode.ToString());
			eventProperties.Add("leftRoster", AppManager.Current.GetSortedRoster (AppManager.Current.LeftPlayerSelectedUnits));
			eventProperties.Add("rightRoster", AppManager.Current.GetSortedRoster (AppManager.Current.RightPlayerSelectedUnits));
			eventProperties.Add("leftRosterUpgrades", AppManager.Current.GetSortedRosterWithUnitUpgrades (AppManager.Current.LeftPlayerSelectedUnits));
			eventProperties.Add("rightRosterUpgrades", AppManager.Current.GetSortedRosterWithUnitUpgrades (AppManager.Current.RightPlayerSelectedUnits));

			eventProperties.Add("goldbars", gameSessionResults.gemsEarned.ToString());
			eventProperties.Add("score", gameSessionResults.matchScore.ToString());

			AppManager.Current.Track(TrackEvents.GameSessionEnded, eventProperties);
		}
		else
		{
			Dictionary<string, string> eventProperties = new Dictionary<string, string>();
			eventProperties.Add("gameMode", gameSessionResults.gameSessionMode.ToString());
			eventProperties.Add("level", gameSessionResults.level.ToString());
			eventProperties.Add("time", gameSessionResults.matchDuration.ToString("F2"));
			eventProperties.Add("difficulty", gameSessionResults.difficultyMode.ToString());
			AppManager.Current.Track(TrackEvents.GameSessionAborted, eventProperties);
		}
	}

	private bool IsSinglePlayerAndPlayerWon(Player winningPlayer)
	{
		// True only in single player, when the winner is non-null, human controlled and on the
		// right side.
		if(winningPlayer != null)
		{
			if(AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer)
			{
				if(winningPlayer.playerController == PlayerController.Human)
				{
					if(winningPlayer.PlayerSide == PlayerSide.Right)
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}

	public UnitType IsUnitUnlockedByThisLevel()
	{
		// Returns the first unit type whose lockedByLevel equals the current level; if none
		// matches, it returns Peasant, which callers treat as no unlock.
		foreach(UnitTypeInfo unit in CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettings().units)
		{
			if(unit.lockedByLevel == AppManager.Current.currentLevel)
			{
				return unit.unitType;
			}
		}
		return UnitType.Peasant;
	}
	
	private void MakeAllUnitsIdle()
	{
		// Every spawned unit of every player is sent to Idle and has its animation frozen, so the
		// field stays still behind the end screens.
		foreach(Player player in PlayerManager.Current.GetAllPlayers())
		{
			foreach(LivingUnit unit in UnitManager.Current.GetSpawnedUnitsForPlayer(player))
			{	
				unit.stateManager.GoToState<Idle>();
				unit.SetFreezeAnimation();
			}
		}
	}

	
	private void ToggleGamePause()
	{
		// Pausing stores the current time scale and sets it to 0; resuming restores it. For
		// example, at double speed, 2 is stored and later restored. The match stopwatch and any
		// Everyplay recording are paused and resumed together with the game.
		Vector3 pausePosition = pauseManager.position;

		if(_gamePaused == true)
		{
			pauseManager.position = new Vector3(0, pausePosition.y, 30);
			Time.timeScale = _prePauseTimeScale; 
			_gamePaused = false;

			RegisterStatManager.Current.ResumeMatchStopWatch();

            if (AppManager.Current.EveryplayEnabled == true && Everyplay.SharedInstance.IsRecording() == true && Everyplay.SharedInstance.IsPaused() == true)
            {
                Everyplay.SharedInstance.ResumeRecording();
            }

			AppManager.Current.Track(TrackEvents.GameSessionResumed);
		}
		else
		{
			pauseManager.position = new Vector3(0, pausePosition.y, 0);
			_prePauseTimeScale = Time.timeScale;
			Time.timeScale = 0;
			_gamePaused = true;
			
			RegisterStatManager.Current.PauseMatchStopWatch();

			if (AppManager.Current.EveryplayEnabled)
			{
				if (Everyplay.SharedInstance.IsRecording() == true && Everyplay.SharedInstance.IsPaused() == false)
				{
					Everyplay.SharedInstance.PauseRecording();
				}
			}

			if (AppManager.Current != null)
			{
				AppManager.Current.Track(TrackEvents.GameSessionPaused);
			}
		}
	}

	public bool GamePaused
	{
		get { return _gamePaused; }
	}

	public void GoToEndGame()
	{
		// Meant to be called while paused: the toggle below then resumes time before the match is
		// ended with no winner, which is tracked as aborted and earns no gems.
		Messenger.Invoke("NotifyGameEnded");

		// Unpause
		ToggleGamePause();

		GameOver_GOStep1(null);
	}
	
	public void RestartGame()
	{
		// Stops instantly, removing units and resources, then reloads the current level.
		StopGame(true);
		AppManager.Current.GoToLevel(AppManager.Current.currentLevel);
	}

	private void StopGame(bool instantEnd)
	{
		// Set first, so a game over or an application pause that arrives during the stop is
		// ignored.
		_matchGameOver = true;

		Messenger.Invoke("NotifyGameEnded");

		if (ChallengeManager.Current != null)
		{
			ChallengeManager.Current.StopChallenge();
		}
		
		StopDragon();
		
		if(_cameraShaker != null)
		{
			_cameraShaker.StopAndResetInstantly();
		}

		// Ends regeneration, the peasant hint and any setup or intro coroutine still running;
		// callers that need a coroutine afterwards start it after this call.
		StopAllCoroutines();
		DestroyAllAIBrains();
		CleanUpCombatTextsProjectilesEtc();

		// An instant end removes units, resources and notices at once; otherwise notices animate
		// out over 0.5 seconds and the units stay for the end-of-match visuals.
		if(instantEnd)
		{
			if (AppManager.Current.EveryplayEnabled == true && Everyplay.SharedInstance.IsRecording() == true)
			{
				Everyplay.SharedInstance.StopRecording();
			}
			
			UnitManager.Current.DestroyAllUnits();
			ResourceManager.Current.DestroyAllResources();
			GameNoticeManager.Current.RemoveAllMessagesAndAnimateOut(0);
			HidePauseButton(true, false);
		}
		else
		{
			GameNoticeManager.Current.RemoveAllMessagesAndAnimateOut(0.5f);
			HidePauseButton(true, true);
		}
		
		pauseManager.position = _pauseStartPosition;
		
		TutorialManager.Current.StopAllTutorialChapters();
		
		CancelInvoke("StartSuddenDeath");
		suddenDeath.Hide(0);
		_cameraShaker.StopAndResetInstantly();
		
		RegisterStatManager.Current.StopMatchStopWatch();
		
		// Unit caps and time scale are global settings, so they are restored here to avoid leaking
		// multiplayer options into the next match.
		UnitLimitEnable(true);
		SetGameSpeedOption(1);

		foreach(Player player in PlayerManager.Current.GetAllPlayers())
		{
			player.PlayerHudManager.GameEnded();
		}
	}

	private void LoadLevel(Level level)
	{
		Application.LoadLevel(Levels.GetLevelSceneName(level));
	}

	public void FireMissile(Player player, Vector3 startPosition, float firePower)
	{
		// The missile fires only while the player's missile tower is alive and the weapon is off
		// cooldown; otherwise the call does nothing.
		if(player.missileTower.IsKilled == false)
		{
			if(SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.Missile, player.PlayerSide))
			{
				SuperWeaponManager.Current.FireMissile(player, startPosition, firePower);
			}
		}
	}

	/// <summary>
	/// Same checks as FireMissile, without a fire power value.
	/// </summary>
	public void FireMissileForAI(Player player, Vector3 firePosition)
	{
		if(player.missileTower.IsKilled == false)
		{
			if(SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.Missile, player.PlayerSide))
			{
				SuperWeaponManager.Current.FireMissile(player, firePosition);
			}
		}
	}

	public void FireFrostboltRain(Player player, Vector3 firePosition)
	{
		if(player.magicTower.IsKilled == false)
		{
			if(SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.FrostboltRain, player.PlayerSide))
			{
				// Keeps the target's x and z and replaces y with the scene's above-ground depth at
				// that position.
				float aboveGroundDepth = SceneDepths.GetSceneDepth(SceneDepth.AboveGround, firePosition);
				Vector3 fireAtPosition = new Vector3(firePosition.x, aboveGroundDepth, firePosition.z);
				SuperWeaponManager.Current.FireMagic(player, fireAtPosition);
			}
		}
	}

	public bool AddUnitToSpawnQueue(Player player, UnitType unitType)
	{
		// Units alive and units already queued both count toward the cap. For example, with a cap
		// of 5, 3 alive and 2 queued, the request is refused. The unit's cooldown must also have
		// reached 0.
		int amountOfUnitType = UnitManager.Current.GetAmountOfUnitsForPlayer(player, unitType) + UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(player, unitType);
		if (UnitManager.Current.GetUnitCooldownForPlayer(player, unitType) <= 0.0f && amountOfUnitType < UnitManager.Current.GetUnitCap(unitType))
		{
			return TryAddUnitToSpawnQueue(player, unitType);
		}
		return false;
	}

	private bool TryAddUnitToSpawnQueue(Player player, UnitType unitType)
	{
		int buildCost = UnitManager.Current.GetUnitBuildCost(unitType);
		// Resources equal to the cost are enough; the cost is deducted before the unit is queued.
		if(player.Resources >= buildCost)
		{
			AddRemovePlayerResources(player, -buildCost);
			UnitManager.Current.AddUnitToSpawnQueue(player, unitType);
			return true;
		}
		
		return false;
	}

	public void RemoveUnitFromSpawnQueue(Player player, UnitType unitType)
	{
		int buildCost = UnitManager.Current.GetUnitBuildCost(unitType);
		// The cost is refunded only when a unit of that type was actually removed from the queue.
		if(UnitManager.Current.RemoveUnitFromSpawnQueue(player, unitType))
		{
			AddRemovePlayerResources(player, buildCost);	
		}
	}

	public void ClearQueuedUnits(Player player)
	{
		List<UnitType> unitTypes = UnitManager.Current.GetUnitsSpawnQueueForPlayer(player);
		// Walks the queue list from the end, refunding each entry's build cost only when its
		// removal succeeds.
		for(int i = unitTypes.Count-1;i >= 0;i--)
		{
			int buildCost = UnitManager.Current.GetUnitBuildCost(unitTypes[i]);
			if(UnitManager.Current.RemoveUnitFromSpawnQueue(player, unitTypes[i]))
			{
				AddRemovePlayerResources(player, buildCost);	
			}
		}
	}

	private void OnNotifyHarvestUnitReturnedToBase(HarvestUnit unit)
	{
		// The combat text shows the carried amount truncated to an int, while the full float
		// amount is added; for example, 7.6 shows +$7 and adds 7.6.
		int amountEarned = (int)unit.ResourceCurrentCarryAmount;
		CombatTextManager.Current.ShowCombatText(unit.GetCenterPosition(), CombatTextType.HarvestReturn, "+$" + amountEarned);
		AddRemovePlayerResources(unit.ownedByPlayer, unit.ResourceCurrentCarryAmount);
		SoundManager.Current.Play(GameSounds.Cash);
	}

	private void OnNotifyPlayerGotChest(ChestUnit chestUnit, UnitBase unit)
	{
		// Gold always gives the picker's owner 20 resources. The enrage, stealth and clone effects
		// and the chest visual effect apply only when a living unit picked up the chest. Boom
		// explodes at the chest whoever picked it up.
		switch (chestUnit.chestType)
		{
			case ChestType.Gold:
			{
				CombatTextManager.Current.ShowCombatText(chestUnit.GetCenterPosition(), chestUnit.GetCombatTextColorForChest(), "$$", true, 1f);
				AddRemovePlayerResources(unit.ownedByPlayer, 20);

				if (unit.unitTypeCategory == UnitTypeCategory.LivingUnit)
				{
					LivingUnit livingUnit = (LivingUnit) unit;
					if (livingUnit.unitChestEffect != null)
					{
						livingUnit.unitChestEffect.InitializeAndStart(livingUnit.GetFeetPosition(), chestUnit.chestType, chestUnit.GetEffectColorForChest());
					}
				}
					break;
			}

			case ChestType.Enraged:
				{
					CombatTextManager.Current.ShowCombatText(chestUnit.GetCenterPosition(), chestUnit.GetCombatTextColorForChest(), "ENRAGED", true, 1f);
					if (unit.unitTypeCategory == UnitTypeCategory.LivingUnit)
					{
						LivingUnit livingUnit = (LivingUnit) unit;
						livingUnit.ActivateOrRefreshBuffDebuff<EnrageBuff>();

						if (livingUnit.unitChestEffect != null)
						{
							livingUnit.unitChestEffect.InitializeAndStart(livingUnit.GetFeetPosition(), chestUnit.chestType, chestUnit.GetEffectColorForChest());
						}
					}
					break;
				}
				
			case ChestType.Stealth:
				{
					CombatTextManager.Current.ShowCombatText(chestUnit.GetCenterPosition(), chestUnit.GetCombatTextColorForChest(), "STEALTH", true, 1f);
						
					if (unit.unitTypeCategory == UnitTypeCategory.LivingUnit)
					{
						LivingUnit livingUnit = (LivingUnit) unit;
						livingUnit.SetStealthedThroughPowerup();
						
						if (livingUnit.unitChestEffect != null)
						{
							livingUnit.unitChestEffect.InitializeAndStart(livingUnit.GetFeetPosition(), chestUnit.chestType, chestUnit.GetEffectColorForChest());
						}
					}
					
					break;
				}

			case ChestType.Clone:
				{
					// One copy of the same type is spawned for the same owner, at the unit's
					// center and with the same group id.
					int numOfClones = 1;

					CombatTextManager.Current.ShowCombatText(chestUnit.GetCenterPosition(), chestUnit.GetCombatTextColorForChest(), "CLONE", true, 1f);

					if (unit.unitTypeCategory == UnitTypeCategory.LivingUnit)
					{
						LivingUnit livingUnit = (LivingUnit)unit;

						if (livingUnit.unitChestEffect != null)
						{
							livingUnit.unitChestEffect.InitializeAndStart(livingUnit.GetFeetPosition(), chestUnit.chestType, chestUnit.GetEffectColorForChest());
						}

						for (int i = 0; i < numOfClones; i++)
						{
							UnitManager.Current.SpawnUnit(livingUnit.unitType, livingUnit.ownedByPlayer, PlayerManager.Current.GetEnemyPlayer(livingUnit.ownedByPlayer),
								livingUnit.GetCenterPosition(), false, livingUnit.unitGroupId);
						}
					}
					break;
				}

			case ChestType.Boom:
				{
					CombatTextManager.Current.ShowCombatText(chestUnit.GetCenterPosition(), chestUnit.GetCombatTextColorForChest(), "@#%!!", true, 1f);
					Explosion explosion = InstantiateUtility.Instantiate<Explosion>(chestUnit.chestExplodePrefab, true);
					explosion.Explode(chestUnit.GetCenterPosition(), 0.75f);

					SoundManager.Current.Play(GameSounds.ScorchedEarth);
					SoundManager.Current.Play(GameSounds.Explosion);

					SuperWeaponTypeInfo boomType = CRGameSettingsManager.Current.GetActiveGameSettings().GetSuperWeaponSettingForWeapon(SuperWeaponType.ChestBoom);
						
					// Boom damage hits every player, the picker's side included, and only when
					// ChestBoom settings exist.
					if (boomType != null)
					{
						foreach (var player in PlayerManager.Current.GetAllPlayers())
						{
							SuperWeaponManager.Current.ApplySuperWeaponDamage(player, boomType, chestUnit.GetCenterPosition(), 1, 1);
						}
					}

					break;
				}
		}
	}
	
	private void OnNotifyPlayerReachedEnemyBase(Player player)
	{
	}

	private IEnumerator RegenResources()
	{
		while(true)
		{
			// Each tick waits in scaled time, so regeneration stops while paused and follows the
			// game speed. Players already at or above their maximum get nothing that tick.
			yield return new WaitForSeconds(_resourceRegenTime);
			foreach(Player player in PlayerManager.Current.GetAllPlayers())
			{
				if(player.Resources < player.MaxResources)
				{
					float regenAmount = _regenAmount;
					// If a certain amount of time has passed we apply a resource modifier, making the game gradually faster.
					if(RegisterStatManager.Current.GetMatchStopWatchTimeSinceStart() < CRGameSettingsManager.Current.GetActiveGameSettings().GetTimeBeforeStep2ResourceGenModifierInSeconds())
					{
						if(player.playerController == PlayerController.Computer)
						{
							regenAmount *= GetAIBrainForPlayer(player).DifficultySetting.resourceRegenModifierStep1;
							if (_levelGameSettingsOverride != null)
							{
								regenAmount *= _levelGameSettingsOverride.GetResourceRegenModifierStep1Override();
							}
						}
					}
					else
					{
						if(player.playerController == PlayerController.Computer)
						{
							regenAmount *= GetAIBrainForPlayer(player).DifficultySetting.resourceRegenModifierStep2;
							if (_levelGameSettingsOverride != null)
							{
								regenAmount *= _levelGameSettingsOverride.GetResourceRegenModifierStep2Override();
							}
						}
					}
					AddRemovePlayerResources(player, regenAmount);
				}
			}
		}
	}

	/// <summary>
	/// A positive value adds resources and a negative one deducts them; queueing passes the
	/// negative build cost.
	/// </summary>
	public void AddRemovePlayerResources(Player player, float modifier)
	{
		player.AddRemovePlayerResources(modifier);
	}

	void OnDestroy()
	{
		// Clears the static reference so Current does not return a destroyed manager.
		_current = null;
	}
}
