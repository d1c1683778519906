using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the data-area tests: the Init scene booted as the host does, against the game server's
/// stand-in serving its shipped config patch, and restarts on the same saved state.
/// </summary>
public abstract class BootedDataTest : EngineTest
{
	GameServer _server;

	protected static CastleRaidPlayerProfile Profile { get { return AppManager.Current.currentPlayerProfile; } }

	protected static CRGameSettings Settings { get { return CRGameSettingsManager.Current.GetActiveGameSettings(); } }

	protected void BootGame()
	{
		_server = new GameServer(Path.Combine(InitScene.ContentFolder, "GameServer", "config-patch.json"));
		_server.Start();
		Boot(_server);
	}

	/// <summary>Quits and starts the program again on the same state folder; offline: the server
	/// answers every request with an error.</summary>
	protected void Restart(bool offline = false)
	{
		_server.Stop();
		EngineDriver.Reset();
		_server = new GameServer(Path.Combine(InitScene.ContentFolder, "GameServer", "config-patch.json"));
		_server.ErrorCode = offline ? 500 : null;
		_server.Start();
		InitScene.Create(_server.BaseUrl);
		EngineDriver.RunFrames(60);
	}

	public override void Dispose()
	{
		_server.Stop();
		base.Dispose();
	}
}

// A. Game configuration
public class SettingsTests : BootedDataTest
{
	[Fact]
	public void ServerConfigIsCachedAndPatchedOverTheDefaultsOnAnOfflineStart()
	{
		BootGame();
		Restart(offline: true);

		CRGameSettings defaults = CRGameSettingsManager.Current.defaultGameSettings;
		Assert.Equal("2", Settings.configVersion);
		// The patch's one-entry unit list changes the first unit only; the rest keep the defaults.
		Assert.Equal(4, Settings.GetUnitSettingsForUnit(UnitType.Peasant).buildCost);
		Assert.Equal(defaults.GetUnitSettingsForUnit(UnitType.Knight).buildCost, Settings.GetUnitSettingsForUnit(UnitType.Knight).buildCost);
		Assert.Equal(9, Settings.unitSettings.units.Length);
		Assert.Equal(20, Settings.levelSettings.Length);
		Assert.NotEqual(4, defaults.GetUnitSettingsForUnit(UnitType.Peasant).buildCost);
	}

	[Fact]
	public void DamagedCacheIsDroppedAndTheServerConfigStillLoads()
	{
		BootGame();
		EncryptedPlayerPrefs.SetString("CACHED_CONFIG", "not json");
		EncryptedPlayerPrefs.Save();
		Restart();
		RunUntil(() => Settings.configVersion == "2");

		Assert.Equal("2", Settings.configVersion);
		Assert.Equal(4, Settings.GetUnitSettingsForUnit(UnitType.Peasant).buildCost);
	}

	[Fact]
	public void LevelQueriesFallBackAsDocumented()
	{
		BootGame();

		Assert.Equal(DifficultyMode.Heroic, Settings.GetLevelDifficultySettingForLevelAndDifficulty(Level.Level3, DifficultyMode.None).difficultyMode);
		Assert.Same(Settings.levelSettings[0], Settings.GetLevelSettingForLevel(Level.MemTest));
		Assert.Equal(Level.Level5, Settings.GetFirstLevelWithDragonsEnabled());
		Assert.Equal(Level.Level3, Settings.GetFirstLevelWithChestsEnabled());
		Assert.Equal(4, Settings.GetUnitUpgradesMaxSettings(UnitType.Footman));
	}

	[Fact]
	public void ScoreAddsTheTimeBonusAndTheCappedCostPool()
	{
		BootGame();

		// Level1 allows 300 s: at 150 s (half) the bonus is full, at 450 s (1.5x) it is gone.
		Assert.Equal(2000 + 2000 + 500, Settings.GetCalculatedScoreFromParameters(DifficultyMode.Normal, Level.Level1, 150f, 700));
		Assert.Equal(3000 + 200, Settings.GetCalculatedScoreFromParameters(DifficultyMode.Heroic, Level.Level1, 450f, 200));
	}

