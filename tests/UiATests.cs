/*
 * Drives the game's menu, HUD, result-screen, tutorial and missile UI through xUnit tests, with
 * the engine advanced one frame at a time. Each test boots the game server and the Init scene,
 * builds the scene objects it needs in code, runs frames with EngineDriver, and then checks
 * positions, labels, animation names, callbacks and logged errors. UiATest holds the boot,
 * object-making, tap and reflection helpers. UiAParts fills prefab-like parts by reflection and
 * builds the HUD, notice and missile parts that the GameTest-based classes share. Parts are
 * usually built under an inactive object, activated, and given one frame. Input lists are cleared
 * right after the frame that reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static UiAParts;

/// <summary>Shared setup of the uiA tests: the game server, scene objects and a tap.</summary>
public abstract class UiATest : GameServerTest
{
	/// <summary>
	/// Starts the shared game server first, because the Init boot is handed that server; returns
	/// whatever Boot yields for it.
	/// </summary>
	protected GameObject BootInit()
	{
		server.Start();
		return Boot(server);
	}

	/// <summary>A scene object carrying a component, under a parent if given.</summary>
	protected static T Make<T>(string name, Transform parent = null) where T : Component
	{
		// Unlike SceneParts.Node, which keeps the world place, this resets the local position
		// after parenting, so the new object sits on its parent's origin; with no parent it stays
		// at the world origin.
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Sends a single TAP pointer event straight into the control's input handler, without running
	/// a frame. Inside UiATest and its subclasses this member hides the imported UiAParts.Tap, so a
	/// test that needs the effects of the tap on the next frame must call EngineDriver.Frame
	/// itself.
	/// </summary>
	protected static void Tap(AutoSpriteControlBase button)
	{
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		button.OnInput(ref ptr);
	}

	// A level scene's screen set-up (the IglooSceneManager and its cameras), after the Init boot.
	protected void BootToLevelScene()
	{
		// The Init boot has to run first so that the app-wide singletons exist before the level's
		// scene manager is made.
		BootInit();
		Transform root = new GameObject("Level").transform;
		// The root stays inactive while the scene manager and both cameras are added, so they all
		// wake together once the root is switched on; the frame that follows lets them run their
		// start-up.
		root.gameObject.SetActive(false);
		SceneParts.SceneManager(root);
		root.gameObject.SetActive(true);
		EngineDriver.Frame();
	}

	/// <summary>
	/// Looks up public or non-public instance fields on the target's own runtime type, so private
	/// fields declared only on a base type are not found. A misspelt name makes GetField return
	/// null, and the call then fails with a null reference.
	/// </summary>
	protected static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	/// <summary>
	/// Turns seconds into frames at 60 per second and adds one extra frame so that a timer ending
	/// exactly on the boundary has passed; for example, 0.5 s gives CeilToInt(30) + 1 = 31 frames.
	/// </summary>
	protected static void RunSeconds(float seconds)
	{
		EngineDriver.RunFrames(Mathf.CeilToInt(seconds * 60f) + 1);
	}
}

// ---------- App and session (AppManager, GameBribetiaManager) ----------

public class UiAAppTests : UiATest
{
	/// <summary>
	/// GoToMenu must record the level it left, request the Menu scene and put Time.timeScale back
	/// to 1 at once; GoToLevel only shows its scene after a frame.
	/// </summary>
	[Fact]
	public void NavigationLoadsMenuAndLevelScenesAndResetsTime()
	{
		BootInit();
		AppManager app = AppManager.Current;
		app.currentLevel = Level.Level3;
		// A slowed time scale is set first so the reset to 1 can be seen.
		Time.timeScale = 0.25f;
		app.GoToMenu();
		Assert.Equal("Menu", EngineDriver.LastRequestedScene);
		Assert.Equal(Level.Level3, app.menuLoadedFromLevel);
		Assert.Equal(1f, Time.timeScale);
		// After the level loads, the same AppManager must still be Current, so it outlives scene
		// changes.
		app.GoToLevel(Level.Level7);
		EngineDriver.Frame();
		Assert.Equal("Level7", Application.loadedLevelName);
		Assert.Same(app, AppManager.Current);
	}

	/// <summary>
	/// The input order Knight, Peasant, Archer is deliberately unsorted, so the check only passes
	/// if the setter or the builder reorders the list.
	/// </summary>
	[Fact]
	public void SelectedUnitsAreSortedBySettingsIndex()
	{
		BootInit();
		AppManager app = AppManager.Current;
		app.LeftPlayerSelectedUnits = app.GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes(new[] { UnitType.Knight, UnitType.Peasant, UnitType.Archer });
		CRGameOfflineSettings settings = CRGameSettingsManager.Current.offlineGameSettings;
		// Maps each selected unit to its settings sort index. The next line compares this array
		// with a sorted copy of itself, which holds only when the indices never decrease.
		int[] order = app.LeftPlayerSelectedUnits.Select(u => settings.GetUnitSortIndex(u.unitType)).ToArray();
		Assert.Equal(order.OrderBy(i => i), order);
		Assert.True(app.IsUnitSelected(UnitType.Archer, app.LeftPlayerSelectedUnits));
	}

	/// <summary>
	/// In single-player mode the random roster must start with the Peasant, followed by exactly the
	/// units the boot profile owns.
	/// </summary>
	[Fact]
	public void RandomRosterIsPeasantPlusOnlyUnitsTheProfileOwns()
	{
		BootInit();
		AppManager app = AppManager.Current;
		app.activeGameSessionMode = GameSessionMode.SinglePlayer;
		List<SelectedUnit> roster = app.GetRandomRosterFromAvailableUnits();
		Assert.Equal(UnitType.Peasant, roster[0].unitType);
		// The units after the Peasant are sorted by name, so the check does not depend on the
		// random order they were drawn in.
		Assert.Equal(new[] { UnitType.Archer, UnitType.Footman, UnitType.Knight }, roster.Skip(1).Select(u => u.unitType).OrderBy(t => t.ToString()));
		// GetSortedRoster is expected to give the unit names in alphabetical order, joined by
		// commas.
		Assert.Equal("Archer,Footman,Knight,Peasant", app.GetSortedRoster(roster));
		// Counts distinct unit types in the roster drawn from all units, which must come to five.
		Assert.Equal(5, app.GetRandomRosterFromAllUnits(false).Select(u => u.unitType).Distinct().Count());
	}

	[Fact]
	public void ReviewIsAskedAfterTheSetNumberOfTries()
	{
		BootInit();
		AppManager app = AppManager.Current;
		// With the threshold at 3, the first two calls are expected to return false and the third
		// true; the counter belongs to the app, so an earlier call in the same test would shift
		// this.
		app.askForReview.askAfterNumberOfTimes = 3;
		Assert.False(app.TryToShowAskForReview());
		Assert.False(app.TryToShowAskForReview());
		Assert.True(app.TryToShowAskForReview());
	}
}

// ---------- Menu scene (MenuScreenManager and its screens) ----------

public class UiAMenuTests : UiATest
{
	/// <summary>
	/// These fields are set by CreateMenuScene when the engine loads the Menu scene, so they stay
	/// null until BootToMenu or GoToMenu has run.
	/// </summary>
	MenuScreenManager _menu;
	MainScreen _main;
	MsgBoxScreen _msgBox;
	LoadingScreen _loading;
	WorldMapScreen _map;

	/// <summary>
	/// Builds an AnimateItIn that slides in from the given side, with a 2 by 1 sprite child for it
	/// to move and measure.
	/// </summary>
	static AnimateItIn Slide(string name, Transform parent, AnimateFromDirection from)
	{
		AnimateItIn a = Make<AnimateItIn>(name, parent);
		a.moveInFrom = from;
		Make<PackedSprite>(name + " Sprite", a.transform).Setup(2f, 1f);
		return a;
	}

	/// <summary>
	/// Every menu screen starts off screen at x 40 with its end position at the origin, so the
	/// tests read x 0 as shown and x 40 as hidden. The field name endPosiiton is spelt as the
	/// component declares it.
	/// </summary>
	static T Screen<T>(string name, Transform parent) where T : MenuScreen
	{
		T screen = Make<T>(name, parent);
		screen.transform.position = new Vector3(40f, 0f, 0f);
		screen.endPosiiton = Vector3.zero;
		return screen;
	}

	// The Menu scene as it holds the manager and the screens this area owns (the other screens
	// stay empty: their jobs are tested elsewhere).
	void CreateMenuScene(string scene)
	{
		// Set as EngineDriver.SceneLoader, this is called for every requested scene name and only
		// builds for Menu; other scenes load empty.
		if (scene != "Menu")
		{
			return;
		}
		Transform root = new GameObject("Menu").transform;
		// The whole menu is built under an inactive root and switched on at the end, so every
		// screen wakes with all its references already set.
		root.gameObject.SetActive(false);
		SceneParts.SceneManager(root);

		AnimateItIn moneyBar = Slide("Money Bar", root, AnimateFromDirection.Top);
		_menu = Make<MenuScreenManager>("Menu Screen Manager", root);
		_menu.moneyBarAnimateItIn = moneyBar;
		// The wood background and the transition blocker only need to be plain transforms under
		// the root; the blocker's position is read by a later test.
		_menu.woodBg = new GameObject("Wood").transform;
		_menu.woodBg.parent = root;
		_menu.transitionUIBlocker = new GameObject("Blocker").transform;
		_menu.transitionUIBlocker.parent = root;

		_main = _menu.mainScreen = Screen<MainScreen>("Main Screen", root);
		_main.singlePlayerButton = Make<UIActionBtn>("Single", _main.transform);
		_main.multiPlayerButton = Make<UIActionBtn>("Multi", _main.transform);
		_main.optionsButton = Make<UIActionBtn>("Options", _main.transform);
		_main.logoAnimate = Slide("Logo", _main.transform, AnimateFromDirection.Top);
		_main.mainMenuBarAnimate = Slide("Bar", _main.transform, AnimateFromDirection.Bottom);
		LogoAnimation logo = _main.logoTowerAnimation = Make<LogoAnimation>("Towers", _main.transform);
		logo.delayBetweenTowers = 0.2f;
		// Each side gets a move target at x -3 or 3 (z 1), a hide position at z -8 and a shake
		// sprite under the move object. The three go into private LogoAnimation fields whose names
		// are the side followed by a fixed suffix, for example leftTowerMoveObj.
		foreach (string side in new[] { "left", "right" })
		{
			Transform move = new GameObject(side + "Move").transform;
			move.parent = logo.transform;
			move.localPosition = new Vector3(side == "left" ? -3f : 3f, 0f, 1f);
			Transform hide = new GameObject(side + "Hide").transform;
			hide.parent = logo.transform;
			hide.localPosition = new Vector3(0f, 0f, -8f);
			Transform shake = Make<PackedSprite>(side + "Shake", move).transform;
			SetField(logo, side + "TowerMoveObj", move);
			SetField(logo, side + "TowerHidePosition", hide);
			SetField(logo, side + "TowerShakeSprite", shake);
		}
		// Each name in the list, followed by ButtonFade, names a private MainScreen field. Each
		// gets a FadeItIn with a sprite to fade.
		foreach (string fade in new[] { "facebook", "twitter", "gameCenter", "leaderboard", "achievement", "everyplay" })
		{
			FadeItIn f = Make<FadeItIn>(fade, _main.transform);
			Make<PackedSprite>(fade + " Sprite", f.transform);
			SetField(_main, fade + "ButtonFade", f);
		}

		// The message box gets its three labels, its OK and close buttons and a slide-in box,
		// which are the parts ShowMsgBox and its dismissal use in these tests.
		_msgBox = _menu.msgBoxScreen = Screen<MsgBoxScreen>("MsgBox", root);
		_msgBox.textLabel = Make<SpriteText>("Text", _msgBox.transform);
		_msgBox.titleLabel = Make<SpriteText>("Title", _msgBox.transform);
		_msgBox.buttonTextLabel = Make<SpriteText>("ButtonText", _msgBox.transform);
		_msgBox.okButton = Make<UIActionBtn>("OK", _msgBox.transform);
		_msgBox.closeButton = Make<UIButton>("Close", _msgBox.transform);
		_msgBox.animateItIn = Slide("Box", _msgBox.transform, AnimateFromDirection.Top);

		// The loading screen's four edge slides, its tip slide and its tip label are the parts the
		// tutorial-start test watches.
		_loading = _menu.loadingLevelScreen = Screen<LoadingScreen>("Loading", root);
		_loading.topAnimateIn = Slide("Top", _loading.transform, AnimateFromDirection.Top);
		_loading.bottomAnimateIn = Slide("Bottom", _loading.transform, AnimateFromDirection.Bottom);
		_loading.leftAnimateIn = Slide("Left", _loading.transform, AnimateFromDirection.Left);
		_loading.rightAnimateIn = Slide("Right", _loading.transform, AnimateFromDirection.Right);
		_loading.tipTextbottomAnimateIn = Slide("Tip", _loading.transform, AnimateFromDirection.Bottom);
		_loading.tipText = Make<SpriteText>("TipText", _loading.transform);

		// The world-map item prefab needs a list container plus empty banner placeholder lists, so
		// building the map's list does not meet null collections.
		_map = _menu.worldMapScreen = Screen<WorldMapScreen>("World Map", root);
		_map.mapScrollList = Make<UIScrollList>("Scroll", _map.transform);
		_map.backButton = Make<UIButton>("Back", _map.transform);
		_map.leaderboardsButton = Make<UIButton>("Leaderboards", _map.transform);
		_map.scrollListPaddingsAtEnd = new DeviceModifier[0];
		_map.worldMapPrefab = EngineDriver.CreatePrefab("World Map Item");
		_map.worldMapPrefab.AddComponent<UIListItemContainer>();
		WorldMapListContainer container = _map.worldMapPrefab.AddComponent<WorldMapListContainer>();
		container.worldMapPart1BannerPlaceholders = new List<WorldMapLevelBannerPlaceholder>();
		container.worldMapPart2BannerPlaceholders = new List<WorldMapLevelBannerPlaceholder>();
		root.gameObject.SetActive(true);
	}

	/// <summary>
	/// The loader must be set before BootInit, because the boot's own request for the Menu scene is
	/// what builds it.
	/// </summary>
	void BootToMenu(Level fromLevel = Level.None)
	{
		EngineDriver.SceneLoader = CreateMenuScene;
		BootInit();
		// Coming back from a level goes through GoToMenu, which requests Menu again and so runs
		// CreateMenuScene a second time; the frame lets the load happen before the one second of
		// settling.
		if (fromLevel != Level.None)
		{
			AppManager.Current.currentLevel = fromLevel;
			AppManager.Current.GoToMenu();
			EngineDriver.Frame();
		}
		RunSeconds(1f);
	}

	/// <summary>
	/// After a cold start the main screen must have reached the origin, menu music must be playing,
	/// game services must report signed in, the money bar must rest at its start position, and no
	/// errors may have been logged.
	/// </summary>
	[Fact]
	public void ColdStartShowsTheMainScreenAndMenuMusic()
	{
		BootToMenu();
		Assert.Equal(Vector3.zero, _main.transform.position);
		Assert.True(MusicManager.Current.IsPlayingMenuMusic());
		Assert.True(GameServicesManager.Current.IsAuthenticated());
		Assert.Equal(_menu.moneyBarAnimateItIn.StartLocalPosition, _menu.moneyBarAnimateItIn.transform.localPosition);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void ComingBackFromALevelOpensTheWorldMapOfThatMode()
	{
		// Built by hand instead of through BootToMenu, so the session mode and the level can be
		// set before GoToMenu.
		EngineDriver.SceneLoader = CreateMenuScene;
		BootInit();
		AppManager.Current.activeGameSessionMode = GameSessionMode.MultiPlayer;
		AppManager.Current.currentLevel = Level.Level4;
		AppManager.Current.GoToMenu();
		RunSeconds(1f);
		// A return from a level in multiplayer mode must open the world map and leave the main
		// screen off at x 40, keeping the multiplayer mode.
		Assert.Equal(Vector3.zero, _map.transform.position);
		Assert.Equal(new Vector3(40f, 0f, 0f), _main.transform.position);
		Assert.Equal(GameSessionMode.MultiPlayer, AppManager.Current.activeGameSessionMode);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void MainScreenPlaysItsIntroAndItsButtonsOpenTheMaps()
	{
		BootToMenu();
		AnimateItIn logo = _main.logoAnimate;
		// Waits for the logo's slide-in plus 2.5 s for the tower intro. The left tower mover is
		// then expected back at the (-3, 0, 1) place it was given in CreateMenuScene.
		RunSeconds(logo.animateInDuration + 2.5f);
		Assert.Equal(Vector3.zero, logo.transform.localPosition);
		Assert.Equal(new Vector3(-3f, 0f, 1f), _main.logoTowerAnimation.transform.Find("leftMove").localPosition);
		// This Tap runs no frame, so the mode change and the map and main screen positions must
		// already hold right after the tap.
		Tap(_main.singlePlayerButton);
		Assert.Equal(GameSessionMode.SinglePlayer, AppManager.Current.activeGameSessionMode);
		Assert.Equal(Vector3.zero, _map.transform.position);
		Assert.Equal(new Vector3(40f, 0f, 0f), _main.transform.position);
	}

	[Fact]
	public void MsgBoxRunsItsCallbackAndBackRestoresTheScreenBelow()
	{
		BootToMenu();
		int done = 0;
		// The 2 is a screen depth; the later back call uses the same depth to dismiss the box.
		_menu.ShowMsgBox("Title", "Text", 2, () => done++);
		RunSeconds(0.5f);
		Assert.Equal("Title", _msgBox.titleLabel.Text);
		Assert.Equal(Vector3.zero, _msgBox.transform.position);
		// The OK button must run the callback once at the moment of the tap, before any frame. The
		// box then slides back to x 40 and the main screen below returns to the origin.
		Tap(_msgBox.okButton);
		Assert.Equal(1, done);
		RunSeconds(0.5f);
		Assert.Equal(new Vector3(40f, 0f, 0f), _msgBox.transform.position);
		Assert.Equal(Vector3.zero, _main.transform.position);
	}

	/// <summary>
	/// One frame with Escape in the key-up list is a single back press; the list is cleared at once
	/// so later frames do not see it again.
	/// </summary>
	static void PressBack()
	{
		Input.keysUp.Add(KeyCode.Escape);
		EngineDriver.Frame();
		Input.keysUp.Clear();
	}

	[Fact]
	public void EscapePopsTheDeepestScreen()
	{
		BootToMenu();
		// Two screens are stacked: the world map, then a message box above it.
		_menu.OpenSinglePlayerWorldMap();
		_menu.ShowMsgBox("T", "X", 2);
		RunSeconds(0.5f);
		// The first back press must close only the box and leave the map shown; the second one
		// returns to the main screen.
		PressBack();
		RunSeconds(0.5f);
		Assert.Equal(new Vector3(40f, 0f, 0f), _msgBox.transform.position);
		Assert.Equal(Vector3.zero, _map.transform.position);
		PressBack();
		RunSeconds(0.5f);
		Assert.Equal(Vector3.zero, _main.transform.position);
	}

	[Fact]
	public void BackFromTheMapReturnsToTheMainScreenWhichBackThenKeeps()
	{
		BootToMenu();
		// After opening the map, one back press must bring back the main screen, and a second
		// press with nothing above the main screen must leave it shown.
		Tap(_main.singlePlayerButton);
		PressBack();
		RunSeconds(0.5f);
		Assert.Equal(Vector3.zero, _main.transform.position);
		PressBack();
		RunSeconds(0.5f);
		Assert.Equal(Vector3.zero, _main.transform.position);
	}

	[Fact]
	public void MsgBoxCallbackDismissedWithBackDoesNotFireOnTheNextBox()
	{
		BootToMenu();
		int done = 0;
		_menu.ShowMsgBox("First", "Text", 2, () => done++);
		RunSeconds(0.5f);
		// The first box, whose callback was never run, is closed by a back call at its depth. The
		// second box is given no callback, so a tap on its OK must not run the first one's.
		_menu.GoBackToPreviousMenuScreen(2);
		RunSeconds(0.5f);
		_menu.ShowMsgBox("Second", "Text", 2);
		RunSeconds(0.5f);
		Tap(_msgBox.okButton);
		Assert.Equal(0, done);
	}

	[Fact]
	public void BackOnADepthWithNoScreenOpenLeavesTheMenuUnblocked()
	{
		BootToMenu();
		// No screen is open at depth 2. The test expects the blocker to end up at x 30, the place
		// this test reads as the menu left unblocked.
		_menu.GoBackToPreviousMenuScreen(2);
		Assert.Equal(new Vector3(30f, 0f, 0f), _menu.transitionUIBlocker.position);
	}

	[Fact]
	public void TutorialStartSetsTheMatchShowsATipAndLoadsLevel1()
	{
		BootToMenu();
		// StartTutorial must set up the match at once: red on the left, blue on the right, four
		// units for the right player, and the flag that clears tutorial progress.
		_menu.StartTutorial();
		AppManager app = AppManager.Current;
		Assert.Equal(PlayerColor.Red, app.leftPlayerColor);
		Assert.Equal(PlayerColor.Blue, app.rightPlayerColor);
		Assert.Equal(4, app.RightPlayerSelectedUnits.Count);
		Assert.True(app.clearTutorialProgress);
		// After 0.2 s the loading screen must be shown with a tip. After twice the bottom slide's
		// duration, the Level1 scene must have been requested.
		RunSeconds(0.2f);
		Assert.Equal(Vector3.zero, _loading.transform.position);
		Assert.False(string.IsNullOrEmpty(_loading.tipText.Text));
		RunSeconds(_loading.bottomAnimateIn.animateInDuration * 2);
		Assert.Equal("Level1", EngineDriver.LastRequestedScene);
	}

	[Fact]
	public void LinkButtonsOpenTheSitesByMethodName()
	{
		BootToMenu();
		// A free-standing button wired by method name to the menu manager. The frame after the tap
		// lets the opened link be recorded, and exactly one expected address must have been
		// opened.
		UIActionBtn facebook = Make<UIActionBtn>("Facebook Link");
		facebook.scriptWithMethodToInvoke = _menu;
		facebook.methodToInvoke = "GoToFacebookSite";
		Tap(facebook);
		EngineDriver.Frame();
		Assert.Equal(new[] { "http://www.facebook.com/000000000000000" }, EngineDriver.OpenedUrls);
	}
}

// ---------- In-match HUD and feedback ----------

public class UiAHudTests : UiATest
{
	/// <summary>
	/// The player object is left inactive so it does not wake; its private side and colour fields
	/// are set by reflection instead.
	/// </summary>
	static Player MakePlayer(PlayerSide side, PlayerColor color)
	{
		GameObject go = new GameObject("Player");
		go.SetActive(false);
		Player player = go.AddComponent<Player>();
		SetField(player, "_playerSide", side);
		SetField(player, "_playerColor", color);
		return player;
	}

	/// <summary>
	/// Builds a unit action button under a menu bar, with the button at local x 2 and its clickable
	/// part at local x 1, so the clickable part sits at world x 3. It adds every sprite, label,
	/// blocker and pie-chart cooldown part the button uses.
	/// </summary>
	HudActionButton MakeActionButton(out MenuBar bar)
	{
		bar = Make<MenuBar>("Unit Menu Bar");
		HudActionButton button = Make<HudActionButton>("Action Button", bar.transform);
		button.transform.localPosition = new Vector3(2f, 0f, 0f);
		button.actionButton = Make<UIActionBtn>("Button", button.transform);
		button.actionButton.transform.localPosition = new Vector3(1f, 0f, 0f);
		button.buttonFrame = Make<PackedSprite>("Frame", button.transform);
		button.buttonIcon = Make<PackedSprite>("Icon", button.actionButton.transform);
		// Both icon animations the later checks read back by name are requested once here, before
		// the button uses them.
		foreach (string anim in new[] { "KnightRed", "KnightRedDisabled" })
		{
			button.buttonIcon.GetAnim(anim);
		}
		button.maxedOut = Make<PackedSprite>("Maxed", button.transform);
		button.outOfOrder = Make<PackedSprite>("OutOfOrder", button.transform);
		button.costLabel = Make<SpriteText>("Cost", button.transform);
		button.countLabel = Make<SpriteText>("Count", button.transform);
		button.uiBlocker = Make<BoxCollider>("Blocker", button.transform);
		// The cooldown indicator needs a mesh filter, a mesh renderer and a pie-chart mesh on the
		// same object; the test reads the renderer's enabled flag.
		GameObject cooldown = new GameObject("Cooldown");
		cooldown.transform.parent = button.transform;
		cooldown.AddComponent<MeshFilter>();
		cooldown.AddComponent<MeshRenderer>();
		cooldown.AddComponent<PiechartMesh>();
		button.cooldownIndicator = cooldown.AddComponent<CooldownIndicator>();
		return button;
	}

	[Fact]
	public void ActionButtonRaisesClickedOnlyWhenReadyAndMirrorsForTheLeftPlayer()
	{
		BootToLevelScene();
		HudActionButton button = MakeActionButton(out MenuBar bar);
		EngineDriver.Frame();
		// The frame before Initialize lets the button and its bar run their start-up.
		button.Initialize(MakePlayer(PlayerSide.Left, PlayerColor.Red), UnitType.Knight, bar);
		int clicks = 0;
		button.Clicked += b => clicks++;
		// For the left player the button is expected to mirror: the clickable part moves from
		// world x 3 to -3, and the icon's x scale becomes -1.
		Assert.Equal(new Vector3(-3f, 0f, 0f), button.actionButton.transform.position);
		Assert.Equal(-1f, button.buttonIcon.transform.localScale.x);
		// In the Ready state a tap must raise Clicked and show the normal icon.
		button.SetButtonState(HudActionButtonState.Ready);
		Tap(button.actionButton);
		Assert.Equal(1, clicks);
		Assert.Equal("KnightRed", button.buttonIcon.GetCurAnim().name);
		// Locking with MaxedOut must win over a later Ready state. The tap is ignored, the icon
		// switches to the disabled animation, the maxed-out sprite shows and the blocker collider
		// turns on.
		button.SetLocked(HudActionButtonState.MaxedOut);
		button.SetButtonState(HudActionButtonState.Ready);
		Tap(button.actionButton);
		Assert.Equal(1, clicks);
		Assert.Equal("KnightRedDisabled", button.buttonIcon.GetCurAnim().name);
		Assert.False(button.maxedOut.IsHidden());
		Assert.True(button.uiBlocker.enabled);
	}

	[Fact]
	public void CooldownIndicatorHidesWhenTheCooldownEnds()
	{
		BootToLevelScene();
		HudActionButton button = MakeActionButton(out MenuBar bar);
		EngineDriver.Frame();
		MeshRenderer pie = button.cooldownIndicator.GetComponent<MeshRenderer>();
		// A positive cooldown shows the pie, and a cooldown of 0 hides it; the third call checks
		// that the pie can be shown again after hiding.
		button.SetCooldown(0.5f);
		Assert.True(pie.enabled);
		button.SetCooldown(0f);
		Assert.False(pie.enabled);
		button.SetCooldown(0.8f);
		Assert.True(pie.enabled);
	}

	[Fact]
	public void BottomButtonDispatchesByStateThroughItsInspectorMethod()
	{
		BootToLevelScene();
		MenuBar bar = Make<MenuBar>("Menu Bar");
		HudBottomButton bottom = Make<HudBottomButton>("Bottom", bar.transform);
		bottom.bottomButton = Make<UIActionBtn>("Button", bottom.transform);
		// The button calls BottomButtonPressed by name on the bottom button itself, as the scene
		// wires it. Each tap is followed by a frame so the named call can take effect.
		bottom.bottomButton.scriptWithMethodToInvoke = bottom;
		bottom.bottomButton.methodToInvoke = "BottomButtonPressed";
		bottom.buttonFrame = Make<PackedSprite>("Frame", bottom.bottomButton.transform);
		bottom.buttonIcon = Make<PackedSprite>("Icon", bottom.bottomButton.transform);
		EngineDriver.Frame();
		bottom.Initialize(PlayerColor.Blue, PlayerSide.Right, bar);
		int clicked = 0, aborted = 0;
		bottom.Clicked += () => clicked++;
		bottom.AbortClicked += () => aborted++;
		// The Normal state sends a tap to Clicked. While locked as Abort, a tap goes to
		// AbortClicked even though the state is set to Disabled. Once unlocked into Disabled, a
		// tap raises neither event, so the counts stay at one each.
		bottom.SetButtonState(HudBottomButtonStates.Normal);
		Tap(bottom.bottomButton);
		EngineDriver.Frame();
		bottom.SetLocked(HudBottomButtonStates.Abort);
		bottom.SetButtonState(HudBottomButtonStates.Disabled);
		Tap(bottom.bottomButton);
		EngineDriver.Frame();
		Assert.Equal((1, 1), (clicked, aborted));
		bottom.SetUnlocked(HudBottomButtonStates.Disabled);
		Tap(bottom.bottomButton);
		EngineDriver.Frame();
		Assert.Equal((1, 1), (clicked, aborted));
	}

	/// <summary>
	/// Builds a notice manager that has one tutorial-position notice showing at most maxShown
	/// messages at once. The manager object stays inactive until the notice and its nine-grid are
	/// wired, then gets a frame before Initialize.
	/// </summary>
	GameNoticeManager MakeNotices(int maxShown)
	{
		GameObject go = new GameObject("Notices");
		go.SetActive(false);
		GameNoticeManager manager = go.AddComponent<GameNoticeManager>();
		GameNotice notice = Make<GameNotice>("Tutorial Notice", go.transform);
		notice.spriteText = Make<SpriteText>("Text", notice.transform);
		notice.nineGrid = Make<NineGrid>("Box", notice.transform);
		// These nine names are NineGrid's private piece fields; each piece is a 0.5 by 0.5 sprite.
		foreach (string piece in new[] { "upperLeft", "upper", "upperRight", "right", "lowerRight", "lower", "lowerLeft", "left", "middle" })
		{
			PackedSprite sprite = Make<PackedSprite>(piece, notice.nineGrid.transform);
			sprite.Setup(0.5f, 0.5f);
			SetField(notice.nineGrid, piece, sprite);
		}
		manager.gameNoticeSetups = new[]
		{
			new GameNoticeSetup
			{
				gameNotice = notice, gameNoticePosition = GameNoticeManager.GameNoticePosition.Tutorial,
				animateItIn = notice.gameObject.AddComponent<AnimateItIn>(), moveInFrom = AnimateFromDirection.Top,
				nineGridGrowRelativePosition = ScreenAnchorPosition.UpperLeft, maxMessagesShownAtATime = maxShown
			}
		};
		go.SetActive(true);
		EngineDriver.Frame();
		manager.Initialize();
		return manager;
	}

	[Fact]
	public void NoticesShowInQueueOrderForTheirDurationThenSlideOut()
	{
		BootToLevelScene();
		GameNoticeManager manager = MakeNotices(1);
		GameNotice notice = manager.gameNoticeSetups[0].gameNotice;
		AnimateItIn slide = manager.gameNoticeSetups[0].animateItIn;
		// With room for one message, the second notice must wait in the queue until the first
		// one's second has passed.
		manager.AddMessage("First", 1f, GameNoticeManager.GameNoticePosition.Tutorial);
		manager.AddMessage("Second", 1f, GameNoticeManager.GameNoticePosition.Tutorial);
		RunSeconds(0.5f);
		Assert.Equal("First", notice.spriteText.Text);
		Assert.Equal(Vector3.zero, notice.transform.localPosition);
		// The box is expected to be 0.8 wider than the text's measured width, within four
		// decimals.
		Assert.Equal(notice.spriteText.BottomRight.x - notice.spriteText.TopLeft.x + 0.8f, notice.nineGrid.width, 4);
		// At 1.2 s the first message's 1 s has run out and the second one shows. At 2.7 s both are
		// done, the text is empty and the notice is back at its slide's start position.
		RunSeconds(0.7f);
		Assert.Equal("Second", notice.spriteText.Text);
		RunSeconds(1.5f);
		Assert.Equal(string.Empty, notice.spriteText.Text);
		Assert.Equal(slide.StartLocalPosition, notice.transform.localPosition);
	}

	[Fact]
	public void NineGridStretchesTheSidesBetweenTopAndBottomCorners()
	{
		BootToLevelScene();
		NineGrid grid = Make<NineGrid>("Grid");
		grid.width = 4f;
		grid.height = 4f;
		// The top and middle pieces are 0.5 tall and the three lower pieces are 1 tall. In a grid
		// 4 high, the middle row is 4 - 0.5 - 1 = 2.5 tall, which is what the middle and left
		// pieces must show after a frame.
		foreach (string piece in new[] { "upperLeft", "upper", "upperRight", "right", "lowerRight", "lower", "lowerLeft", "left", "middle" })
		{
			PackedSprite sprite = Make<PackedSprite>(piece, grid.transform);
			sprite.Setup(0.5f, piece.StartsWith("lower") ? 1f : 0.5f);
			SetField(grid, piece, sprite);
		}
		EngineDriver.Frame();
		Assert.Equal(2.5f, grid.middle.height, 4);
		Assert.Equal(2.5f, grid.left.height, 4);
	}

	// The shipped clips are placeholders a few samples long; the scene's tracks last minutes.
	static void LongTracks(MusicManager music)
	{
		// Setting every child clip's length to 120 s keeps the tracks from ending within the few
		// seconds these tests run.
		foreach (AudioSource track in music.GetComponentsInChildren<AudioSource>())
		{
			track.clip.length = 120f;
		}
	}

	[Fact]
	public void MusicSwitchesTracksAfterHalfASecondAndFadesVolume()
	{
		BootToLevelScene();
		MusicManager music = MusicManager.Current;
		LongTracks(music);
		music.StartGameMusic();
		Assert.True(music.IsPlayingGameMusic());
		// The 0.6 s covers the half-second track switch, after which exactly one game source must
		// be playing; Single fails on none or several.
		RunSeconds(0.6f);
		AudioSource playing = music.gameAudioSources.Single(s => s.isPlaying);
		// A fade to 0.25 over 0.5 s must have landed within 0.7 s.
		music.FadeVolume(0.25f, 0.5f);
		RunSeconds(0.7f);
		Assert.Equal(0.25f, playing.volume, 3);
		// DisableMusic must stop the playing source and store 0 under MusicEnabled in PlayerPrefs;
		// StopAndResetMusic must then leave no music playing.
		music.DisableMusic();
		Assert.False(playing.isPlaying);
		Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled"));
		music.StopAndResetMusic();
		Assert.False(music.IsPlayingMusic());
	}

	[Fact]
	public void MusicDisabledForAWhileGoesOnWithTheSameTrackWhenEnabledAgain()
	{
		BootToLevelScene();
		MusicManager music = MusicManager.Current;
		LongTracks(music);
		music.StartGameMusic();
		RunSeconds(0.6f);
		AudioSource playing = music.gameAudioSources.Single(s => s.isPlaying);
		music.DisableMusic();
		// Five seconds with the music off. When it is enabled again, the same source must play
		// from a position past 0 rather than some other track starting.
		RunSeconds(5f);
		music.EnableMusic(true);
		Assert.True(playing.isPlaying);
		Assert.True(playing.time > 0f);
	}

	[Fact]
	public void FadeStillWorksAfterATrackSwitchCutAFadeShort()
	{
		BootToLevelScene();
		MusicManager music = MusicManager.Current;
		LongTracks(music);
		music.StartMenuMusic();
		RunSeconds(0.6f);
		// A one-second fade to 0 is cut short by the switch to game-over music. The later 0.2 s
		// fade to 0.3 must still reach its target on the game-over source within 0.5 s.
		music.FadeVolume(0f, 1f);
		music.StartGameOverMusic();
		RunSeconds(1.2f);
		music.FadeVolume(0.3f, 0.2f);
		RunSeconds(0.5f);
		Assert.Equal(0.3f, music.gameOverAudioSource.volume, 3);
	}

	[Fact]
	public void FadeToBlackShowsThenHidesTheBlackSpriteAndCallsBack()
	{
		BootToLevelScene();
		FadeToBlack fade = FadeToBlack.Current;
		bool faded = false, cleared = false;
		// FadeIn must show the black sprite at once, with its y at 7.5, and run its callback once
		// the 0.5 s have passed; FadeOut must hide it and run its own callback.
		fade.FadeIn(0.5f, () => faded = true);
		Assert.False(fade.blackSprite.IsHidden());
		Assert.Equal(7.5f, fade.blackSprite.transform.position.y);
		RunSeconds(0.6f);
		Assert.True(faded);
		fade.FadeOut(0.5f, () => cleared = true);
		RunSeconds(0.6f);
		Assert.True(cleared);
		Assert.True(fade.blackSprite.IsHidden());
	}

	[Fact]
	public void SpawnSoundsLoadInLevelScenesAndPlayForTheUnitsSide()
	{
		// Every requested scene gets only a scene manager with cameras, so the level and menu
		// loads below have something to load.
		EngineDriver.SceneLoader = scene => SceneParts.SceneManager(null);
		BootInit();
		UnitSpawnCategory peasant = CastleRaidSoundManager.Current.unitSpawnCategories.First(c => c.unitType == UnitType.Peasant);
		// The peasant's spawn sound is not loaded in the Init scene. It must load once a level
		// scene is up, and be released again after going back to the menu.
		Assert.Null(peasant.orcSpawnSounds[0].soundFile);
		AppManager.Current.GoToLevel(Level.Level2);
		EngineDriver.Frame();
		Assert.NotNull(peasant.orcSpawnSounds[0].soundFile);
		// Red units use the orc sound set in this check. Some AudioSource in the scene must then
		// be playing one of those clips.
		CastleRaidSoundManager.Current.PlayRandomUnitSpawnSound(UnitType.Peasant, PlayerColor.Red, false);
		Assert.Contains((AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)), s => s.isPlaying && peasant.orcSpawnSounds.Any(f => f.soundFile == s.clip));
		AppManager.Current.GoToMenu();
		EngineDriver.Frame();
		Assert.Null(peasant.orcSpawnSounds[0].soundFile);
	}

	[Fact]
	public void ConfettiBurstsAreReusedAfterTheyEnd()
	{
		BootToLevelScene();
		ConfettiParticleSystem confetti = Make<ConfettiParticleSystem>("Confetti");
		// The particle prefab's 0.5 s duration sets when a burst counts as over.
		confetti.confettiParticlesPrefab = EngineDriver.CreatePrefab("Confetti Particles");
		confetti.confettiParticlesPrefab.AddComponent<ParticleSystem>().duration = 0.5f;
		EngineDriver.Frame();
		// The first burst must create exactly one particle system, placed at the spot and holding
		// the 30 requested particles.
		confetti.SpawnConfetti(new Vector3(1f, 0f, 2f), 30);
		ParticleSystem first = ((ParticleSystem[])UnityEngine.Object.FindObjectsOfType(typeof(ParticleSystem))).Single();
		Assert.Equal(30, first.particleCount);
		Assert.Equal(new Vector3(1f, 0f, 2f), first.transform.position);
		// After 0.6 s the first burst is over, so the second burst must reuse it and there must
		// still be one system.
		RunSeconds(0.6f);
		confetti.SpawnConfetti(Vector3.zero, 10);
		Assert.Single((ParticleSystem[])UnityEngine.Object.FindObjectsOfType(typeof(ParticleSystem)));
	}
}

// ---------- World map nodes, money bar, result screen, intro ----------

public class UiAScreenPartTests : UiATest
{
	/// <summary>
	/// Builds a banner for the level with every sprite, the arrow, the button and the unlock
	/// particles, inside an inactive object that is switched on once they are all set.
	/// </summary>
	LevelBanner MakeBanner(Level level)
	{
		GameObject go = new GameObject("Banner " + level);
		go.SetActive(false);
		LevelBanner banner = go.AddComponent<LevelBanner>();
		banner.level = level;
		banner.bannerButton = Make<UIButton>("Button", go.transform);
		banner.bannerSprite = Make<PackedSprite>("Banner", go.transform);
		banner.medalSprite = Make<PackedSprite>("Medal", go.transform);
		banner.dotSprite = Make<PackedSprite>("Dot", go.transform);
		banner.lockSprite = Make<PackedSprite>("Lock", go.transform);
		// The same animation names are requested on all three sprites so that whichever one the
		// banner picks can be read back by name.
		foreach (string anim in new[] { "Enabled", "Disabled", "Multiplayer", "Locked", "Casual", "Normal", "Heroic" })
		{
			banner.bannerSprite.GetAnim(anim);
			banner.medalSprite.GetAnim(anim);
			banner.dotSprite.GetAnim(anim);
		}
		banner.currentLevelArrow = Make<CurrentLevelArrow>("Arrow", go.transform);
		banner.currentLevelArrow.buttonWithAction = Make<UIButton>("Arrow Button", banner.currentLevelArrow.transform);
		banner.unlockParticleSystem = Make<ParticleSystem>("Unlock Particles", go.transform);
		go.SetActive(true);
		return banner;
	}

	[Fact]
	public void LevelBannersShowProgressAndPlayTheUnlockOnce()
	{
		BootToLevelScene();
		CastleRaidPlayerProfile profile = AppManager.Current.currentPlayerProfile;
		// Marking progression item 2 of Level1 as defeated is what makes the Heroic medal show on
		// the first banner.
		profile.GetLevelProgressByLevel(Level.Level1).progressionItems[2].defeated = true;
		LevelBanner done = MakeBanner(Level.Level1), next = MakeBanner(Level.Level2), locked = MakeBanner(Level.Level3);
		foreach (LevelBanner banner in new[] { done, next, locked })
		{
			// All three banners are set up the same way. Level1 is done, Level2 comes next and
			// Level3 is still locked.
			banner.Initialize(false);
			banner.UpdateBanner();
		}
		RunSeconds(0.5f);
		Assert.Equal("Heroic", done.medalSprite.GetCurAnim().name);
		Assert.True(done.currentLevelArrow.buttonWithAction.IsHidden());
		Assert.False(next.currentLevelArrow.buttonWithAction.IsHidden());
		// The next level's first showing must burst 10 unlock particles and store 1 under the
		// per-level shown key, so its second Initialize below bursts none.
		Assert.Equal(10, next.unlockParticleSystem.particleCount);
		Assert.Equal(1, PlayerPrefs.GetInt("UNLOCK_SHOWN_TrueLevel2"));
		Assert.Equal("Disabled", locked.dotSprite.GetCurAnim().name);
		Assert.True(locked.bannerSprite.IsHidden());
		next.unlockParticleSystem.Clear();
		next.Initialize(false);
		next.UpdateBanner();
		Assert.Equal(0, next.unlockParticleSystem.particleCount);
		// Initialize(true) must turn the locked banner into the Locked animation with its lock
		// sprite shown, while Initialize(false) had hidden the banner sprite.
		locked.Initialize(true);
		locked.UpdateBanner();
		Assert.Equal("Locked", locked.bannerSprite.GetCurAnim().name);
		Assert.False(locked.lockSprite.IsHidden());
	}

	[Fact]
	public void MoneyBarFollowsTheProfilesGold()
	{
		BootToLevelScene();
		MoneyBar bar = Make<MoneyBar>("Money Bar");
		bar.gemIcon = Make<PackedSprite>("Gem", bar.transform);
		bar.gemLabel = Make<SpriteText>("Label", bar.transform);
		EngineDriver.Frame();
		// The label starts at the profile's 0 gold. It must follow AddGoldbars with no frame in
		// between, and SetGoldLabelManual must override it.
		Assert.Equal("0", bar.gemLabel.Text);
		AppManager.Current.currentPlayerProfile.AddGoldbars(1250);
		Assert.Equal("1250", bar.gemLabel.Text);
		bar.SetGoldLabelManual(7);
		Assert.Equal("7", bar.gemLabel.Text);
	}

	[Fact]
	public void ResultScreenSlidesBackToItsStartPositionWhenBroughtOut()
	{
		BootToLevelScene();
		GameObject go = new GameObject("Game Over Screen");
		go.SetActive(false);
		// The screen starts off screen at x 40. OnBringIn must put it at the origin at once, and
		// OnBringOut must slide it back to x 40 and call back within a second.
		go.transform.position = new Vector3(40f, 0f, 0f);
		GameOverScreen screen = go.AddComponent<GameOverScreen>();
		screen.watchReplayNotSupportedReplacementSprite = Make<PackedSprite>("No Replay", go.transform);
		screen.leftAnimateIn = Make<AnimateItIn>("Left", go.transform);
		screen.rightAnimateIn = Make<AnimateItIn>("Right", go.transform);
		go.SetActive(true);
		EngineDriver.Frame();
		screen.OnBringIn();
		Assert.Equal(Vector3.zero, go.transform.position);
		bool gone = false;
		screen.OnBringOut(() => gone = true);
		RunSeconds(1f);
		Assert.True(gone);
		Assert.Equal(new Vector3(40f, 0f, 0f), go.transform.position);
	}

	[Fact]
	public void IntroGoesStraightToTheMenuWhenItsChapterWasShown()
	{
		List<string> loads = new List<string>();
		// Every requested scene name is recorded instead of being built. The boot's own requests
		// are cleared, so only what the intro asks for is left.
		EngineDriver.SceneLoader = loads.Add;
		BootInit();
		loads.Clear();
		// The key marking the intro chapter as already shown, spelt as the game stores it, makes
		// the intro go straight to the menu on its first frame.
		PlayerPrefs.SetInt("CHAPER_Intro", 1);
		IntroManager intro = Make<IntroManager>("Intro");
		intro.introChapterKey = SlideshowChapters.Intro;
		intro.menuSceneName = "Menu";
		EngineDriver.Frame();
		Assert.Equal(new[] { "Menu" }, loads);
		Assert.Empty(EngineDriver.Errors);
	}
}

/// <summary>Gives a scene part what its prefab holds: each unset public component or GameObject field
/// gets a child of that name carrying it, lists and arrays start empty, and the game's own parts are
/// filled in turn down to the given depth (skipping the given runtime-set types and back-references);
/// each game object and game part made so is drawn with its sprite.</summary>
static class UiAParts
{
	/// <summary>A tap on the control, then one frame for what it starts.</summary>
	public static void Tap(AutoSpriteControlBase button)
	{
		// Unlike UiATest.Tap, this one runs a frame after the TAP event, so whatever the tap
		// starts has had one update. Classes that derive from UiATest do not see this version,
		// because their own member hides it.
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		button.OnInput(ref ptr);
		EngineDriver.Frame();
	}

	/// <summary>
	/// The game's own assembly, used to tell game components, which get a sprite and deeper
	/// filling, apart from engine ones.
	/// </summary>
	static readonly Assembly Game = typeof(AppManager).Assembly;
	/// <summary>
	/// The parameterless generic AddComponent&lt;T&gt; overload; it is closed over each field's
	/// type at run time.
	/// </summary>
	static readonly MethodInfo AddComponent = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);

	/// <summary>
	/// Fills the part's unset fields down to the given depth. Fields whose type could hold one of
	/// the skipped types are left null for the game to set. Returns the same part so calls can be
	/// chained.
	/// </summary>
	public static T Fill<T>(T part, int depth, params Type[] skip) where T : Component
	{
		Fill(part, depth, new List<Type>(skip));
		return part;
	}

	static void Fill(Component part, int depth, List<Type> skip)
	{
		// The part's own type is pushed onto the skip list while its fields are filled and popped
		// again at the end. A child's field that could point back to an ancestor under filling is
		// therefore left alone, which also stops endless recursion.
		skip.Add(part.GetType());
		foreach (FieldInfo f in part.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Type t = f.FieldType;
			// Fields already set by the caller are kept, so wiring a field before Fill protects it
			// from being replaced.
			if (f.GetValue(part) != null || skip.Exists(s => t.IsAssignableFrom(s)))
			{
				continue;
			}
			// Arrays and List<> fields start empty rather than null, so loops over them do
			// nothing.
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				f.SetValue(part, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
				continue;
			}
			// Anything that is not a GameObject and is not a concrete, specific component is left
			// null, including fields typed as Component, Behaviour or MonoBehaviour themselves.
			if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)))
			{
				continue;
			}
			GameObject child = new GameObject(f.Name);
			child.transform.parent = part.transform;
			child.transform.localPosition = Vector3.zero;
			// A GameObject field gets the child itself and a Transform field gets the child's
			// transform; any other component type is added to the child through the closed generic
			// AddComponent.
			object value = t == typeof(GameObject) ? child : t == typeof(Transform) ? child.transform : AddComponent.MakeGenericMethod(t).Invoke(child, null);
			f.SetValue(part, value);
			if (t == typeof(GameObject))
			{
				child.AddComponent<PackedSprite>();
			}
			// Game MonoBehaviours also get a sprite, and are filled one level shallower while
			// depth is above 0. At depth 0 only the part's own fields are made.
			if (value is MonoBehaviour c && t.Assembly == Game)
			{
				child.AddComponent<PackedSprite>();
				if (depth > 0)
				{
					Fill(c, depth - 1, skip);
				}
			}
		}
		// Pops this part's type, which the recursion leaves on top, so the caller's skip list is
		// as it was.
		skip.RemoveAt(skip.Count - 1);
	}

	public static GameObject Node(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	public static T Child<T>(string name, Transform parent) where T : Component
	{
		return Node(name, parent).AddComponent<T>();
	}

	/// <summary>The level's notice box at the given place (the right player's by default),
	/// initialised as GameManager does.</summary>
	public static GameNoticeManager Notices(GameNoticeManager.GameNoticePosition position = GameNoticeManager.GameNoticePosition.RightPlayer)
	{
		GameObject go = new GameObject("Notices");
		go.SetActive(false);
		GameNoticeManager manager = go.AddComponent<GameNoticeManager>();
		// The notice is filled one level deep so its nine-grid gets its parts. Its button then
		// needs a collider on top of that.
		GameNotice notice = Fill(Child<GameNotice>("Right Notice", go.transform), 1);
		notice.nineGrid.uiButton.gameObject.AddComponent<BoxCollider>();
		manager.gameNoticeSetups = new[]
		{
			new GameNoticeSetup
			{
				// Mirrors the tutorial notice setup in UiAHudTests, but the position can be chosen
				// and the notice shows one message at a time.
				gameNotice = notice, gameNoticePosition = position, animateItIn = notice.gameObject.AddComponent<AnimateItIn>(),
				moveInFrom = AnimateFromDirection.Top, nineGridGrowRelativePosition = ScreenAnchorPosition.UpperLeft, maxMessagesShownAtATime = 1
			}
		};
		go.SetActive(true);
		EngineDriver.Frame();
		manager.Initialize();
		return manager;
	}

	/// <summary>The level's missile parts: the missile zone's border lines (x -5 and 5) on the
	/// super-weapon manager, its missile prefab (cannon ball with its trail, explosion, water splash)
	/// and the cannon turret on the player prefab's missile tower.</summary>
	public static void MissileParts()
	{
		SuperWeaponManager weapons = SuperWeaponManager.Current;
		// The borders sit at x -5 and 5; Shoot's hold time is reckoned between these two lines.
		weapons.leftBorderZoneMissile = Node("Left Missile Border", weapons.transform).transform;
		weapons.rightBorderZoneMissile = Node("Right Missile Border", weapons.transform).transform;
		weapons.leftBorderZoneMissile.position = new Vector3(-5f, 0f, 0f);
		weapons.rightBorderZoneMissile.position = new Vector3(5f, 0f, 0f);
		CannonSuperWeapon missile = EngineDriver.CreatePrefab("Missile").AddComponent<CannonSuperWeapon>();
		// Each missile sub-prefab is filled at depth 0, so only its own fields are made.
		missile.cannonBallPrefab = Fill(EngineDriver.CreatePrefab("Cannon Ball").AddComponent<Projectile>(), 0).gameObject;
		missile.explosionPrefab = Fill(EngineDriver.CreatePrefab("Explosion").AddComponent<Explosion>(), 0).gameObject;
		missile.waterSplashPrefab = Fill(EngineDriver.CreatePrefab("Water Splash").AddComponent<WaterExplosion>(), 0).gameObject;
		weapons.missilePrefab = missile.gameObject;
		Player player = PlayerManager.Current.playerPrefab.GetComponent<Player>();
		// The turret goes on the player prefab, not on a live player, so players made from the
		// prefab afterwards carry it.
		player.cannonTurret = Child<CannonTurret>("Cannon Turret", player.missileTower.transform);
		player.cannonTurret.player = player;
		player.cannonTurret.turretCannonRotationTransform = Node("Cannon", player.cannonTurret.transform).transform;
	}

	/// <summary>A missile shot at the spot from the armed super-weapon bar, as the right player
	/// aims it: a press on the bar's spawn zone at the spot, held until the charge (1.5 s from the
	/// border line at x 5 to the one at x -5) reaches the spot's x, then let go.</summary>
	public static void Shoot(SpawnZone zone, Vector3 at)
	{
		// The last camera named main camera, ignoring case, is used to turn the world spot into
		// the press's screen position.
		Camera camera = Camera.allCameras.Last(c => c.name.ToLower() == "main camera");
		POINTER_INFO press = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS, origPos = camera.WorldToScreenPoint(at) };
		zone.uiButton.OnInput(ref press);
		// Holds for (5 - x) / 10 of 90 frames, where 90 frames is the full 1.5 s charge at 60
		// frames per second. For example, x 0 gives round(0.5 × 90) = 45 frames, x -5 the full 90
		// and x 5 none.
		EngineDriver.RunFrames(Mathf.RoundToInt((5f - at.x) / 10f * 90f));
		POINTER_INFO release = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.RELEASE };
		zone.uiButton.OnInput(ref release);
	}

	/// <summary>The super-weapon bar's tower buttons, wired by method name as the scene wires them.</summary>
	public static SuperWeaponMenuBar WiredTowers(SuperWeaponMenuBar bar)
	{
		// Both tower buttons call their select method by name on the bar itself, so a tap goes
		// through the same dispatch the scene uses.
		bar.missileTowerButton.actionButton.scriptWithMethodToInvoke = bar;
		bar.missileTowerButton.actionButton.methodToInvoke = "SelectMissileTower";
		bar.magicTowerButton.actionButton.scriptWithMethodToInvoke = bar;
		bar.magicTowerButton.actionButton.methodToInvoke = "SelectMagicTower";
		return bar;
	}

	/// <summary>A HUD action button with its pie-chart cooldown.</summary>
	public static HudActionButton ActionButton(GameObject go)
	{
		HudActionButton button = go.AddComponent<HudActionButton>();
		// The cooldown object is built before Fill, so Fill keeps the wired indicator and fills
		// only the button's other fields, one level deep.
		MeshRenderer pie = Child<MeshRenderer>("Cooldown", button.transform);
		pie.gameObject.AddComponent<MeshFilter>();
		pie.gameObject.AddComponent<PiechartMesh>();
		button.cooldownIndicator = pie.gameObject.AddComponent<CooldownIndicator>();
		return Fill(button, 1);
	}

	/// <summary>The player HUD prefab: the unit bar (five slots, the action-button prefab) and the
	/// super-weapon bar (two tower buttons) over one spawn zone, each bar with its bottom button wired
	/// by method name as in the scene, and the resource bar.</summary>
	public static GameObject HudPrefab()
	{
		GameObject hud = EngineDriver.CreatePrefab("PlayerHUD");
		PlayerHUDManager manager = hud.AddComponent<PlayerHUDManager>();
		// The spawn zone's button is set before Fill so Fill leaves it alone; both bars share this
		// one zone.
		SpawnZone zone = manager.spawnZone = Child<SpawnZone>("Spawn Zone", hud.transform);
		zone.uiButton = zone.gameObject.AddComponent<UIActionBtn>();
		Fill(zone, 1);
		UnitMenuBar units = manager.unitMenuBar = Child<UnitMenuBar>("Unit Bar", hud.transform);
		SuperWeaponMenuBar weapons = manager.superWeaponMenuBar = Child<SuperWeaponMenuBar>("Super Weapon Bar", hud.transform);
		// The bars' links back to the manager and the zone are set first. The PlayerHUDManager
		// skip in the Fill calls below keeps deeper parts from getting a new manager of their own.
		units.playerHudManager = weapons.playerHudManager = manager;
		units.spawnZone = weapons.spawnZone = zone;
		units.unitActionButtonPrefab = ActionButton(EngineDriver.CreatePrefab("Action Button")).gameObject;
		// Five slots for the unit bar and two for the super-weapon bar; each tower button is built
		// on its own slot.
		units.buttonPositions = Enumerable.Range(0, 5).Select(i => Node("Slot " + i, units.transform).transform).ToArray();
		weapons.buttonPositions = Enumerable.Range(0, 2).Select(i => Node("Slot " + i, weapons.transform).transform).ToArray();
		weapons.missileTowerButton = ActionButton(Node("Missile", weapons.buttonPositions[0]));
		weapons.magicTowerButton = ActionButton(Node("Magic", weapons.buttonPositions[1]));
		Fill(units, 1, typeof(PlayerHUDManager));
		Fill(weapons, 1, typeof(PlayerHUDManager));
		// The manager's Player fields are left unset for the game's own initialisation.
		Fill(manager, 1, typeof(Player));
		// The cast bar was made by Fill, which skipped its PlayerHUDManager field, so its manager
		// link is set here afterwards.
		weapons.castBar.playerHudManager = manager;
		// The bottom buttons exist only after Fill, so their by-name wiring comes last.
		foreach (HudBottomButton bottom in new[] { units.hudBottomButton, weapons.hudBottomButton })
		{
			bottom.bottomButton.scriptWithMethodToInvoke = bottom;
			bottom.bottomButton.methodToInvoke = "BottomButtonPressed";
		}
		return hud;
	}
}

// ---------- The player HUD in a match (PlayerHUDManager, UnitMenuBar, SuperWeaponMenuBar) ----------

public class UiAMatchHudTests : GameTest
{
	/// <summary>The match, with the right (human) player's HUD made from the full HUD prefab and
	/// initialised as PlayerManager does.</summary>
	PlayerHUDManager MatchWithHud(params UnitType[] roster)
	{
		Match(roster);
		UiAParts.Notices();
		// The match's existing HUD is destroyed, and the player's private field for it is cleared,
		// so the player holds no HUD before Initialize runs again with the full prefab.
		UnityEngine.Object.Destroy(right.PlayerHudManager.gameObject);
		typeof(Player).GetField("_playerHudManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(right, null);
		right.playerHudManagerPrefab = UiAParts.HudPrefab();
		// The player is re-initialised with its own side, colour and roster; then the HUD is
		// initialised and given a frame.
		right.Initialize(PlayerSide.Right, PlayerColor.Blue, right.SelectedUnits, new LevelSetting());
		right.PlayerHudManager.Initialize();
		EngineDriver.Frame();
		return right.PlayerHudManager;
	}

	[Fact]
	public void UnitBarShowsACostOrderedButtonPerSelectedUnitAndQueuesOnTap()
	{
		PlayerHUDManager hud = MatchWithHud(UnitType.Footman, UnitType.Peasant, UnitType.Archer);
		UnitMenuBar bar = hud.unitMenuBar;
		// Only active buttons count: the bar's unit buttons are filtered down to the ones shown
		// for the selected units.
		HudActionButton[] shown = bar.unitButtons.Where(b => b.gameObject.activeSelf).ToArray();
		// The shown buttons must follow the selected units ordered by build cost, and the second
		// one's cost label must show that unit's cost.
		Assert.Equal(right.SelectedUnits.Select(u => u.unitType).OrderBy(t => UnitManager.Current.GetUnitBuildCost(t)), shown.Select(b => b.buttonUnitType));
		Assert.Equal(UnitManager.Current.GetUnitBuildCost(shown[1].buttonUnitType).ToString(), shown[1].costLabel.Text);
		// With resources at the maximum, the resource label must show the integer part of the
		// player's resources.
		right.AddRemovePlayerResources(right.MaxResources);
		Assert.Equal(((int)right.Resources).ToString(), hud.resourceBar.resourceLabel.Text);
		// A tap on the second button must queue one unit, shown as 1, and switch the unit bar's
		// bottom button to Abort. A tap on the spawn zone must then deploy it and put the bottom
		// button back to Normal.
		Tap(shown[1].actionButton);
		Assert.Equal("1", shown[1].countLabel.Text);
		Assert.Equal(HudBottomButtonStates.Abort, bar.hudBottomButton._currentHudBottomButtonStates);
		Tap(hud.spawnZone.uiButton);
		Assert.Equal(1, UnitManager.Current.GetAmountOfUnitsForPlayer(right));
		Assert.Equal(HudBottomButtonStates.Normal, bar.hudBottomButton._currentHudBottomButtonStates);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void BottomButtonsSwitchBarsAndTowerButtonsShowTheirCooldown()
	{
		PlayerHUDManager hud = MatchWithHud();
		// Records each player passed with the named notification, so the bar switch can be checked
		// to come from the right player alone.
		List<Player> switched = Listen<Player>("NotifyPlayerSwitchedToSuperWeaponsBar");
		Tap(hud.unitMenuBar.hudBottomButton.bottomButton);
		// Twenty frames let the bar switch finish. The resource bar must then hang under the
		// super-weapon bar.
		EngineDriver.RunFrames(20);
		Assert.Equal(MenuBarType.SuperWeapon, hud.GetActiveMenuBarType());
		Assert.Equal(new[] { right }, switched);
		Assert.Same(hud.superWeaponMenuBar.transform, hud.resourceBar.transform.parent);
		HudActionButton tower = hud.superWeaponMenuBar.missileTowerButton;
		Cooldown missile = SuperWeaponManager.Current.GetSuperWeaponCooldown(SuperWeaponType.Missile, PlayerSide.Right);
		// A 1 s cooldown reset here is ready after 70 frames, more than the 60 it needs. Consuming
		// it must show the pie and block the tower button within 5 frames.
		missile.InitializeAndReset(1f);
		EngineDriver.RunFrames(70);
		tower.SetButtonState(HudActionButtonState.Disabled);
		Assert.True(missile.ConsumeCooldown());
		EngineDriver.RunFrames(5);
		Assert.True(tower.cooldownIndicator.GetComponent<MeshRenderer>().enabled);
		Assert.True(tower.uiBlocker.enabled);
		// Another 70 frames finish the cooldown again, so the blocker lifts and the
		// tutorial-position notice reads Missile ready.
		EngineDriver.RunFrames(70);
		Assert.False(tower.uiBlocker.enabled);
		Assert.Equal("Missile ready", GameNoticeManager.Current.gameNoticeSetups[0].gameNotice.spriteText.Text);
		// The super-weapon bar's bottom button switches back, and the resource bar must move back
		// under the unit bar.
		Tap(hud.superWeaponMenuBar.hudBottomButton.bottomButton);
		EngineDriver.RunFrames(20);
		Assert.Equal(MenuBarType.Unit, hud.GetActiveMenuBarType());
		Assert.Same(hud.unitMenuBar.transform, hud.resourceBar.transform.parent);
	}
}

// ---------- Bar layout, match outcome, result screen ----------

public class UiAResultTests : UiATest
{
	[Fact]
	public void MenuBarLaysButtonsOutPerVirtualScreenType()
	{
		BootToLevelScene();
		MenuBar bar = Make<MenuBar>("Menu Bar");
		bar.buttonOffsetsTransform = UiAParts.Node("Offsets", bar.transform).transform;
		bar.buttonPositions = Enumerable.Range(0, 5).Select(i => UiAParts.Node("Slot " + i, bar.transform).transform).ToArray();
		// The boot is expected to choose the iPad virtual screen type, which the numbers below
		// depend on.
		Assert.Equal(VirtualScreenType.iPad, MelneVelManager.GetUsedVirtualScreenType());
		// With true, slot 0 must sit at z -4 × 1.7 = -6.8 and slot 4 at 0, which is 1.7 between
		// slots. The scale must be 0.975 and the offsets at z -0.6.
		bar.UpdateActionButtonPositionsAndScale(true);
		Assert.Equal(-4 * 1.7f, bar.buttonPositions[0].localPosition.z, 4);
		Assert.Equal(0f, bar.buttonPositions[4].localPosition.z);
		Assert.Equal(0.975f, bar.buttonPositions[0].localScale.x, 4);
		Assert.Equal(-0.6f, bar.buttonOffsetsTransform.localPosition.z, 4);
		// With false on the same screen type, slot 0 moves to z -8, which is 2 between slots, and
		// the offsets to z -0.85.
		bar.UpdateActionButtonPositionsAndScale(false);
		Assert.Equal(-8f, bar.buttonPositions[0].localPosition.z, 4);
		Assert.Equal(-0.85f, bar.buttonOffsetsTransform.localPosition.z, 4);
		// Setting the private device type to a widescreen one makes true give slot 0 at z -8, a
		// scale of 1 and no offset.
		SetField(MelneVelManager.Current, "_currentDeviceType", DeviceType.WidescreenMediumRes);
		bar.UpdateActionButtonPositionsAndScale(true);
		Assert.Equal(-8f, bar.buttonPositions[0].localPosition.z, 4);
		Assert.Equal(1f, bar.buttonPositions[0].localScale.x);
		Assert.Equal(0f, bar.buttonOffsetsTransform.localPosition.z);
	}

	static string Letters(CurvedText text)
	{
		// Joins the text of the curved label's glyphs in order, so a whole word can be compared.
		return string.Concat(text.GetAllCharacters().Select(c => c.Text));
	}

	[Fact]
	public void OutcomeShowsTheWinnersBannerThenCallsBackAndHidesOnCleanup()
	{
		BootToLevelScene();
		GameObject go = new GameObject("Match Outcome");
		go.SetActive(false);
		// Fill at depth 1 makes the curved label and the banner. The faction sprite arrays and the
		// animations are set by hand afterwards, because Fill leaves arrays empty.
		MatchOutcomePresenter outcome = UiAParts.Fill(go.AddComponent<MatchOutcomePresenter>(), 1);
		outcome.unionSprites = new[] { UiAParts.Child<PackedSprite>("Union", go.transform) };
		outcome.reaverSprites = new[] { UiAParts.Child<PackedSprite>("Reaver", go.transform) };
		outcome.unionAnimates = new[] { UiAParts.Child<AnimateItIn>("Union In", go.transform) };
		outcome.reaverAnimates = new[] { UiAParts.Child<AnimateItIn>("Reaver In", go.transform) };
		// The curved label's control point is placed at z 1 so its curve is not flat.
		outcome.victoryLabel.controlPosition.localPosition = new Vector3(0f, 0f, 1f);
		outcome.victoryBanner.GetAnim("Red");
		outcome.victoryBanner.GetAnim("Blue");
		go.SetActive(true);
		EngineDriver.Frame();
		int done = 0;
		// The right side wins, and its colour is the third argument, Blue. The banner must stay
		// hidden at first, then after 0.6 s show Blue, the union sprites and the word Victory. The
		// callback waits for the 1 s delay.
		outcome.InitializeAndShow(PlayerSide.Right, PlayerColor.Red, PlayerColor.Blue, GameSessionMode.SinglePlayer, 1f, () => done++);
		Assert.True(outcome.victoryBanner.IsHidden());
		RunSeconds(0.6f);
		Assert.Equal("Blue", outcome.victoryBanner.GetCurAnim().name);
		Assert.False(outcome.unionSprites[0].IsHidden());
		Assert.True(outcome.reaverSprites[0].IsHidden());
		Assert.Equal("Victory", Letters(outcome.victoryLabel));
		Assert.Equal(0, done);
		// By 1.6 s the callback has run once. The cleanup must then hide the banner and the
		// sprites and run its own callback within a second.
		RunSeconds(1f);
		Assert.Equal(1, done);
		bool hidden = false;
		outcome.CleanupHideAndRunCallback(() => hidden = true);
		RunSeconds(1f);
		Assert.True(hidden);
		Assert.True(outcome.victoryBanner.IsHidden() && outcome.unionSprites[0].IsHidden());
	}

	/// <summary>The GameOver scene's result screen for the given result, all its parts as the scene
	/// holds them (the statistics rows from their prefab), started after the Init boot.</summary>
	GameOverScreen GameOver(GameSessionResult result)
	{
		// The session result must be stored before the screen wakes, since the labels and banners
		// checked right after the first frame come from it.
		BootToLevelScene();
		AppManager.Current.lastGameSessionResult = result;
		// Raised well past the few calls these tests make, so no review request comes up during
		// them.
		AppManager.Current.askForReview.askAfterNumberOfTimes = 100;
		Make<StatsManager>("Stats Manager");
		GameObject go = new GameObject("Game Over Screen");
		go.SetActive(false);
		go.transform.position = new Vector3(40f, 0f, 0f);
		GameOverScreen screen = go.AddComponent<GameOverScreen>();
		// The statistics tab and its list are wired before the Fill calls, so Fill keeps them. The
		// row prefab is filled for the list to copy.
		screen.statisticsTab = UiAParts.Child<StatisticsTab>("Statistics", go.transform);
		VirtualizedScrollList list = screen.statisticsTab.statsScrollList = UiAParts.Child<VirtualizedScrollList>("Stats List", go.transform);
		list.rowDisplayPrefab = EngineDriver.CreatePrefab("Stat Row");
		UiAParts.Fill(list.rowDisplayPrefab.AddComponent<StatisticsDisplayItem>(), 0);
		UiAParts.Fill(list, 0);
		// Depth 2 reaches parts inside the screen's own parts, such as the panel tabs and the
		// switch-sides screen.
		UiAParts.Fill(screen, 2);
		screen.screenLabel.controlPosition.localPosition = new Vector3(0f, 0f, 1f);
		// This gem-group position is what GemsKeepTheirPlaceOnTheResultScreen expects to be
		// unchanged after a second.
		screen.diamondGroup.localPosition = new Vector3(1f, 0f, -2f);
		foreach (string anim in new[] { "Red", "Blue" })
		{
			screen.topBanner.GetAnim(anim);
		}
		go.SetActive(true);
		EngineDriver.Frame();
		return screen;
	}

	/// <summary>
	/// A Level3 Normal result with fixed score and gem numbers; the colours match the app's usual
	/// left red and right blue.
	/// </summary>
	static GameSessionResult Result(GameSessionMode mode, PlayerSide winner)
	{
		return new GameSessionResult
		{
			level = Level.Level3, difficultyMode = DifficultyMode.Normal, gameSessionMode = mode, winningPlayerSide = winner,
			leftPlayerColor = PlayerColor.Red, rightPlayerColor = PlayerColor.Blue, matchDuration = 95f, matchScore = 1234, gemsEarned = 50
		};
	}

	[Fact]
	public void SinglePlayerWinShowsVictoryAndContinueGoesToTheMenu()
	{
		GameOverScreen screen = GameOver(Result(GameSessionMode.SinglePlayer, PlayerSide.Right));
		AppManager.Current.activeGameSessionMode = GameSessionMode.SinglePlayer;
		Assert.Empty(EngineDriver.Errors);
		Assert.Equal("Victory!", Letters(screen.screenLabel));
		Assert.Equal("Blue", screen.topBanner.GetCurAnim().name);
		// The continue label and the score and gem labels must be set at once from the result:
		// CONTINUE, 1234 and 50.
		Assert.Equal(("CONTINUE", "1234", "50"), (screen.continueButtonLabel.Text, screen.matchScoreLabel.Text, screen.matchGemsEarnedLabel.Text));
		RunSeconds(3f);
		Assert.Equal(Vector3.zero, screen.transform.position);
		// After 3 s the screen must be fully in, and its money bar must show the profile's gold.
		Assert.Equal(AppManager.Current.currentPlayerProfile.GoldBars.ToString(), screen.moneyBar.gemLabel.Text);
		// Continue must lead to the Menu scene and keep Normal as the last single-player
		// difficulty.
		Tap(screen.continueButton);
		RunSeconds(2f);
		Assert.Equal("Menu", EngineDriver.LastRequestedScene);
		Assert.Equal(DifficultyMode.Normal, AppManager.Current.lastSinglePlayerDifficultyMode);
	}

	[Fact]
	public void MultiplayerRematchWithSwitchedSidesSwapsRostersAndColoursAndReloadsTheLevel()
	{
		GameOverScreen screen = GameOver(Result(GameSessionMode.MultiPlayer, PlayerSide.Left));
		AppManager app = AppManager.Current;
		// Colours and rosters are set after the screen has woken but before the rematch, so the
		// swap works on these values.
		app.leftPlayerColor = PlayerColor.Red;
		app.rightPlayerColor = PlayerColor.Blue;
		app.LeftPlayerSelectedUnits = app.GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes(new[] { UnitType.Peasant, UnitType.Knight });
		app.RightPlayerSelectedUnits = app.GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes(new[] { UnitType.Peasant, UnitType.Archer });
		// The left side, which is red, won, so the label must read Reavers Won over a Red banner.
		Assert.Equal("Reavers Won", Letters(screen.screenLabel));
		Assert.Equal("Red", screen.topBanner.GetCurAnim().name);
		RunSeconds(1f);
		// Rematch opens the switch-sides screen. Its switch button must swap the colours and
		// rosters, so the left player now has the right player's archer, and request Level3 again.
		Tap(screen.rematchButton);
		Tap(screen.switchSidesScreen.switchButton);
		RunSeconds(3f);
		Assert.Equal("Level3", EngineDriver.LastRequestedScene);
		Assert.Equal((PlayerColor.Blue, PlayerColor.Red), (app.leftPlayerColor, app.rightPlayerColor));
		Assert.True(app.IsUnitSelected(UnitType.Archer, app.LeftPlayerSelectedUnits));
	}

	[Fact]
	public void ChallengeResultShowsItsCardAndTheSecondTabListsTheStatistics()
	{
		GameSessionResult result = Result(GameSessionMode.SinglePlayer, PlayerSide.Right);
		// A completed time challenge must title the screen Challenge Passed!, show the time
		// challenge card and hide the score label.
		result.challengeMode = ChallengeMode.TimeChallenge;
		result.challengeModeCompleted = true;
		GameOverScreen screen = GameOver(result);
		Assert.Equal("Challenge Passed!", Letters(screen.screenLabel));
		Assert.False(screen.challengeCardSpriteTime.IsHidden());
		Assert.True(screen.matchScoreLabel.IsHidden());
		RunSeconds(1f);
		// The second tab must fill the statistics list and the first tab must empty it again.
		Tap(screen.panelTabs.tab2Button);
		Assert.NotEmpty(screen.statisticsTab.statsScrollList.GetAllDisplayItems());
		Tap(screen.panelTabs.tab1Button);
		Assert.Empty(screen.statisticsTab.statsScrollList.GetAllDisplayItems());
	}

	[Fact]
	public void GemsKeepTheirPlaceOnTheResultScreen()
	{
		GameOverScreen screen = GameOver(Result(GameSessionMode.SinglePlayer, PlayerSide.Left));
		RunSeconds(1f);
		Assert.Equal(new Vector3(1f, 0f, -2f), screen.diamondGroup.localPosition);
	}

	[Fact]
	public void ShareScreenWithNeitherNetworkHidesBothAndItsCloseSlidesItOut()
	{
		BootToLevelScene();
		GameObject go = new GameObject("Share Screen");
		go.SetActive(false);
		go.transform.position = new Vector3(40f, 0f, 0f);
		// Filled one level deep, so its buttons, labels, slides and close button exist.
		ShareScreen share = UiAParts.Fill(go.AddComponent<ShareScreen>(), 1);
		go.SetActive(true);
		EngineDriver.Frame();
		// As the result screen's brag button opens it.
		share.Initialize(Result(GameSessionMode.SinglePlayer, PlayerSide.Right), shared => { });
		share.OnBringIn();
		Assert.Equal(Vector3.zero, go.transform.position);
		// With neither network available, both share buttons and both labels must be hidden.
		Assert.True(share.facebookButton.IsHidden() && share.twitterButton.IsHidden());
		Assert.True(share.facebookLabel.IsHidden() && share.twitterLabel.IsHidden());
		Tap(share.closeButton);
		// Closing must slide the screen back to x 40 within its slide-out time plus a tenth of a
		// second.
		RunSeconds(share.topAnimateIn.animateOutDuration + 0.1f);
		Assert.Equal(new Vector3(40f, 0f, 0f), go.transform.position);
	}
}

// ---------- Tutorials (CRTutorialChapter, CRTutorialStep, CRUnitUnlockedTutorialChapter, CRUnitInfoStep) ----------

public class UiATutorialTests : UiATest
{
	[Fact]
	public void DialogStepsShowTheirTextAndContentAndTheDialogButtonsGoOnOrSkip()
	{
		BootToLevelScene();
		GameObject prefab = EngineDriver.CreatePrefab("Barricades Chapter");
		CRTutorialChapter chapter = prefab.AddComponent<CRTutorialChapter>();
		chapter.chapterType = TutorialChapterType.Barricades;
		// The dialog prefab is filled at depth 0; each step gets its own copy, which the test
		// reads through tutorialDialog.
		chapter.tutorialDialogPrefab = UiAParts.Fill(EngineDriver.CreatePrefab("Dialog").AddComponent<CRTutorialDialog>(), 0).gameObject;
		chapter.steps = new TutorialStep[3];
		for (int i = 0; i < 3; i++)
		{
			CRTutorialStep step = UiAParts.Child<CRTutorialStep>("Step " + i, prefab.transform);
			step.title = "Title " + i;
			step.description = "Text " + i;
			// Each step carries a picture at local (1, 0, 2), which must end up in its dialog's
			// custom content at the same local place.
			UiAParts.Node("Picture " + i, step.transform).transform.localPosition = new Vector3(1f, 0f, 2f);
			chapter.steps[i] = step;
		}
		bool skipped = false, finished = false;
		SceneParts.TutorialManagerWith(chapter).PlayChapter(TutorialChapterType.Barricades, () => skipped = true, () => finished = true);
		EngineDriver.Frame();
		// The chapter's live copy is found in the scene, rather than the prefab, and its steps are
		// read from that copy.
		CRTutorialStep[] steps = UnityEngine.Object.FindObjectsOfType(typeof(CRTutorialChapter)).Cast<CRTutorialChapter>().Single().steps.Cast<CRTutorialStep>().ToArray();
		CRTutorialDialog first = steps[0].tutorialDialog;
		Assert.Equal(("Title 0", "Text 0"), (first.headerLabel.Text, first.descriptionLabel.Text));
		Assert.Equal(new Vector3(1f, 0f, 2f), first.customContent.transform.Find("Picture 0").localPosition);
		// Next must deactivate step 0 and activate step 1. Skip on step 1 must run the skip
		// callback, not the finish one, and deactivate step 1.
		Tap(first.nextButton);
		RunSeconds(0.6f);
		Assert.False(steps[0].gameObject.activeSelf);
		Assert.True(steps[1].gameObject.activeSelf);
		Tap(steps[1].tutorialDialog.skipButton);
		RunSeconds(0.6f);
		Assert.True(skipped);
		Assert.False(finished);
		Assert.False(steps[1].gameObject.activeSelf);
	}

	[Fact]
	public void UnlockedUnitCardShowsWithConfettiAndAClickFinishesTheChapterOnce()
	{
		BootToLevelScene();
		GameObject prefab = EngineDriver.CreatePrefab("Unit Unlocked Chapter");
		CRUnitUnlockedTutorialChapter chapter = prefab.AddComponent<CRUnitUnlockedTutorialChapter>();
		chapter.chapterType = TutorialChapterType.UnitUnlocked;
		chapter.tapToContinuePrefab = UiAParts.Fill(EngineDriver.CreatePrefab("Tap To Continue").AddComponent<TapToContinue>(), 0).gameObject;
		UnitInfoCard card = UiAParts.Fill(EngineDriver.CreatePrefab("Unit Info Card").AddComponent<UnitInfoCard>(), 1);
		card.unitName.controlPosition.localPosition = new Vector3(0f, 0f, 1f);
		// The icon gets a renderer with a material and a four-corner mesh whose UVs span u 0 to
		// 0.5, so there is something for the card to read.
		card.unitIcon.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		card.unitIcon.gameObject.AddComponent<MeshFilter>().mesh.uv = new[] { new Vector2(0f, 1f), Vector2.zero, new Vector2(0.5f, 1f), new Vector2(0.5f, 0f) };
		chapter.unitInfoCardPrefab = card.gameObject;
		// The chapter's remaining fields and the info step are filled at depth 0. Next, skip and
		// background are switched off, so the step ends only by a click.
		UiAParts.Fill(chapter, 0);
		CRUnitInfoStep step = UiAParts.Fill(UiAParts.Child<CRUnitInfoStep>("Unit Info", prefab.transform), 0);
		step.useNextButton = step.useSkipButton = step.useBackground = false;
		chapter.steps = new TutorialStep[] { step };
		int finished = 0;
		// Archer is the unlocked unit passed to the chapter. The first callback is null because
		// this chapter is not skipped.
		SceneParts.TutorialManagerWith(chapter).PlayChapter(TutorialChapterType.UnitUnlocked, null, () => finished++, UnitType.Archer);
		RunSeconds(1.3f);
		// The info step is searched for again, because the live step in the scene is a copy of the
		// one built above.
		step = (CRUnitInfoStep)UnityEngine.Object.FindObjectsOfType(typeof(CRUnitInfoStep)).Single();
		UnitInfoCard shown = step.cardContainer.GetComponentInChildren<UnitInfoCard>();
		UnitTypeInfo archer = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(UnitType.Archer);
		// The card must carry the archer's short description at full scale, and the step must have
		// burst 200 confetti particles with tap-to-continue showing.
		Assert.Equal(archer.GetUnitShortDescription(), shown.unitDescription.Text);
		Assert.Equal(Vector3.one, shown.transform.localScale);
		Assert.Equal(200, step.confettiParticleSystem.particleCount);
		Assert.True(((TapToContinue)UnityEngine.Object.FindObjectsOfType(typeof(TapToContinue)).Single()).IsShowing);
		// Two separate clicks on two frames; the chapter must still finish only once and its card
		// must be gone.
		for (int i = 0; i < 2; i++)
		{
			Input.mouseButtonsDown.Add(0);
			EngineDriver.Frame();
			Input.mouseButtonsDown.Clear();
		}
		RunSeconds(1f);
		Assert.Equal(1, finished);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(UnitInfoCard)));
	}
}

// ---------- Text and icon effects, debug menu, background depth ----------

public class UiAEffectTests : UiATest
{
	[Fact]
	public void CurvedTextLaysOneGlyphPerLetterAlongItsCurve()
	{
		BootToLevelScene();
		GameObject go = new GameObject("Title");
		go.SetActive(false);
		CurvedText text = UiAParts.Fill(go.AddComponent<CurvedText>(), 0);
		// The glyph prefab is anchored lower left, and the curve's control point is placed at z 1.
		text.spriteTextPrefab.anchor = SpriteText.Anchor_Pos.Lower_Left;
		text.controlPosition.localPosition = new Vector3(0f, 0f, 1f);
		go.SetActive(true);
		text.Initialize("ABC");
		EngineDriver.Frame();
		Vector3[] at = text.GetAllCharacters().Select(c => c.transform.position).ToArray();
		Assert.Equal("ABC", string.Concat(text.GetAllCharacters().Select(c => c.Text)));
		// Glyphs must run left to right. The middle glyph must sit higher in z than the first, and
		// the last must level with the middle to three decimals.
		Assert.True(at[0].x < at[1].x && at[1].x < at[2].x);
		Assert.True(at[1].z > at[0].z);
		Assert.Equal(at[1].z, at[2].z, 3);
		// A new string must replace the glyphs rather than add to them. The prefab itself must
		// stay inactive.
		text.Initialize("Hi");
		Assert.Equal("Hi", string.Concat(text.GetAllCharacters().Select(c => c.Text)));
		Assert.False(text.spriteTextPrefab.gameObject.activeSelf);
	}

	[Fact]
	public void ExtendedTextCountsUpPulsesAndStopsCountingWhenSet()
	{
		BootToLevelScene();
		ExtendedSpriteText label = Make<ExtendedSpriteText>("Score");
		label.pulsateSize = 1.5f;
		label.pulsateSpeed = 0.4f;
		EngineDriver.Frame();
		// Counting 0 to 800 over 1 s must be somewhere between 300 and 500 at about the half-way
		// frame, and exactly 800 by 1.1 s.
		label.SetAndIncrementIntOverTime(0, 800, 1f);
		RunSeconds(0.5f);
		Assert.InRange(int.Parse(label.Text), 300, 500);
		RunSeconds(0.6f);
		Assert.Equal("800", label.Text);
		// A pulse must scale the label to about 1.5 at 0.15 s and return it to exactly 1 by 0.65
		// s.
		label.SetTextAndPulsate("900", false);
		RunSeconds(0.15f);
		Assert.Equal(1.5f, label.transform.localScale.x, 1);
		RunSeconds(0.5f);
		Assert.Equal(Vector3.one, label.transform.localScale);
		// Setting Text during a count must stop the count, so the label still reads 7 half a
		// second later.
		label.SetAndIncrementIntOverTime(0, 500, 1f);
		label.Text = "7";
		RunSeconds(0.5f);
		Assert.Equal("7", label.Text);
	}

	[Fact]
	public void IconFliesAlongItsCurveThenGoes()
	{
		BootToLevelScene();
		IconCurveAnimation curve = Make<IconCurveAnimation>("Gem Curve");
		// The start node has no parent, so it sits at the world origin; the control point is at
		// (2, 0, 2) and the end at (4, 0, 0).
		curve.startPoint = UiAParts.Node("Start", null).transform;
		curve.controlPoint = UiAParts.Node("Control", null).transform;
		curve.controlPoint.position = new Vector3(2f, 0f, 2f);
		curve.endPoint = UiAParts.Node("End", null).transform;
		curve.endPoint.position = new Vector3(4f, 0f, 0f);
		curve.iconSpritePrefab = EngineDriver.CreatePrefab("Gem").AddComponent<PackedSprite>();
		UiAParts.Child<ParticleSystem>("Flares", curve.iconSpritePrefab.transform);
		curve.animationTime = 0.5f;
		curve.fadeOutTime = 0.2f;
		curve.usePooledIcon = false;
		EngineDriver.Frame();
		// At half the 0.5 s the gem must be between x 1 and 3 and above z 0.5, which puts it off
		// the straight start-to-end line. Its child particles must be emitting.
		curve.DoAnimation();
		RunSeconds(0.25f);
		PackedSprite gem = ((PackedSprite[])UnityEngine.Object.FindObjectsOfType(typeof(PackedSprite))).Single(s => s.name.StartsWith("Gem"));
		Assert.InRange(gem.transform.position.x, 1f, 3f);
		Assert.True(gem.transform.position.z > 0.5f);
		Assert.True(gem.GetComponentInChildren<ParticleSystem>().particleCount > 0);
		// By 1.45 s, well past the 0.5 s flight plus the 0.2 s fade, the gem must be gone, since
		// it is not pooled.
		RunSeconds(1.2f);
		Assert.DoesNotContain((PackedSprite[])UnityEngine.Object.FindObjectsOfType(typeof(PackedSprite)), s => s.name.StartsWith("Gem"));
	}

	[Fact]
	public void DebugMenuOpenedWithItsSwipeAddsDiamondsAndIsGoneInReleaseBuilds()
	{
		BootToLevelScene();
		SceneParts.OpenDebugMenu();
		int gold = AppManager.Current.currentPlayerProfile.GoldBars;
		// The menu's button must add 1000 to the profile's gold.
		EngineDriver.ClickGui("+1000 diamonds");
		EngineDriver.Frame();
		Assert.Equal(gold + 1000, AppManager.Current.currentPlayerProfile.GoldBars);
		// In a release build a new debug menu must remove itself after a frame. The check uses ==
		// because a destroyed engine object compares equal to null only through the engine's own
		// operator.
		MelneVelManager.Current.releaseBuild = true;
		DebugMenu released = Make<DebugMenu>("Release Debug Menu");
		EngineDriver.Frame();
		Assert.True(released == null);
	}

	[Fact]
	public void BackgroundElementSitsAtTheGroundDepthOfItsFoot()
	{
		BootToLevelScene();
		GameObject go = new GameObject("Rock");
		// The rock stands at z 4 with a sprite 2 tall, so its foot is at z 3. The 0.3 offset moves
		// the depth point to z 3.3, and the ground depth there is the height the rock must take.
		go.transform.position = new Vector3(0f, 0f, 4f);
		go.AddComponent<PackedSprite>().Setup(1f, 2f);
		go.AddComponent<BackgroundElement>().positionForDepthCalculationOffset = 0.3f;
		EngineDriver.Frame();
		Assert.Equal(SceneDepths.GetSceneDepth(SceneDepth.OnGround, new Vector3(0f, 0f, 3.3f)), go.transform.position.y, 5);
	}
}

// ---------- The intro tutorial on Level1 and the loadout show (GameManager's own match set-up) ----------

public class UiAIntroTests : GameTest
{
	/// <summary>
	/// The same three units go to both players, and the order is the one the HUD must show again
	/// after the tutorial.
	/// </summary>
	static readonly UnitType[] Roster = { UnitType.Peasant, UnitType.Footman, UnitType.Archer };
	CRTutorialChapter _chapter;
	GameNotice _notice;

	/// <summary>Adds a step to the intro chapter prefab, its hint boxes (a sprite with its fader
	/// each) as the prefab holds them.</summary>
	void Step<T>() where T : CRIntroChapterTutorialStep
	{
		// The chapter prefab is made on the first call and grows by one step per call, in call
		// order.
		if (_chapter == null)
		{
			_chapter = EngineDriver.CreatePrefab("Tutorial Intro").AddComponent<CRTutorialChapter>();
			_chapter.chapterType = TutorialChapterType.TutorialIntro;
			_chapter.materialsUsed = new Material[0];
			_chapter.steps = new TutorialStep[0];
		}
		T step = UiAParts.Child<T>(typeof(T).Name, _chapter.transform);
		step.useBackground = false;
		// Each public GameObject field of the step becomes a hint sprite that fades itself.
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.FieldType == typeof(GameObject)))
		{
			GameObject box = UiAParts.Child<PackedSprite>(f.Name, step.transform).gameObject;
			box.AddComponent<SpriteFader>().fadeObject = box;
			f.SetValue(step, box);
		}
		_chapter.steps = _chapter.steps.Append(step).ToArray();
	}

	/// <summary>Single player on the level with the roster on both sides and the story intro seen.
	/// The level scene is as the match tests build it, plus the intro chapter prefab and the
	/// tutorial notice box.</summary>
	void StartLevel(Level level)
	{
		AppManager app = AppManager.Current;
		app.activeGameSessionMode = GameSessionMode.SinglePlayer;
		app.currentLevelDifficulty = DifficultyMode.Casual;
		app.LeftPlayerSelectedUnits = app.GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes(Roster);
		app.RightPlayerSelectedUnits = app.GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes(Roster);
		// The key marking the story intro as seen, spelt as the game stores it, so the level does
		// not stop for it.
		PlayerPrefs.SetInt("CHAPER_Chapter1Intro", 1);
		Level(true, level);
		UiAParts.MissileParts();
		// With no steps added, the tutorial manager gets an empty chapter list.
		TutorialManager.Current.chapterList = _chapter == null ? new TutorialChapterInfo[0] :
			new[] { new TutorialChapterInfo { chapterType = TutorialChapterType.TutorialIntro, TutorialChapterPrefab = _chapter.gameObject } };
		// The tutorial-position notice box is made after the level, and its notice is kept for the
		// text checks.
		_notice = UiAParts.Notices(GameNoticeManager.GameNoticePosition.Tutorial).gameNoticeSetups[0].gameNotice;
		// The players are read again after the level has been built.
		right = PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right);
		left = PlayerManager.Current.GetPlayerOnSide(PlayerSide.Left);
	}

	/// <summary>The tutorial replayed from the options (its chapter cleared) on Level1, run until
	/// the chapter's first step shows; returns the chapter's steps.</summary>
	TutorialStep[] PlayIntro()
	{
		// The chapter is marked played, and the tutorial progress is then asked to be cleared, as
		// a replay from the options would do.
		PlayerPrefs.SetInt("CHAPTER_KEY_TutorialIntro", 1);
		AppManager.Current.clearTutorialProgress = true;
		StartLevel(global::Level.Level1);
		// Waits until the live chapter is under the tutorial manager, then 40 frames for its first
		// step to show.
		RunUntil(() => TutorialManager.Current.GetComponentInChildren<CRTutorialChapter>() != null);
		EngineDriver.RunFrames(40);
		return TutorialManager.Current.GetComponentInChildren<CRTutorialChapter>().steps;
	}

	HudActionButton Button(UnitType type)
	{
		// The one active unit button of that type; Single fails if the type is missing or shown
		// twice.
		return right.PlayerHudManager.unitMenuBar.unitButtons.Single(b => b.gameObject.activeSelf && b.buttonUnitType == type);
	}

	/// <summary>A tap on a spawn zone (the unit bar's by default) at that spot of the field.</summary>
	void Deploy(Vector3 at, SpawnZone zone = null)
	{
		Camera camera = Camera.allCameras.Last(c => c.name.ToLower() == "main camera");
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP, origPos = camera.WorldToScreenPoint(at) };
		(zone ?? right.PlayerHudManager.spawnZone).uiButton.OnInput(ref ptr);
		EngineDriver.Frame();
	}

	/// <summary>The level's frost rain as its prefab holds it: comets, explosions and craters.</summary>
	static void FrostRain()
	{
		MagicSuperWeapon rain = EngineDriver.CreatePrefab("Frost Rain").AddComponent<MagicSuperWeapon>();
		// Eight comets spread at most 0.3. The crater's fader fades its own object.
		rain.numberOfFallingComets = 8;
		rain.maxRandomSpread = 0.3f;
		rain.fallingCometPrefab = UiAParts.Fill(EngineDriver.CreatePrefab("Comet").AddComponent<MagicComet>(), 0).gameObject;
		rain.explosionPrefab = UiAParts.Fill(EngineDriver.CreatePrefab("Explosion").AddComponent<Explosion>(), 0).gameObject;
		// The frost rain replaces the rain-of-arrows prefab slot.
		SuperWeaponManager.Current.rainOfArrowsPrefab = rain.gameObject;
		Crater crater = UiAParts.Fill(EngineDriver.CreatePrefab("Crater").AddComponent<Crater>(), 1);
		crater.crater.fadeObject = crater.crater.gameObject;
		SuperWeaponManager.Current.craterPrefab = crater.gameObject;
	}

	/// <summary>
	/// Unlike UiATest.RunSeconds, this adds no extra frame: 1.6 s is exactly 96 frames.
	/// </summary>
	static void RunSeconds(float seconds)
	{
		EngineDriver.RunFrames(Mathf.CeilToInt(seconds * 60f));
	}

	static UnitInfoCard[] Cards()
	{
		return (UnitInfoCard[])UnityEngine.Object.FindObjectsOfType(typeof(UnitInfoCard));
	}

	/// <summary>
	/// The roster's flavour texts for one colour, sorted, so cards can be compared without caring
	/// about their order.
	/// </summary>
	static string[] Flavours(PlayerColor color)
	{
		CRGameSettings settings = CRGameSettingsManager.Current.GetActiveGameSettings();
		return Roster.Select(t => settings.GetUnitSettingsForUnit(t).GetUnitFlavorDescription(color)).OrderBy(s => s).ToArray();
	}

	[Fact]
	public void LoadoutShowsTheLeftThenTheRightCardsATapHurriesThemAndThenTheMatchStarts()
	{
		// The tutorial is marked played and not cleared, so the level goes straight to the loadout
		// show.
		PlayerPrefs.SetInt("CHAPTER_KEY_TutorialIntro", 1);
		StartLevel(global::Level.Level1);
		RunUntil(() => Cards().Length > 0);
		// The first cards must be the left player's red ones, one per roster unit, each under a
		// parent named Card_ followed by its unit, and no AI may be running yet.
		Assert.Equal(Flavours(PlayerColor.Red), Cards().Select(c => c.unitFlavorText.Text).OrderBy(s => s));
		Assert.Equal(new[] { "Card_Archer", "Card_Footman", "Card_Peasant" }, Cards().Select(c => c.transform.parent.name).OrderBy(s => s));
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(AIBrain)));
		// A click hurries the show. After 1.6 s both sides' cards must be out, and once the AI
		// appears the cards must be gone.
		Input.mouseButtonsDown.Add(0);
		EngineDriver.Frame();
		Input.mouseButtonsDown.Clear();
		RunSeconds(1.6f);
		Assert.Equal(Flavours(PlayerColor.Red).Concat(Flavours(PlayerColor.Blue)).OrderBy(s => s), Cards().Select(c => c.unitFlavorText.Text).OrderBy(s => s));
		RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(AIBrain)) != null);
		Assert.Empty(Cards());
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void TrainPeasantsLetsOnlyThePeasantOutAndGoesOnWhenItBroughtItsLoadHome()
	{
		Step<TutorialIntroChapterTrainPeasants>();
		Step<TutorialIntroChapterTrainSoldiers>();
		TutorialStep[] steps = PlayIntro();
		Assert.True(steps[0].gameObject.activeSelf);
		Assert.Equal("Try building a peasant. They gather resources for you!", _notice.spriteText.Text);
		// During the peasant step the footman button must not queue anything.
		Tap(Button(UnitType.Footman).actionButton);
		Assert.Equal(0, UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(right, UnitType.Footman));
		// A tree two units from the deploy spot gives the peasant something to harvest, and full
		// resources pay for it.
		Tree(new Vector3(2f, 0f, 0f), 100f).Show();
		right.AddRemovePlayerResources(right.MaxResources);
		Tap(Button(UnitType.Peasant).actionButton);
		Deploy(new Vector3(3f, 0f, 0f));
		HarvestUnit peasant = (HarvestUnit)UnitManager.Current.GetSpawnedUnitsForPlayer(right).Single();
		// Listening starts before the run, so the harvester's return to base is recorded.
		List<HarvestUnit> returned = Listen<HarvestUnit>("NotifyHarvestUnitReturnedToBase");
		RunUntil(() => steps[1].gameObject.activeSelf);
		// The peasant must come home carrying 6 before step 1 takes over. Sixty frames later the
		// notice must have moved on to the soldier text.
		Assert.Equal(6f, returned.Single().ResourceCurrentCarryAmount);
		Assert.False(steps[0].gameObject.activeSelf);
		EngineDriver.RunFrames(60);
		Assert.Equal("Let's try training a soldier.", _notice.spriteText.Text);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void TrainSoldiersPitsTheTappedFootmanAgainstAWeakEnemyAndItsWinEndsTheChapterAndStartsTheMatch()
	{
		Step<TutorialIntroChapterTrainSoldiers>();
		PlayIntro();
		// The soldier step must add the Knight to the right player's units and fill their
		// resources.
		Assert.Equal(new[] { UnitType.Peasant, UnitType.Footman, UnitType.Archer, UnitType.Knight }, right.SelectedUnits.Select(u => u.unitType));
		Assert.Equal("Let's try training a soldier.", _notice.spriteText.Text);
		Assert.Equal(right.MaxResources, right.Resources);
		Tap(Button(UnitType.Footman).actionButton);
		Deploy(new Vector3(3f, 0f, 0f));
		LivingUnit ours = UnitManager.Current.GetSpawnedUnitsForPlayer(right).Single();
		LivingUnit enemy = UnitManager.Current.GetSpawnedUnitsForPlayer(left).Single();
		// The tapped footman must have 1000 max health, and the single enemy a quarter of the
		// settings' footman health.
		Assert.Equal(1000f, ours.MaxHealth);
		Assert.Equal(CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(UnitType.Footman).maxHealth * 0.25f, enemy.MaxHealth, 3);
		// Once the chapter is played, the chapter and all units must be cleared. When the AI
		// appears, the bar must show the roster again and the tutorial must be off.
		RunUntil(() => TutorialManager.Current.HasPlayedChapter(TutorialChapterType.TutorialIntro));
		Assert.Null(TutorialManager.Current.GetComponentInChildren<CRTutorialChapter>());
		Assert.Empty(UnitManager.Current.GetAllAliveUnits());
		RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(AIBrain)) != null);
		Assert.Equal(Roster, right.PlayerHudManager.unitMenuBar.unitButtons.Where(b => b.gameObject.activeSelf).Select(b => b.buttonUnitType));
		Assert.False(GameManager.Current.IsTutorialActive);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void MagicWeaponStepIsDoneWhenTheIceBlastFromTheSuperWeaponBarKillsTheThreeAttackers()
	{
		Step<TutorialIntroChapterMagicWeapon>();
		PlayIntro();
		FrostRain();
		Assert.Equal("Let's try fighting off the enemy attackers  using the Ice Blast tower.", _notice.spriteText.Text);
		List<LivingUnit> enemies = UnitManager.Current.GetSpawnedUnitsForPlayer(left).ToList();
		// The magic step must spawn three attackers and make the home base indestructible until it
		// ends.
		Assert.Equal(3, enemies.Count);
		Assert.True(right.homeBase.Indestructible);
		SuperWeaponMenuBar bar = UiAParts.WiredTowers(right.PlayerHudManager.superWeaponMenuBar);
		// The unit bar's bottom button switches to the super-weapon bar, and 1.2 s lets the switch
		// finish before the tower is picked.
		Tap(right.PlayerHudManager.unitMenuBar.hudBottomButton.bottomButton);
		RunSeconds(1.2f);
		Tap(bar.magicTowerButton.actionButton);
		Assert.Equal(HudBottomButtonStates.Abort, bar.hudBottomButton._currentHudBottomButtonStates);
		// Aiming on the super-weapon bar's zone at the first attacker must use up the frost rain.
		Deploy(enemies[0].transform.position, bar.spawnZone);
		Assert.False(SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.FrostboltRain, PlayerSide.Right));
		RunUntil(() => TutorialManager.Current.HasPlayedChapter(TutorialChapterType.TutorialIntro));
		// When the chapter has played, every attacker must be dead and the base must no longer be
		// indestructible.
		Assert.All(enemies, e => Assert.True(e.IsKilled));
		Assert.False(right.homeBase.Indestructible);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void MissileWeaponStepIsDoneWhenFourAimedShotsKillTheFourHiddenFootmen()
	{
		Step<TutorialIntroChapterMissileWeapon>();
		PlayIntro();
		Assert.Equal("Look! Enemy troops are hiding. Take them out using your missile tower.", _notice.spriteText.Text);
		List<LivingUnit> enemies = UnitManager.Current.GetSpawnedUnitsForPlayer(left).ToList();
		// The four hidden footmen must each start at a fifth of the settings' footman health.
		float weak = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(UnitType.Footman).maxHealth * 0.2f;
		Assert.Equal(4, enemies.Count);
		Assert.All(enemies, e => Assert.Equal(weak, e.CurrentHealth, 3));
		SuperWeaponMenuBar bar = UiAParts.WiredTowers(right.PlayerHudManager.superWeaponMenuBar);
		Tap(right.PlayerHudManager.unitMenuBar.hudBottomButton.bottomButton);
		RunSeconds(1.2f);
		// One aimed shot per footman, each waiting for the missile to be ready. The chapter must
		// not end before the last kill.
		foreach (LivingUnit enemy in enemies)
		{
			Assert.False(TutorialManager.Current.HasPlayedChapter(TutorialChapterType.TutorialIntro));
			RunUntil(() => SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.Missile, PlayerSide.Right));
			Tap(bar.missileTowerButton.actionButton);
			UiAParts.Shoot(bar.spawnZone, enemy.transform.position);
			RunUntil(() => enemy.IsKilled);
		}
		RunUntil(() => TutorialManager.Current.HasPlayedChapter(TutorialChapterType.TutorialIntro));
		Assert.False(right.homeBase.Indestructible);
		Assert.Empty(EngineDriver.Errors);
	}
}

// ---------- The missile super weapon (SuperWeaponMenuBar's aim, SuperWeaponManager, CannonTurret, CannonSuperWeapon) ----------

public class UiAMissileTests : GameTest
{
	[Fact]
	public void HoldSetsTheRangeAndTheShotHurtsOnlyTheEnemiesWhereItLandsAndLeavesACrater()
	{
		// MissileParts must come before RunToStart so the players made at the start carry the
		// cannon turret.
		LevelScene(GameSessionMode.SinglePlayer, global::Level.Level3, UnitType.Peasant, UnitType.Footman);
		UiAParts.MissileParts();
		RunToStart();
		SuperWeaponMenuBar bar = UiAParts.WiredTowers(right.PlayerHudManager.superWeaponMenuBar);
		LivingUnit aside = Spawn(left, new Vector3(-3f, 0f, 1f), UnitType.Footman)[0];
		// A footman held idle at x -3, which must take no damage from a shot landing at x 0.
		aside.stateManager.GoToState<Idle>();
		while (!SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.Missile, PlayerSide.Right))
		{
			// Steps frames with 0.5 passed to Frame until the right missile is ready, so the
			// cooldown does not hold up the shot.
			EngineDriver.Frame(0.5f);
		}
		LivingUnit target = Spawn(left, new Vector3(0f, 0f, 1f), UnitType.Footman)[0];
		target.stateManager.GoToState<Idle>();
		List<Player> fired = Listen<Player>("NotifyPlayerFiredMissile");
		// The switch to the super-weapon bar is given 70 frames before the tower is picked.
		Tap(right.PlayerHudManager.unitMenuBar.hudBottomButton.bottomButton);
		EngineDriver.RunFrames(70);
		Tap(bar.missileTowerButton.actionButton);

		// Held half the charge: half-way from the right border line (x 5) to the left one (x -5).
		UiAParts.Shoot(bar.spawnZone, new Vector3(0f, 0f, 1f));
		// Exactly one fired notice, from the right player, and the missile is no longer ready.
		Assert.Equal(new[] { right }, fired);
		Assert.False(SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.Missile, PlayerSide.Right));
		RunUntil(() => target.CurrentHealth < target.MaxHealth);

		// 40-60 piercing (the settings), up to double on a crit.
		Assert.InRange(target.MaxHealth - target.CurrentHealth, 40f, 80f);
		// The idle footman at x -3 must be unhurt.
		Assert.Equal(aside.MaxHealth, aside.CurrentHealth);
		// Exactly one crater, within 0.2 of x 0 and at z 1, where the shot was aimed.
		Crater crater = (Crater)Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Crater)));
		Assert.InRange(crater.transform.position.x, -0.2f, 0.2f);
		Assert.Equal(1f, crater.transform.position.z, 3);
		Assert.Empty(EngineDriver.Errors);
	}
}
