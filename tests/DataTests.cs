/*
 * Checks the game's data layer: server config caching and patching, the player profile and its
 * save, multiplayer options, level scenes, challenge modes, match statistics, timing helpers and
 * the tile-map terrain query. Most classes derive from BootedDataTest, which boots the Init scene
 * against the test server and can restart on the same saved state, either online or with every
 * request failing. Tests read the managers through their Current instances after each boot or
 * restart, build any UI by hand as the scenes hold it, tap buttons and run frames before
 * asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneParts;

/// <summary>
/// Base of the data-area tests: the Init scene booted as the host does, against the game server's
/// stand-in serving its shipped config patch, and restarts on the same saved state.
/// </summary>
public abstract class BootedDataTest : GameServerTest
{
	/// <summary>
	/// Read through the current AppManager on each access, so after Restart it returns the reloaded
	/// profile, not the one from before.
	/// </summary>
	protected static CastleRaidPlayerProfile Profile { get { return AppManager.Current.currentPlayerProfile; } }

	/// <summary>
	/// Likewise read anew each time, so it reflects the config the latest start loaded.
	/// </summary>
	protected static CRGameSettings Settings { get { return CRGameSettingsManager.Current.GetActiveGameSettings(); } }

	protected void BootGame()
	{
		// Started before Boot so it can answer the boot's requests.
		server.Start();
		Boot(server);
	}

	/// <summary>Quits and starts the program again on the same state folder; offline: the server
	/// answers every request with an error.</summary>
	protected void Restart(bool offline = false)
	{
		server.Stop();
		// EngineDriver.Reset clears the running engine while the saved prefs stay, which the cache
		// and save tests rely on.
		EngineDriver.Reset();
		server = NewServer();
		// 500 makes every request fail; null lets the server answer normally.
		server.ErrorCode = offline ? 500 : null;
		server.Start();
		InitScene.Create(server.BaseUrl);
		// 60 frames for the Init scene to load before the test goes on.
		EngineDriver.RunFrames(60);
	}
}

// A. Game configuration
public class SettingsTests : BootedDataTest
{
	[Fact]
	public void ServerConfigIsCachedAndPatchedOverTheDefaultsOnAnOfflineStart()
	{
		BootGame();
		// The online boot caches the server config; the offline restart can only get it from that
		// cache.
		Restart(offline: true);

		CRGameSettings defaults = CRGameSettingsManager.Current.defaultGameSettings;
		Assert.Equal("2", Settings.configVersion);
		// The patch's one-entry unit list changes the first unit only; the rest keep the defaults.
		Assert.Equal(4, Settings.GetUnitSettingsForUnit(UnitType.Peasant).buildCost);
		Assert.Equal(defaults.GetUnitSettingsForUnit(UnitType.Knight).buildCost, Settings.GetUnitSettingsForUnit(UnitType.Knight).buildCost);
		// 9 units and 20 levels in all, whatever the patch lists.
		Assert.Equal(9, Settings.unitSettings.units.Length);
		Assert.Equal(20, Settings.levelSettings.Length);
		// The defaults keep their own peasant cost, so the patch is not written into the defaults
		// object.
		Assert.NotEqual(4, defaults.GetUnitSettingsForUnit(UnitType.Peasant).buildCost);
	}

	[Fact]
	public void DamagedCacheIsDroppedAndTheServerConfigStillLoads()
	{
		BootGame();
		// Overwrites the encrypted cache with text that does not parse; the restart must drop it
		// and load from the server.
		EncryptedPlayerPrefs.SetString("CACHED_CONFIG", "not json");
		EncryptedPlayerPrefs.Save();
		Restart();
		// The server's answer arrives over frames, so the test waits for it.
		RunUntil(() => Settings.configVersion == "2");

		Assert.Equal("2", Settings.configVersion);
		Assert.Equal(4, Settings.GetUnitSettingsForUnit(UnitType.Peasant).buildCost);
	}

	[Fact]
	public void LevelQueriesFallBackAsDocumented()
	{
		BootGame();

		// Asked with DifficultyMode.None, Level3 returns its Heroic setting; MemTest has no
		// setting of its own and gets the first one.
		Assert.Equal(DifficultyMode.Heroic, Settings.GetLevelDifficultySettingForLevelAndDifficulty(Level.Level3, DifficultyMode.None).difficultyMode);
		Assert.Same(Settings.levelSettings[0], Settings.GetLevelSettingForLevel(Level.MemTest));
		// In the shipped config dragons first appear on Level5 and chests on Level3, and footmen
		// can be upgraded four times.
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
		// Heroic at 450 s earns no time bonus, and the 200 pool is under the cap of 500 that cut
		// the 700 above.
		Assert.Equal(3000 + 200, Settings.GetCalculatedScoreFromParameters(DifficultyMode.Heroic, Level.Level1, 450f, 200));
	}

	[Fact]
	public void GemRewardGrowsWithTheLevelAndOnlyARightSideWinPaysTheWinBase()
	{
		BootGame();

		// Casual win: 100 + kills 30 + harvest capped at 100, raised to 1 + 1/20 * 0.48.
		Assert.Equal((int)Mathf.Pow(230f, 1.024f), Settings.GetCalculatedDiamondGainFromParameters(Level.Level1, DifficultyMode.Casual, PlayerSide.Right, 30, 500));
		// Level20 on the left side: no win base, and an exponent of 1 + 20/20 * 0.48 = 1.48.
		Assert.Equal((int)Mathf.Pow(40f, 1.48f), Settings.GetCalculatedDiamondGainFromParameters(Level.Level20, DifficultyMode.Normal, PlayerSide.Left, 0, 0));
	}

	[Fact]
	public void OfflineSettingsGiveTutorialsSortOrderAndStoryUnlocks()
	{
		BootGame();
		CRGameOfflineSettings offline = CRGameSettingsManager.Current.offlineGameSettings;

		// Level5, the first dragon level, plays the Dragon tutorial chapter; Level12 plays none.
		Assert.Equal(TutorialChapterType.Dragon, offline.TutorialChapterToPlay(Level.Level5));
		Assert.Equal(TutorialChapterType.None, offline.TutorialChapterToPlay(Level.Level12));
		Assert.Equal(8, offline.GetUnitSortIndex(UnitType.Demolition));
		Assert.Equal("Gladiator", offline.GetChallengeModeSetting(ChallengeMode.UnitChallenge).formatedName);

		// Both chapters are locked on a fresh profile and unlock after the first single-player
		// start and a Level9 completion.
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
		// From 1700 gold, the Wizard costs 800 and the Archer's first upgrade 200, leaving 700
		// after the restart.
		Profile.AddGoldbars(1700);
		Profile.TryToPurchaseUnit(UnitType.Wizard);
		Profile.TryToUpgradeUnit(UnitType.Archer);
		Profile.RegisterCompletedLevel(Level.Level2, DifficultyMode.Normal, ChallengeMode.None, false, 123.5f, 4321);
		// A restart on the same prefs: everything below is read from the saved profile.
		Restart();

		Assert.Equal(1700 - 800 - 200, Profile.GoldBars);
		Assert.True(Profile.GetUnitProfileByUnitType(UnitType.Wizard).purchased);
		Assert.Equal(1, Profile.GetUpgradeLevelForUnit(UnitType.Archer));
		// Rogue is locked on a fresh profile (see DamagedSaveLeavesTheShippedProfile) and is
		// unlocked here.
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
		// The announced value is the new total, not the change.
		Messenger<int>.AddListener("NotifyPlayerProfileGoldbarsUpdated", gold => announced = gold);

		Profile.AddGoldbars(300);
		Assert.Equal(300, announced);
		Assert.True(Profile.TryToRemoveGoldBars(300));
		Assert.Equal(0, announced);
		announced = -1;
		// Removing more gold than is held fails, leaves 0 and announces nothing.
		Assert.False(Profile.TryToRemoveGoldBars(1));
		Assert.Equal(0, Profile.GoldBars);
		Assert.Equal(-1, announced);
	}

	[Fact]
	public void UpgradesCostTheNextLevelAndStopAtTheLast()
	{
		BootGame();
		// Exactly the three upgrade prices plus 1000, so the 1000 left over shows the fourth
		// attempt charged nothing.
		Profile.AddGoldbars(200 + 400 + 800 + 1000);

		// Each call returns the new level; past level 3 it returns -1.
		Assert.Equal(1, Profile.TryToUpgradeUnit(UnitType.Knight));
		Assert.Equal(2, Profile.TryToUpgradeUnit(UnitType.Knight));
		Assert.Equal(3, Profile.TryToUpgradeUnit(UnitType.Knight));
		Assert.Equal(-1, Profile.TryToUpgradeUnit(UnitType.Knight));
		Assert.Equal(1000, Profile.GoldBars);
		Assert.Equal(3, Profile.GetUpgradeLevelForUnit(UnitType.Knight));
	}

	[Fact]
	public void CompletingALevelKeepsTheBestTimeAndScoreAndUnlocksItsUnits()
	{
		BootGame();
		Profile.RegisterCompletedLevel(Level.Level4, DifficultyMode.Heroic, ChallengeMode.None, false, 200f, 500);
		// The second run is slower but scores higher: the best time (200) and the best score (900)
		// are kept separately.
		Profile.RegisterCompletedLevel(Level.Level4, DifficultyMode.Heroic, ChallengeMode.None, false, 250f, 900);

		DifficultyItem item = Profile.GetDifficultyItem(Level.Level4, DifficultyMode.Heroic);
		Assert.Equal(200f, item.completionTime);
		Assert.Equal(900, item.score);
		Assert.True(item.unlockedMultiplayer);
		// Completing Level4 unlocks Wizard but not Tank.
		Assert.True(Profile.IsUnitUnlocked(UnitType.Wizard));
		Assert.False(Profile.IsUnitUnlocked(UnitType.Tank));
		float time;
		Assert.True(Profile.TryToGetCompletionTimeOnDifficultyMode(Level.Level4, DifficultyMode.Heroic, out time));
		// Casual on Level4 was never completed, so no time is returned.
		Assert.False(Profile.TryToGetCompletionTimeOnDifficultyMode(Level.Level4, DifficultyMode.Casual, out time));
	}

	[Fact]
	public void ChallengeCreditIsGivenOnlyInSinglePlayer()
	{
		BootGame();
		AppManager.Current.activeGameSessionMode = GameSessionMode.MultiPlayer;
		// In multiplayer the challenge completion is not credited.
		Profile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Casual, ChallengeMode.TimeChallenge, true, 90f, 100);
		ChallengeModeProgression challenge = Profile.GetDifficultyItem(Level.Level1, DifficultyMode.Casual).GetChallengeItemByMode(ChallengeMode.TimeChallenge);
		Assert.False(challenge.defeated);

		AppManager.Current.activeGameSessionMode = GameSessionMode.SinglePlayer;
		Profile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Casual, ChallengeMode.TimeChallenge, true, 80f, 100);
		// The progression object read before the single-player run shows that run's result.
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
		// Each level is opened for multiplayer on Casual but none counts as defeated; Demolition
		// is opened for multiplayer yet stays locked.
		Assert.All(Profile.levelProgression, p => Assert.True(p.GetDifficultyItemByMode(DifficultyMode.Casual).unlockedMultiplayer));
		Assert.All(Profile.levelProgression, p => Assert.False(p.GetDifficultyItemByMode(DifficultyMode.Casual).defeated));
		UnitProfile demolition = Profile.GetUnitProfileByUnitType(UnitType.Demolition);
		Assert.True(demolition.unlockedMultiplayer);
		Assert.True(demolition.locked);
		// The unlock is saved and survives a restart.
		Restart();
		Assert.True(Profile.GetDifficultyItem(Level.Level20, DifficultyMode.Casual).unlockedMultiplayer);
	}

	[Fact]
	public void LevelsUnlockOneAfterAnotherAndPurchasedMapsOnlyInMultiplayer()
	{
		BootGame();
		AppManager app = AppManager.Current;
		// Only Level1 is open on a fresh profile; completing it opens Level2 and no further.
		Assert.True(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level1)));
		Assert.False(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level2)));

		Profile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Casual, ChallengeMode.None, false, 100f, 10);
		Assert.True(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level2)));
		Assert.False(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level3)));

		Profile.UnlockAllMaps();
		// Maps opened by UnlockAllMaps stay closed in single player and open only in multiplayer.
		Assert.False(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level7)));
		app.activeGameSessionMode = GameSessionMode.MultiPlayer;
		Assert.True(app.IsLevelUnlocked(Profile.GetLevelProgressByLevel(Level.Level7)));
	}

	[Fact]
	public void HighestBeatenLevelIsTheOneBeforeTheFirstUntouchedLevel()
	{
		BootGame();
		// None before any level is beaten.
		Assert.Equal(Level.None, Profile.GetHighestBeatenLevel());

		Profile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Casual, ChallengeMode.None, false, 100f, 10);
		// Any difficulty counts: a Heroic win on Level2 makes it the highest.
		Profile.RegisterCompletedLevel(Level.Level2, DifficultyMode.Heroic, ChallengeMode.None, false, 100f, 10);
		Assert.Equal(Level.Level2, Profile.GetHighestBeatenLevel());
		Assert.True(Profile.GetIfLevelHasBeenBeaten(Level.Level2));
		Assert.False(Profile.GetIfLevelHasBeenBeaten(Level.Level3));

		foreach (LevelProgress progress in Profile.levelProgression)
		{
			Profile.RegisterCompletedLevel(progress.level, DifficultyMode.Normal, ChallengeMode.None, false, 100f, 10);
		}
		// With all 20 levels completed, the highest is Level20.
		Assert.Equal(Level.Level20, Profile.GetHighestBeatenLevel());
	}

	[Fact]
	public void HighestDifficultyBeatenIsTheHardestOne()
	{
		BootGame();
		Profile.RegisterCompletedLevel(Level.Level3, DifficultyMode.Casual, ChallengeMode.None, false, 100f, 10);
		Profile.RegisterCompletedLevel(Level.Level3, DifficultyMode.Heroic, ChallengeMode.None, false, 100f, 10);

		LevelProgress progress = Profile.GetLevelProgressByLevel(Level.Level3);
		// Heroic beats Casual on Level3, AppManager's helper agrees, and an untouched level gives
		// None.
		Assert.Equal(DifficultyMode.Heroic, progress.GetHighestDifficultyModeBeaten());
		Assert.Equal(AppManager.Current.HighestBeatenDifficulty(progress), progress.GetHighestDifficultyModeBeaten());
		Assert.Equal(DifficultyMode.None, Profile.GetLevelProgressByLevel(Level.Level4).GetHighestDifficultyModeBeaten());
	}

	[Fact]
	public void DamagedSaveLeavesTheShippedProfile()
	{
		BootGame();
		Profile.AddGoldbars(50);
		// Plain PlayerPrefs, not the encrypted store: a save that cannot be read is replaced by
		// the shipped profile on restart.
		PlayerPrefs.SetString("PlayerProfiles", "tampered");
		PlayerPrefs.Save();
		Restart();

		// The 50 gold are lost; Knight is open and Rogue locked, as shipped.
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

		// Options are sorted: LeftPlayerHandicap comes first and UseSuddenDeath last.
		Assert.Equal(MultiPlayerOptionsEnums.LeftPlayerHandicap, Options.options[0].optionType);
		Assert.Equal(MultiPlayerOptionsEnums.UseSuddenDeath, Options.options.Last().optionType);
		// A named range spans its names; any value is clamped into it.
		Assert.Equal(2, Options.SetOptionValue(MultiPlayerOptionsEnums.GameSpeed, 5));
		// GameSpeed spans 0 to 2, so 5 becomes 2 above; UseDragon, an on/off option, takes -3 as
		// 0.
		Assert.Equal(0, Options.SetOptionValue(MultiPlayerOptionsEnums.UseDragon, -3));
		Options.ResetAllOptions();
		// Reset sets both to 1: Normal speed, and the dragon on.
		Assert.Equal(1, Options.GetOptionValue(MultiPlayerOptionsEnums.GameSpeed));
		Assert.Equal(1, Options.GetOptionValue(MultiPlayerOptionsEnums.UseDragon));
	}

	/// <summary>The options tab as the side-select screen holds it: a row prefab and one position
	/// per shown option.</summary>
	static MultiPlayerOptionsTab CreateTab(params MultiPlayerOptionsEnums[] shown)
	{
		GameObject prefab = EngineDriver.CreatePrefab("Option Row");
		MultiPlayerOptionItem row = prefab.AddComponent<MultiPlayerOptionItem>();
		row.rowBg = Add<PackedSprite>(prefab.transform, "Bg");
		row.lockSprite = Add<UIActionBtn>(prefab.transform, "Lock");
		row.LowerValueButton = Add<UIActionBtn>(prefab.transform, "Lower");
		row.RaiseValueButton = Add<UIActionBtn>(prefab.transform, "Raise");
		row.lowerValueButtonArrow = Add<PackedSprite>(prefab.transform, "Lower Arrow");
		row.raiseValueButtonArrow = Add<PackedSprite>(prefab.transform, "Raise Arrow");
		row.ValueText = Add<SpriteText>(prefab.transform, "Value");
		row.optionName = Add<SpriteText>(prefab.transform, "Name");
		row.optionDescription = Add<SpriteText>(prefab.transform, "Description");
		OnOffButton toggle = Add<OnOffButton>(prefab.transform, "Toggle");
		toggle.onButton = Add<UIButton>(toggle.transform, "On");
		toggle.offButton = Add<UIButton>(toggle.transform, "Off");
		toggle.onOffLabel = Add<SpriteText>(toggle.transform, "Label");
		// Both the on and the off button call the same row method.
		toggle.scriptWithMethodToInvoke = row;
		toggle.methodToInvokeWhenOn = toggle.methodToInvokeWhenOff = "OnSelectOptionButtonClicked";
		row.optionToggleButton = toggle;

		MultiPlayerOptionsTab tab = new GameObject("Options Tab").AddComponent<MultiPlayerOptionsTab>();
		tab.multiplayerOptionItemPrefab = prefab;
		// Each shown option gets its own empty position object; the tab puts a row under it, which
		// RowAt finds.
		tab.optionsToShow = shown.Select(type => new MultiplayerOptionItemPosition
		{
			optionType = type,
			optionPosition = new GameObject(type + " Position").transform
		}).ToArray();
		return tab;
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
		// Level1 comes before the first dragon level (5) and chest level (3) of the shipped
		// config, so both options start locked.
		AppManager.Current.currentLevel = Level.Level1;
		MultiPlayerOptionsTab tab = CreateTab(MultiPlayerOptionsEnums.UseDragon, MultiPlayerOptionsEnums.UseChests, MultiPlayerOptionsEnums.GameSpeed);
		tab.Initialize();

		Assert.True(Options.GetOptionByType(MultiPlayerOptionsEnums.UseDragon).Locked);
		Assert.True(Options.GetOptionByType(MultiPlayerOptionsEnums.UseChests).Locked);
		Assert.True(RowAt(tab, 0).lockSprite.gameObject.activeSelf);
		// The GameSpeed row shows its name, and its value 1 as Normal.
		Assert.Equal("Game speed", RowAt(tab, 2).optionName.Text);
		Assert.Equal("Normal", RowAt(tab, 2).ValueText.Text);

		// Unlocking all maps rebuilds the tab: the dragon row unlocks, and position 0 still holds
		// a single row, so the rebuild replaces rows rather than adding them.
		Profile.UnlockAllMaps();
		Assert.False(Options.GetOptionByType(MultiPlayerOptionsEnums.UseDragon).Locked);
		Assert.False(RowAt(tab, 0).lockSprite.gameObject.activeSelf);
		Assert.Single(tab.optionsToShow[0].optionPosition.GetComponentsInChildren<MultiPlayerOptionItem>());
	}

	[Fact]
	public void TabOnTheLastLevelReadsThatLevelsProgress()
	{
		BootGame();
		// On the last level the tab reads Level20's own progress, where a Casual win unlocks the
		// dragon.
		Profile.RegisterCompletedLevel(Level.Level20, DifficultyMode.Casual, ChallengeMode.None, false, 100f, 10);
		AppManager.Current.currentLevel = Level.Level20;
		MultiPlayerOptionsTab tab = CreateTab(MultiPlayerOptionsEnums.UseDragon);
		tab.Initialize();

		Assert.False(Options.GetOptionByType(MultiPlayerOptionsEnums.UseDragon).Locked);
	}

	[Fact]
	public void RowButtonsChangeTheOptionWithinItsRange()
	{
		BootGame();
		// Unlocked so that no row is locked.
		Profile.UnlockAllMaps();
		AppManager.Current.currentLevel = Level.Level2;
		MultiPlayerOptionsTab tab = CreateTab(MultiPlayerOptionsEnums.GameSpeed, MultiPlayerOptionsEnums.UseSuperWeapons);
		tab.Initialize();
		EngineDriver.Frame();
		MultiPlayerOptionItem speed = RowAt(tab, 0);
		MultiPlayerOptionItem weapons = RowAt(tab, 1);

		// Normal (1) to Fast (2), the top of the range, after which the raise button is disabled
		// and a second tap leaves 2.
		Tap(speed.RaiseValueButton);
		Assert.Equal("Fast", speed.ValueText.Text);
		Assert.Equal(UIButton.CONTROL_STATE.DISABLED, speed.RaiseValueButton.controlState);
		Tap(speed.RaiseValueButton);
		Assert.Equal(2, Options.GetOptionValue(MultiPlayerOptionsEnums.GameSpeed));

		// UseSuperWeapons starts on; tapping the toggle sets it to 0 and turns the toggle off.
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
		// EngineDriver calls this loader with the name of each scene loaded; only the Level12
		// scene gets a LoadLevelBasics object.
		EngineDriver.SceneLoader = scene =>
		{
			if (scene == Levels.GetLevelSceneName(Level.Level12))
			{
				new GameObject("Level Loader").AddComponent<LoadLevelBasics>();
			}
		};
		Application.LoadLevel(Levels.GetLevelSceneName(Level.Level12));
		// Within two frames the loader sets the current level and asks for the LevelBasics scene.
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
			// Each prefab's material is named after its level.
			prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Preview " + level };
			return new LevelPreview { level = level, levelPreviewPrefab = prefab };
		}).ToArray();
		Transform parent = new GameObject("Preview Holder").transform;

		previewer.ShowForLevel(Level.Level1, parent);
		previewer.ShowForLevel(Level.Level2, parent);
		// A frame lets a destroy of the first preview take effect, since Unity's Object.Destroy
		// acts at the end of a frame.
		EngineDriver.Frame();

		Transform shown = Assert.Single(parent.Cast<Transform>());
		// StartsWith because Unity names an instantiated copy with a (Clone) suffix.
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
		SceneParts.SceneManager(null);

		GameObject panel = new GameObject("Challenge Panel");
		ChallengeManager challenge = panel.AddComponent<ChallengeManager>();
		challenge.background = Add<PackedSprite>(panel.transform, "Background");
		challenge.timebarBg = Add<PackedSprite>(panel.transform, "Timebar");
		challenge.challengeIcon = Add<PackedSprite>(panel.transform, "Icon");
		challenge.countdown = Add<SpriteText>(panel.transform, "Countdown");
		challenge.panelAnchor = panel.AddComponent<ScreenAnchor>();
		challenge.panelAnimateItIn = panel.AddComponent<AnimateItIn>();
		// Below 25% of the time left, the countdown turns red.
		challenge.redTimeThresholdPercentage = 0.25f;
		EngineDriver.Frame();
		return challenge;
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
		// Level1 allows 300 s, shown as 05:00.
		Assert.Equal("05:00", challenge.countdown.Text);
		Assert.False(challenge.countdown.IsHidden());

		// 230 frames of 1 s leave 70 s, shown as 01:10; 70 / 300 ≈ 0.23 is under 0.25, so the text
		// is red.
		EngineDriver.RunFrames(230, 1f);
		Assert.Equal("01:10", challenge.countdown.Text);
		Assert.Equal(AutoSetTextColor.OutlineRed, challenge.countdown.color);
		Assert.Equal(0, failures);
		Assert.True(challenge.GetTimeLeftOnTimeChallenge() > 0);

		// 80 more seconds make 310 s in all, past the limit: the failure callback ran once, and
		// the time left is negative.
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
		// Stopped after 100 s with 200 left (03:20); the display and the failure stop with it.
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

		// Values are kept per player name, and the call without an amount adds 1, so Left ends
		// with 3 kills and Right with none.
		stats.IncreaseStatValue(GameStats.UnitsKilled, "Left");
		stats.IncreaseStatValue(GameStats.UnitsKilled, 2, "Left");
		stats.IncreaseStatValue(GameStats.ResourcesHarvested, 2.5f, "Right");
		// An unknown stat name is ignored: reading it gives the default -1, and it is not
		// announced, which leaves three notifications for four calls.
		stats.IncreaseStatValue("NoSuchStat", "Right");

		Assert.Equal(3, stats.GetStatIntValue(GameStats.UnitsKilled, -1, "Left"));
		Assert.Equal(0, stats.GetStatIntValue(GameStats.UnitsKilled, -1, "Right"));
		Assert.Equal(2.5f, stats.GetStatFloatValue(GameStats.ResourcesHarvested, -1f, "Right"));
		Assert.Equal(-1, stats.GetStatIntValue("NoSuchStat", -1, "Right"));
		Assert.Equal(3, announced);

		// Reset sets known stats to 0 rather than removing them, since the read gives 0 and not
		// the -1 default.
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

		// Interval 2 s; 50 frames of 0.1 s make 5 s, so ticks come at about 2 and 4 s.
		timer.InitializeResetAndStart(owner, 2f);
		EngineDriver.RunFrames(50, 0.1f);
		// Once stopped, the next 5 s add no ticks.
		timer.Stop();
		EngineDriver.RunFrames(50, 0.1f);

		Assert.Equal(2, ticks.Count);
		// The second tick reports about 4 s, the time since the start, not the 2 s since the first
		// tick.
		Assert.InRange(ticks[1], 3.9f, 4.2f);
	}

	[Fact]
	public void StopwatchLeavesOutPausedTime()
	{
		Stopwatch watch = new Stopwatch();
		watch.Start();
		EngineDriver.RunFrames(10, 0.5f);
		watch.Pause();
		// The time scale stays 0 after Resume, yet the last 2 frames still count: 5 s before the
		// pause plus 1 s after makes 6, so the 5 paused seconds are left out by Pause, not by the
		// scale.
		Time.timeScale = 0f;
		EngineDriver.RunFrames(10, 0.5f);
		watch.Resume();
		EngineDriver.RunFrames(2, 0.5f);
		watch.Stop();

		Assert.Equal(6f, watch.LastClockedTime, 3);
	}
}

// D. Challenge picker screen
public class ChallengePickerTests : BootedDataTest
{
	/// <summary>The Menu scene's screen manager with its main screen, and the challenge picker with
	/// its card prefab and one card position per mode, as the scene holds them.</summary>
	static ChallengeModeScreen CreateMenu()
	{
		Transform root = new GameObject("Menu").transform;
		// The menu root is inactive while its parts are wired, then activated so they start
		// complete.
		root.gameObject.SetActive(false);
		SceneParts.SceneManager(root);
		MenuScreenManager menu = Add<MenuScreenManager>(root, "Menu Screen Manager");
		menu.transitionUIBlocker = Add<BoxCollider>(root, "Blocker").transform;
		menu.woodBg = Add<PackedSprite>(root, "Wood").transform;
		menu.moneyBarAnimateItIn = Add<AnimateItIn>(root, "Money Bar");
		MainScreen main = menu.mainScreen = Add<MainScreen>(root, "Main Screen");
		Transform m = main.transform;
		main.singlePlayerButton = Add<UIActionBtn>(m, "Single");
		main.multiPlayerButton = Add<UIActionBtn>(m, "Multi");
		main.optionsButton = Add<UIActionBtn>(m, "Options");
		main.logoAnimate = Add<AnimateItIn>(m, "Logo");
		main.mainMenuBarAnimate = Add<AnimateItIn>(m, "Bar");
		main.facebookButtonFade = Add<FadeItIn>(m, "Facebook");
		main.twitterButtonFade = Add<FadeItIn>(m, "Twitter");
		main.gameCenterButtonFade = Add<FadeItIn>(m, "Game Center");
		main.leaderboardButtonFade = Add<FadeItIn>(m, "Leaderboards");
		main.achievementButtonFade = Add<FadeItIn>(m, "Achievements");
		main.everyplayButtonFade = Add<FadeItIn>(m, "Everyplay");

		GameObject card = EngineDriver.CreatePrefab("Challenge Card");
		ChallengeCard c = card.AddComponent<ChallengeCard>();
		c.colorFlareBg = Add<PackedSprite>(card.transform, "Flare");
		c.challengeShot = Add<PackedSprite>(card.transform, "Shot");
		c.leftWreath = Add<PackedSprite>(card.transform, "Left Wreath");
		c.rightWreath = Add<PackedSprite>(card.transform, "Right Wreath");
		c.challengeName = Add<CurvedText>(card.transform, "Name");
		c.challengeDescription = Add<SpriteText>(card.transform, "Description");
		c.selectChallengeModeButton = Add<UIActionBtn>(card.transform, "Select");
		ChallengeModeScreen picker = menu.challengeModeScreen = Add<ChallengeModeScreen>(root, "Challenge Screen");
		// x = 40 is the picker's resting position; when open it moves to endPosiiton, and when
		// closed it returns here.
		picker.transform.position = new Vector3(40f, 0f, 0f);
		picker.topAnimateIn = Add<AnimateItIn>(picker.transform, "Top");
		picker.bottomAnimateIn = Add<AnimateItIn>(picker.transform, "Bottom");
		UIActionBtn back = Add<UIActionBtn>(picker.transform, "Back");
		back.scriptWithMethodToInvoke = picker;
		back.methodToInvoke = "GoBack";
		picker.challengeCardPrefab = card;
		// One card position per mode, None, TimeChallenge and UnitChallenge, in that order, so
		// CardAt index 1 is the time card.
		picker.challengeCardPositions = new[] { ChallengeMode.None, ChallengeMode.TimeChallenge, ChallengeMode.UnitChallenge }
			.Select(mode => new ChallengeCardPosition { challengeMode = mode, position = Node(picker.transform, mode + " Position") }).ToArray();
		root.gameObject.SetActive(true);
		EngineDriver.RunFrames(2);
		return picker;
	}

	static ChallengeCard CardAt(ChallengeModeScreen picker, int index)
	{
		return picker.challengeCardPositions[index].position.GetComponentInChildren<ChallengeCard>();
	}

	static void Tap(UIButton button)
	{
		button.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
		// 30 frames for the screen transition to finish.
		EngineDriver.RunFrames(30);
	}

	[Fact]
	public void PickerShowsACardPerModeAndAPressReportsTheModeToTheLatestCallerAndGoesBack()
	{
		BootGame();
		AppManager.Current.currentLevel = Level.Level1;
		ChallengeModeScreen picker = CreateMenu();
		List<string> picked = new List<string>();
		// The first caller opens the screen and goes back, then the second opens it again; only
		// the latest callback is kept, so the press reports to the second alone.
		MenuScreenManager.Current.OpenChallengeModeScreen(mode => picked.Add("first " + mode));
		MenuScreenManager.Current.GoBackToPreviousMenuScreen(2);
		EngineDriver.RunFrames(30);
		MenuScreenManager.Current.OpenChallengeModeScreen(mode => picked.Add("second " + mode));
		EngineDriver.Frame();

		Assert.Equal(picker.endPosiiton, picker.transform.position);
		ChallengeCard time = CardAt(picker, 1);
		Assert.Single(picker.challengeCardPositions[1].position.GetComponentsInChildren<ChallengeCard>());
		// The card text uses Level1's 05:00 limit; the None card hides its left wreath.
		Assert.Equal("Time", time.challengeName.text);
		Assert.Equal("Win the battle within 05:00.", time.challengeDescription.Text);
		Assert.True(CardAt(picker, 0).leftWreath.IsHidden());

		Tap(time.selectChallengeModeButton);
		Assert.Equal(new[] { "second TimeChallenge" }, picked);
		// After a pick the screen goes back and returns to x = 40.
		Assert.Equal(new Vector3(40f, 0f, 0f), picker.transform.position);
	}

	[Fact]
	public void BackButtonTracksTheCloseAndGoesBack()
	{
		BootGame();
		ChallengeModeScreen picker = CreateMenu();
		// The callback fails the test if anything is picked; the Back button must only close.
		MenuScreenManager.Current.OpenChallengeModeScreen(mode => Assert.Fail("picked"));
		EngineDriver.Frame();

		Tap(picker.transform.Find("Back").GetComponent<UIActionBtn>());

		Assert.Equal(new Vector3(40f, 0f, 0f), picker.transform.position);
		// The close is sent to the server as a tracking request, which arrives over frames, so the
		// test waits for a body naming both the button and the screen.
		RunUntil(() => server.Tracked.Any(body => body.Contains("CloseButton") && body.Contains("ChallengeModeScreen")));
	}
}

// E. Statistics tab of the game-over screen
public class StatisticsTabTests : BootedDataTest
{
	[Fact]
	public void TabListsTheStatsOfTheBroughtUnitsWithAStarOnTheBetterSide()
	{
		BootGame();
		AppManager app = AppManager.Current;
		// Left brings Peasant and Footman, right Peasant and Archer; the tab lists one trained row
		// per brought type, each only once.
		app.LeftPlayerSelectedUnits = app.GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes(new[] { UnitType.Peasant, UnitType.Footman });
		app.RightPlayerSelectedUnits = app.GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes(new[] { UnitType.Peasant, UnitType.Archer });
		StatsManager stats = new GameObject("Stats").AddComponent<StatsManager>();
		stats.Initialize();
		stats.IncreaseStatValue(GameStats.UnitsKilled, 3, "Right");
		stats.IncreaseStatValue(GameStats.ResourcesHarvested, 12.9f, "Left");

		GameObject row = EngineDriver.CreatePrefab("Stat Row");
		StatisticsDisplayItem item = row.AddComponent<StatisticsDisplayItem>();
		item.background = Add<PackedSprite>(row.transform, "Background");
		item.statNameLabel = Add<SpriteText>(row.transform, "Name");
		item.leftPlayerStatisticValueLabel = Add<SpriteText>(row.transform, "Left");
		item.rightPlayerStatisticValueLabel = Add<SpriteText>(row.transform, "Right");
		item.bestResultLeftStar = Add<PackedSprite>(row.transform, "Left Star");
		item.bestResultRightStar = Add<PackedSprite>(row.transform, "Right Star");
		GameObject tabObject = new GameObject("Statistics Tab");
		StatisticsTab tab = tabObject.AddComponent<StatisticsTab>();
		tab.statsScrollList = tabObject.AddComponent<VirtualizedScrollList>();
		tab.statsScrollList.rowDisplayPrefab = row;
		tab.statsScrollList.scrollList = tabObject.AddComponent<UIScrollList>();
		EngineDriver.Frame();

		tab.Initialize();
		// Called twice, yet the list holds 7 rows, so a second Initialize adds none.
		tab.Initialize();
		EngineDriver.Frame();

		StatisticsDisplayItem[] rows = tabObject.GetComponentsInChildren<StatisticsDisplayItem>();
		// Kills and resources first, then the trained rows in Peasant, Footman, Archer order, then
		// the two super-weapon kill rows.
		Assert.Equal(new[] { "Units killed", "Resources gathered", "Peasants trained", "Footmen trained", "Archers trained", "Missile kills", "Ice Blast kills" },
			rows.Select(r => r.statNameLabel.Text));
		Assert.Equal(7, tab.statsScrollList.scrollList.Count);
		Assert.Equal("3", rows[0].rightPlayerStatisticValueLabel.Text);
		Assert.False(rows[0].bestResultRightStar.IsHidden());
		Assert.True(rows[0].bestResultLeftStar.IsHidden());
		// 12.9 gathered shows as 12, so the value is cut, not rounded; the better side gets the
		// star, and a 0 to 0 tie gets none.
		Assert.Equal("12", rows[1].leftPlayerStatisticValueLabel.Text);
		Assert.False(rows[1].bestResultLeftStar.IsHidden());
		Assert.True(rows[2].bestResultLeftStar.IsHidden() && rows[2].bestResultRightStar.IsHidden());
		// Row backgrounds alternate: shown on the first row, hidden on the second.
		Assert.False(rows[0].background.IsHidden());
		Assert.True(rows[1].background.IsHidden());
	}
}

// F. Terrain query
public class TerrainTests : EngineTest
{
	/// <summary>
	/// Tile ids used by the atlas groups and the layers below; -1 in a layer means no tile.
	/// </summary>
	const int Water = 1, Land = 2, Shore = 3, Bridge = 4, Lake = 5, LakeRest = 6;

	static TileMapAtlasTileGroup Group(TileLandscapeType type, params TileMapAtlasTile[] tiles)
	{
		return new TileMapAtlasTileGroup { landscapeType = type, tiles = tiles };
	}

	/// <summary>A level's tile map: 4 x 2 tiles of 6 x 8.4 world units; the top layer (hills) is
	/// checked before the ground layer.</summary>
	static TileLevelLandscapeMetadata CreateMap()
	{
		GameObject level = new GameObject("Tile Map");
		level.SetActive(false);
		TileMapAtlas atlas = level.AddComponent<TileMapAtlas>();
		// LakeRest is an extra id of the lake tile, so it counts as water too.
		atlas.tileGroups = new[]
		{
			Group(TileLandscapeType.Water, new TileMapAtlasTile { tileId = Water }, new TileMapAtlasTile { tileId = Lake, additionalTileIds = new[] { LakeRest } }),
			Group(TileLandscapeType.Regular, new TileMapAtlasTile { tileId = Land }),
			Group(TileLandscapeType.RegularPartiallyWater, new TileMapAtlasTile { tileId = Shore }),
			Group(TileLandscapeType.RegularPartiallyTransparent, new TileMapAtlasTile { tileId = Bridge })
		};
		TileLayer hills = level.AddComponent<TileLayer>();
		hills.layerSize = new Vector2(4f, 2f);
		// Eight ids per layer, row 0 first: index = row * 4 + column. The tests read x = -9, -3, 3
		// and 9 as columns 0 to 3, and z = -4 and 4 as rows 0 and 1.
		hills.tileIds = new[] { Bridge, Bridge, Shore, -1, -1, -1, -1, -1 };
		TileLayer ground = level.AddComponent<TileLayer>();
		ground.layerSize = new Vector2(4f, 2f);
		// Ground row 0: water, land, land, none; row 1: lake, lake rest, land, land.
		ground.tileIds = new[] { Water, Land, Land, -1, Lake, LakeRest, Land, Land };
		TileLevelLandscapeMetadata map = level.AddComponent<TileLevelLandscapeMetadata>();
		// Hills come first in tileLayers, the order in which layers are checked.
		map.tileLayers = new[] { hills, ground };
		map.tileMapAtlas = atlas;
		// Activated once wired; the test then reaches the map through
		// TileLevelLandscapeMetadata.Current.
		level.SetActive(true);
		return map;
	}

	[Fact]
	public void WaterIsFoundThroughTheLayersFromTheTileGroups()
	{
		CreateMap();
		TileLevelLandscapeMetadata map = TileLevelLandscapeMetadata.Current;

		// Row 1 (z > 0): a lake tile and its second slot, then land.
		Assert.True(map.IsWaterAtWorldPosition(-9f, 4f));
		Assert.True(map.IsWaterAtWorldPosition(-3f, 4f));
		Assert.False(map.IsWaterAtWorldPosition(3f, 4f));
		// Row 0: a bridge over water shows the water below only when partial water counts.
		Assert.True(map.IsWaterAtWorldPosition(-9f, -4f));
		Assert.False(map.IsWaterAtWorldPosition(-9f, -4f, false));
		// Bridge over land: dry either way.
		Assert.False(map.IsWaterAtWorldPosition(-3f, -4f));
		// A shore tile on the hills decides before the land below it.
		Assert.True(map.IsWaterAtWorldPosition(3f, -4f));
		Assert.False(map.IsWaterAtWorldPosition(3f, -4f, false));
		// No tile on any layer is dry.
		Assert.False(map.IsWaterAtWorldPosition(9f, -4f));
		// At a bridge tile the top layer's landscape type is returned.
		Assert.Equal(TileLandscapeType.RegularPartiallyTransparent, map.GetLandscapeTypeAtWorldPosition(-3f, -4f));
	}
}