	[Fact]
	public void GemRewardGrowsWithTheLevelAndOnlyARightSideWinPaysTheWinBase()
	{
		BootGame();

		// Casual win: 100 + kills 30 + harvest capped at 100, raised to 1 + 1/20 * 0.48.
		Assert.Equal((int)Mathf.Pow(230f, 1.024f), Settings.GetCalculatedDiamondGainFromParameters(Level.Level1, DifficultyMode.Casual, PlayerSide.Right, 30, 500));
		Assert.Equal((int)Mathf.Pow(40f, 1.48f), Settings.GetCalculatedDiamondGainFromParameters(Level.Level20, DifficultyMode.Normal, PlayerSide.Left, 0, 0));
	}

	[Fact]
	public void OfflineSettingsGiveTutorialsSortOrderAndStoryUnlocks()
	{
		BootGame();
		CRGameOfflineSettings offline = CRGameSettingsManager.Current.offlineGameSettings;

		Assert.Equal(TutorialChapterType.Dragon, offline.TutorialChapterToPlay(Level.Level5));
		Assert.Equal(TutorialChapterType.None, offline.TutorialChapterToPlay(Level.Level12));
		Assert.Equal(8, offline.GetUnitSortIndex(UnitType.Demolition));
		Assert.Equal("Gladiator", offline.GetChallengeModeSetting(ChallengeMode.UnitChallenge).formatedName);

		Assert.False(offline.storySettings.IsSlideshowChapterUnlocked(SlideshowChapters.Chapter1Outro));
		Assert.False(offline.storySettings.IsSlideshowChapterUnlocked(SlideshowChapters.Chapter1Intro));
		AppManager.Current.SetHaveStartedFirstLevelOnceInSingleplayer();
		Profile.RegisterCompletedLevel(Level.Level9, DifficultyMode.Casual, ChallengeMode.None, false, 100f, 10);
		Assert.True(offline.storySettings.IsSlideshowChapterUnlocked(SlideshowChapters.Chapter1Outro));
		Assert.True(offline.storySettings.IsSlideshowChapterUnlocked(SlideshowChapters.Chapter1Intro));
		Assert.Equal(Level.Level10, offline.storySettings.LevelToShowChapterOn(SlideshowChapters.Chapter2Intro));
	}
}

// B. Player profile and save
public class ProfileTests : BootedDataTest
{
	[Fact]
	public void ProgressGoldAndUnitsAreSavedAndLoadedOnTheNextStart()
	{
		BootGame();
		Profile.AddGoldbars(1700);
		Profile.TryToPurchaseUnit(UnitType.Wizard);
		Profile.TryToUpgradeUnit(UnitType.Archer);
		Profile.RegisterCompletedLevel(Level.Level2, DifficultyMode.Normal, ChallengeMode.None, false, 123.5f, 4321);
		Restart();

		Assert.Equal(1700 - 800 - 200, Profile.GoldBars);
		Assert.True(Profile.GetUnitProfileByUnitType(UnitType.Wizard).purchased);
		Assert.Equal(1, Profile.GetUpgradeLevelForUnit(UnitType.Archer));
		Assert.True(Profile.IsUnitUnlocked(UnitType.Rogue));
		DifficultyItem item = Profile.GetDifficultyItem(Level.Level2, DifficultyMode.Normal);
		Assert.True(item.defeated);
		Assert.Equal(123.5f, item.completionTime);
		Assert.Equal(4321, item.score);
	}

	[Fact]
	public void GoldChangesAreAnnouncedAndCannotGoBelowZero()
	{
		BootGame();
		int announced = -1;
		Messenger<int>.AddListener("NotifyPlayerProfileGoldbarsUpdated", gold => announced = gold);

		Profile.AddGoldbars(300);
		Assert.Equal(300, announced);
		Assert.True(Profile.TryToRemoveGoldBars(300));
		Assert.Equal(0, announced);
		announced = -1;
		Assert.False(Profile.TryToRemoveGoldBars(1));
		Assert.Equal(0, Profile.GoldBars);
		Assert.Equal(-1, announced);
	}

	[Fact]
	public void BuyingAUnitPaysItsUnlockCost()
	{
		BootGame();
		Profile.AddGoldbars(600);

		Assert.True(Profile.TryToPurchaseUnit(UnitType.Rogue));
		Assert.True(Profile.GetUnitProfileByUnitType(UnitType.Rogue).purchased);
		Assert.Equal(100, Profile.GoldBars);
	}

	[Fact]
	public void BuyingAUnitWithTooLittleGoldIsRefused()
	{
		BootGame();
		Profile.AddGoldbars(499);

		Assert.False(Profile.TryToPurchaseUnit(UnitType.Rogue));
		Assert.False(Profile.GetUnitProfileByUnitType(UnitType.Rogue).purchased);
		Assert.Equal(499, Profile.GoldBars);
	}

	[Fact]
	public void UpgradesCostTheNextLevelAndStopAtTheLast()
	{
		BootGame();
		Profile.AddGoldbars(200 + 400 + 800 + 1000);

		Assert.Equal(1, Profile.TryToUpgradeUnit(UnitType.Knight));
		Assert.Equal(2, Profile.TryToUpgradeUnit(UnitType.Knight));
		Assert.Equal(3, Profile.TryToUpgradeUnit(UnitType.Knight));
		Assert.Equal(-1, Profile.TryToUpgradeUnit(UnitType.Knight));
		Assert.Equal(1000, Profile.GoldBars);
		Assert.Equal(3, Profile.GetUpgradeLevelForUnit(UnitType.Knight));
	}

	[Fact]
	public void UpgradeWithTooLittleGoldIsRefused()
	{
		BootGame();
		Profile.AddGoldbars(199);

		Assert.Equal(-1, Profile.TryToUpgradeUnit(UnitType.Footman));
		Assert.Equal(0, Profile.GetUpgradeLevelForUnit(UnitType.Footman));
		Assert.Equal(199, Profile.GoldBars);
	}

	[Fact]
	public void CompletingALevelKeepsTheBestTimeAndScoreAndUnlocksItsUnits()
	{
		BootGame();
		Profile.RegisterCompletedLevel(Level.Level4, DifficultyMode.Heroic, ChallengeMode.None, false, 200f, 500);
		Profile.RegisterCompletedLevel(Level.Level4, DifficultyMode.Heroic, ChallengeMode.None, false, 250f, 900);

		DifficultyItem item = Profile.GetDifficultyItem(Level.Level4, DifficultyMode.Heroic);
		Assert.Equal(200f, item.completionTime);
		Assert.Equal(900, item.score);
		Assert.True(item.unlockedMultiplayer);
		Assert.True(Profile.IsUnitUnlocked(UnitType.Wizard));
		Assert.False(Profile.IsUnitUnlocked(UnitType.Tank));
		float time;
		Assert.True(Profile.TryToGetCompletionTimeOnDifficultyMode(Level.Level4, DifficultyMode.Heroic, out time));
		Assert.False(Profile.TryToGetCompletionTimeOnDifficultyMode(Level.Level4, DifficultyMode.Casual, out time));
	}

	[Fact]
	public void ChallengeCreditIsGivenOnlyInSinglePlayer()
	{
		BootGame();
		AppManager.Current.activeGameSessionMode = GameSessionMode.MultiPlayer;
		Profile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Casual, ChallengeMode.TimeChallenge, true, 90f, 100);
		ChallengeModeProgression challenge = Profile.GetDifficultyItem(Level.Level1, DifficultyMode.Casual).GetChallengeItemByMode(ChallengeMode.TimeChallenge);
		Assert.False(challenge.defeated);

		AppManager.Current.activeGameSessionMode = GameSessionMode.SinglePlayer;
		Profile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Casual, ChallengeMode.TimeChallenge, true, 80f, 100);
		Assert.True(challenge.defeated);
		Assert.Equal(80f, challenge.completionTime);
	}

	[Fact]
	public void UnlockAllMapsOpensEveryLevelAndItsUnitsForMultiplayerOnly()
	{
		BootGame();
		bool announced = false;
		Messenger.AddListener("NotifyAllLevelsUnlocked", () => announced = true);

		Profile.UnlockAllMaps();

		Assert.True(announced);
		Assert.All(Profile.levelProgression, p => Assert.True(p.GetDifficultyItemByMode(DifficultyMode.Casual).unlockedMultiplayer));
		Assert.All(Profile.levelProgression, p => Assert.False(p.GetDifficultyItemByMode(DifficultyMode.Casual).defeated));
		UnitProfile demolition = Profile.GetUnitProfileByUnitType(UnitType.Demolition);
		Assert.True(demolition.unlockedMultiplayer);
		Assert.True(demolition.locked);
		Restart();
		Assert.True(Profile.GetDifficultyItem(Level.Level20, DifficultyMode.Casual).unlockedMultiplayer);
	}

	[Fact]
	public void LevelsUnlockOneAfterAnotherAndPurchasedMapsOnlyInMultiplayer()
	{
		BootGame();
		AppManager app = AppManager.Current;
		Assert.True(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level1)));
		Assert.False(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level2)));

		Profile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Casual, ChallengeMode.None, false, 100f, 10);
		Assert.True(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level2)));
		Assert.False(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level3)));

		Profile.UnlockAllMaps();
		Assert.False(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level7)));
		app.activeGameSessionMode = GameSessionMode.MultiPlayer;
		Assert.True(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level7)));
	}

	[Fact]
	public void HighestBeatenLevelIsTheOneBeforeTheFirstUntouchedLevel()
	{
		BootGame();
		Assert.Equal(Level.None, Profile.GetHighestBeatenLevel());

		Profile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Casual, ChallengeMode.None, false, 100f, 10);
		Profile.RegisterCompletedLevel(Level.Level2, DifficultyMode.Heroic, ChallengeMode.None, false, 100f, 10);
		Assert.Equal(Level.Level2, Profile.GetHighestBeatenLevel());
		Assert.True(Profile.GetIfLevelHasBeenBeaten(Level.Level2));
		Assert.False(Profile.GetIfLevelHasBeenBeaten(Level.Level3));

		foreach (LevelProgress progress in Profile.levelProgression)
		{
			Profile.RegisterCompletedLevel(progress.level, DifficultyMode.Normal, ChallengeMode.None, false, 100f, 10);
		}
		Assert.Equal(Level.Level20, Profile.GetHighestBeatenLevel());
	}

	[Fact]
	public void HighestDifficultyBeatenIsTheHardestOne()
	{
		BootGame();
		Profile.RegisterCompletedLevel(Level.Level3, DifficultyMode.Casual, ChallengeMode.None, false, 100f, 10);
		Profile.RegisterCompletedLevel(Level.Level3, DifficultyMode.Heroic, ChallengeMode.None, false, 100f, 10);

		LevelProgress progress = Profile.GetLevelProgressByLevel(Level.Level3);
		Assert.Equal(DifficultyMode.Heroic, progress.GetHighestDifficultyModeBeaten());
		Assert.Equal(AppManager.Current.HighestBeatenDifficulty(progress), progress.GetHighestDifficultyModeBeaten());
		Assert.Equal(DifficultyMode.None, Profile.GetLevelProgressByLevel(Level.Level4).GetHighestDifficultyModeBeaten());
	}

	[Fact]
	public void DamagedSaveLeavesTheShippedProfile()
	{
		BootGame();
		Profile.AddGoldbars(50);
		PlayerPrefs.SetString("PlayerProfiles", "tampered");
		PlayerPrefs.Save();
		Restart();

		Assert.Equal(0, Profile.GoldBars);
		Assert.True(Profile.IsUnitUnlocked(UnitType.Knight));
		Assert.False(Profile.IsUnitUnlocked(UnitType.Rogue));
	}
}

// C. Multiplayer options
public class MultiplayerOptionsTests : BootedDataTest
{
	static MultiPlayerOptionsManager Options { get { return MultiPlayerOptionsManager.Current; } }

	[Fact]
	public void OptionsAreSortedClampedAndReset()
	{
		BootGame();

		Assert.Equal(MultiPlayerOptionsEnums.LeftPlayerHandicap, Options.options[0].optionType);
		Assert.Equal(MultiPlayerOptionsEnums.UseSuddenDeath, Options.options.Last().optionType);
		// A named range spans its names; any value is clamped into it.
		Assert.Equal(2, Options.SetOptionValue(MultiPlayerOptionsEnums.GameSpeed, 5));
		Assert.Equal(0, Options.SetOptionValue(MultiPlayerOptionsEnums.UseDragon, -3));
		Options.ResetAllOptions();
		Assert.Equal(1, Options.GetOptionValue(MultiPlayerOptionsEnums.GameSpeed));
		Assert.Equal(1, Options.GetOptionValue(MultiPlayerOptionsEnums.UseDragon));
	}

	/// <summary>The options tab as the side-select screen holds it: a row prefab and one position
	/// per shown option.</summary>
	static MultiPlayerOptionsTab CreateTab(params MultiPlayerOptionsEnums[] shown)
	{
		GameObject prefab = EngineDriver.CreatePrefab("Option Row");
		MultiPlayerOptionItem row = prefab.AddComponent<MultiPlayerOptionItem>();
		row.rowBg = Child<PackedSprite>(prefab, "Bg");
		row.lockSprite = Child<UIActionBtn>(prefab, "Lock");
		row.LowerValueButton = Child<UIActionBtn>(prefab, "Lower");
		row.RaiseValueButton = Child<UIActionBtn>(prefab, "Raise");
		row.lowerValueButtonArrow = Child<PackedSprite>(prefab, "Lower Arrow");
		row.raiseValueButtonArrow = Child<PackedSprite>(prefab, "Raise Arrow");
		row.ValueText = Child<SpriteText>(prefab, "Value");
		row.optionName = Child<SpriteText>(prefab, "Name");
		row.optionDescription = Child<SpriteText>(prefab, "Description");
		OnOffButton toggle = Child<OnOffButton>(prefab, "Toggle");
		toggle.onButton = Child<UIButton>(toggle.gameObject, "On");
		toggle.offButton = Child<UIButton>(toggle.gameObject, "Off");
		toggle.onOffLabel = Child<SpriteText>(toggle.gameObject, "Label");
		toggle.scriptWithMethodToInvoke = row;
		toggle.methodToInvokeWhenOn = toggle.methodToInvokeWhenOff = "OnSelectOptionButtonClicked";
		row.optionToggleButton = toggle;

		MultiPlayerOptionsTab tab = new GameObject("Options Tab").AddComponent<MultiPlayerOptionsTab>();
		tab.multiplayerOptionItemPrefab = prefab;
		tab.optionsToShow = shown.Select(type => new MultiplayerOptionItemPosition
		{
			optionType = type,
			optionPosition = new GameObject(type + " Position").transform
		}).ToArray();
		return tab;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	static MultiPlayerOptionItem RowAt(MultiPlayerOptionsTab tab, int index)
	{
		return tab.optionsToShow[index].optionPosition.GetComponentInChildren<MultiPlayerOptionItem>();
	}

	static void Tap(UIButton button)
	{
		button.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
		// The button's method and the toggle's method are each invoked on a following frame.
		EngineDriver.RunFrames(2);
	}

	[Fact]
	public void TabLocksDragonAndChestsUntilEarnedAndRebuildsWhenAllLevelsUnlock()
	{
		BootGame();
		AppManager.Current.currentLevel = Level.Level1;
		MultiPlayerOptionsTab tab = CreateTab(MultiPlayerOptionsEnums.UseDragon, MultiPlayerOptionsEnums.UseChests, MultiPlayerOptionsEnums.GameSpeed);
		tab.Initialize();

		Assert.True(Options.GetOptionByType(MultiPlayerOptionsEnums.UseDragon).Locked);
		Assert.True(Options.GetOptionByType(MultiPlayerOptionsEnums.UseChests).Locked);
		Assert.True(RowAt(tab, 0).lockSprite.gameObject.activeSelf);
		Assert.Equal("Game speed", RowAt(tab, 2).optionName.Text);
		Assert.Equal("Normal", RowAt(tab, 2).ValueText.Text);

		Profile.UnlockAllMaps();
		Assert.False(Options.GetOptionByType(MultiPlayerOptionsEnums.UseDragon).Locked);
		Assert.False(RowAt(tab, 0).lockSprite.gameObject.activeSelf);
		Assert.Single(tab.optionsToShow[0].optionPosition.GetComponentsInChildren<MultiPlayerOptionItem>());
	}

	[Fact]
	public void TabOnTheLastLevelReadsThatLevelsProgress()
	{
		BootGame();
		Profile.RegisterCompletedLevel(Level.Level20, DifficultyMode.Casual, ChallengeMode.None, false, 100f, 10);
		AppManager.Current.currentLevel = Level.Level20;
		MultiPlayerOptionsTab tab = CreateTab(MultiPlayerOptionsEnums.UseDragon);
		tab.Initialize();

		Assert.False(Options.GetOptionByType(MultiPlayerOptionsEnums.UseDragon).Locked);
	}

	[Fact]
	public void TabOnABeatenLevelUnlocksItsOptions()
	{
		BootGame();
		Profile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Casual, ChallengeMode.None, false, 100f, 10);
		AppManager.Current.currentLevel = Level.Level1;
		CreateTab(MultiPlayerOptionsEnums.UseChests).Initialize();

		Assert.False(Options.GetOptionByType(MultiPlayerOptionsEnums.UseChests).Locked);
	}

	[Fact]
	public void RowButtonsChangeTheOptionWithinItsRange()
	{
		BootGame();
		Profile.UnlockAllMaps();
		AppManager.Current.currentLevel = Level.Level2;
		MultiPlayerOptionsTab tab = CreateTab(MultiPlayerOptionsEnums.GameSpeed, MultiPlayerOptionsEnums.UseSuperWeapons);
		tab.Initialize();
		EngineDriver.Frame();
		MultiPlayerOptionItem speed = RowAt(tab, 0);
		MultiPlayerOptionItem weapons = RowAt(tab, 1);

		Tap(speed.RaiseValueButton);
		Assert.Equal("Fast", speed.ValueText.Text);
		Assert.Equal(UIButton.CONTROL_STATE.DISABLED, speed.RaiseValueButton.controlState);
		Tap(speed.RaiseValueButton);
		Assert.Equal(2, Options.GetOptionValue(MultiPlayerOptionsEnums.GameSpeed));

		Assert.True(weapons.optionToggleButton.turnedOn);
		Tap(weapons.optionToggleButton.onButton);
		Assert.Equal(0, Options.GetOptionValue(MultiPlayerOptionsEnums.UseSuperWeapons));
		Assert.False(weapons.optionToggleButton.turnedOn);
	}
}

// F. Levels and scenes
public class LevelSceneTests : BootedDataTest
{
	[Fact]
	public void LevelSceneSetsTheCurrentLevelAndAddsLevelBasics()
	{
		BootGame();
		EngineDriver.SceneLoader = scene =>
		{
			if (scene == Levels.GetLevelSceneName(Level.Level12))
			{
				new GameObject("Level Loader").AddComponent<LoadLevelBasics>();
			}
		};
		Application.LoadLevel(Levels.GetLevelSceneName(Level.Level12));
		EngineDriver.RunFrames(2);

		Assert.Equal(Level.Level12, AppManager.Current.currentLevel);
		Assert.Equal("LevelBasics", EngineDriver.LastRequestedScene);
		Assert.Equal("Cobalt Lake", Levels.GetLevelFormattedName(AppManager.Current.currentLevel));
		Assert.False(Levels.IsLevelWinter(AppManager.Current.currentLevel));
	}

	[Fact]
	public void PreviewerReplacesTheShownPreview()
	{
		BootGame();
		LevelPreviewer previewer = new GameObject("Previewer").AddComponent<LevelPreviewer>();
		previewer.levelPreviews = new[] { Level.Level1, Level.Level2 }.Select(level =>
		{
			GameObject prefab = EngineDriver.CreatePrefab("Preview " + level);
			prefab.AddComponent<PackedSprite>();
			prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Preview " + level };
			return new LevelPreview { level = level, levelPreviewPrefab = prefab };
		}).ToArray();
		Transform parent = new GameObject("Preview Holder").transform;

		previewer.ShowForLevel(Level.Level1, parent);
		previewer.ShowForLevel(Level.Level2, parent);
		EngineDriver.Frame();

		Transform shown = Assert.Single(parent.Cast<Transform>());
		Assert.StartsWith("Preview Level2", shown.name);
	}
}

// D. Challenge modes
public class ChallengeTests : BootedDataTest
{
	/// <summary>The in-match challenge panel as the level scene holds it, under a scene manager
	/// with its camera.</summary>
	static ChallengeManager CreateChallengePanel()
	{
		GameObject sceneManager = new GameObject("Scene Manager");
		sceneManager.SetActive(false);
		IglooSceneManager igloo = sceneManager.AddComponent<IglooSceneManager>();
		igloo.preloadedMaterials = new Material[0];
		igloo.preloadedFontMaterials = new Material[0];
		igloo.mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
		igloo.hudCamera = new GameObject("Hud Camera").AddComponent<Camera>();
		sceneManager.SetActive(true);

		GameObject panel = new GameObject("Challenge Panel");
		ChallengeManager challenge = panel.AddComponent<ChallengeManager>();
		challenge.background = Part<PackedSprite>(panel, "Background");
		challenge.timebarBg = Part<PackedSprite>(panel, "Timebar");
		challenge.challengeIcon = Part<PackedSprite>(panel, "Icon");
		challenge.countdown = Part<SpriteText>(panel, "Countdown");
		challenge.panelAnchor = panel.AddComponent<ScreenAnchor>();
		challenge.panelAnimateItIn = panel.AddComponent<AnimateItIn>();
		challenge.redTimeThresholdPercentage = 0.25f;
		EngineDriver.Frame();
		return challenge;
	}

	static T Part<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	[Fact]
	public void TimeChallengeCountsDownTurnsRedAndFailsOnceWhenTimeRunsOut()
	{
		BootGame();
		AppManager.Current.currentLevel = Level.Level1;
		ChallengeManager challenge = CreateChallengePanel();
		challenge.Initialize();
		int failures = 0;

		challenge.StartChallenge(ChallengeMode.TimeChallenge, null, null, () => failures++);
		Assert.Equal("05:00", challenge.countdown.Text);
		Assert.False(challenge.countdown.IsHidden());

		EngineDriver.RunFrames(230, 1f);
		Assert.Equal("01:10", challenge.countdown.Text);
		Assert.Equal(AutoSetTextColor.OutlineRed, challenge.countdown.color);
		Assert.Equal(0, failures);
		Assert.True(challenge.GetTimeLeftOnTimeChallenge() > 0);

		EngineDriver.RunFrames(80, 1f);
		Assert.Equal(1, failures);
		Assert.True(challenge.GetTimeLeftOnTimeChallenge() < 0);
	}

	[Fact]
	public void StoppedChallengeNeverFails()
	{
		BootGame();
		AppManager.Current.currentLevel = Level.Level1;
		ChallengeManager challenge = CreateChallengePanel();
		challenge.Initialize();
		int failures = 0;

		challenge.StartChallenge(ChallengeMode.TimeChallenge, null, null, () => failures++);
		EngineDriver.RunFrames(100, 1f);
		challenge.StopChallenge();
		EngineDriver.RunFrames(300, 1f);

		Assert.Equal(0, failures);
		Assert.Equal("03:20", challenge.countdown.Text);
	}
}

// E. Match statistics
public class StatsTests : EngineTest
{
	[Fact]
	public void StatsAreKeptPerPlayerAnnouncedAndReset()
	{
		StatsManager stats = new GameObject("Stats").AddComponent<StatsManager>();
		stats.Initialize();
		int announced = 0;
		Messenger<Stat>.AddListener("NotifyGameStatChanged", stat => announced++);

		stats.IncreaseStatValue(GameStats.UnitsKilled, "Left");
		stats.IncreaseStatValue(GameStats.UnitsKilled, 2, "Left");
		stats.IncreaseStatValue(GameStats.ResourcesHarvested, 2.5f, "Right");
		stats.IncreaseStatValue("NoSuchStat", "Right");

		Assert.Equal(3, stats.GetStatIntValue(GameStats.UnitsKilled, -1, "Left"));
		Assert.Equal(0, stats.GetStatIntValue(GameStats.UnitsKilled, -1, "Right"));
		Assert.Equal(2.5f, stats.GetStatFloatValue(GameStats.ResourcesHarvested, -1f, "Right"));
		Assert.Equal(-1, stats.GetStatIntValue("NoSuchStat", -1, "Right"));
		Assert.Equal(3, announced);

		stats.Reset();
		Assert.Equal(0, stats.GetStatIntValue(GameStats.UnitsKilled, -1, "Left"));
	}
}

// H. Timing helpers
public class TimingTests : EngineTest
{
	[Fact]
	public void TimerTicksEveryIntervalInGameTimeUntilStopped()
	{
		MonoBehaviour owner = new GameObject("Owner").AddComponent<StatsManager>();
		Timer timer = new Timer();
		System.Collections.Generic.List<float> ticks = new System.Collections.Generic.List<float>();
		timer.Tick += elapsed => ticks.Add(elapsed);

		timer.InitializeResetAndStart(owner, 2f);
		EngineDriver.RunFrames(50, 0.1f);
		timer.Stop();
		EngineDriver.RunFrames(50, 0.1f);

		Assert.Equal(2, ticks.Count);
		Assert.InRange(ticks[1], 3.9f, 4.2f);
	}

	[Fact]
	public void StopwatchLeavesOutPausedTime()
	{
		Stopwatch watch = new Stopwatch();
		watch.Start();
		EngineDriver.RunFrames(10, 0.5f);
		watch.Pause();
		Time.timeScale = 0f;
		EngineDriver.RunFrames(10, 0.5f);
		watch.Resume();
		EngineDriver.RunFrames(2, 0.5f);
		watch.Stop();

		Assert.Equal(6f, watch.LastClockedTime, 3);
	}
}
