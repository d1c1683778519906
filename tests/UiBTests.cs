using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Menus, screens, HUD parts, tutorials, slideshow and sound, through the game's classes on
// GameObjects built as the scenes and prefabs hold them.

/// <summary>Building blocks of the scenes, a simulated tap, and a booted Init scene on demand.</summary>
public abstract class UiBTest : EngineTest
{
	GameServer _server;

	protected void BootGame()
	{
		_server = new GameServer(Path.Combine(InitScene.ContentFolder, "GameServer", "config-patch.json"));
		_server.Start();
		Boot(_server);
	}

	public override void Dispose()
	{
		if (_server != null)
		{
			_server.Stop();
		}
		base.Dispose();
	}

	protected static Transform Node(Transform parent, string name)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		return t;
	}

	protected static T Add<T>(Transform parent, string name) where T : Component
	{
		return Node(parent, name).gameObject.AddComponent<T>();
	}

	/// <summary>A root filled while inactive, so that every Awake sees its fields, as in a scene.</summary>
	protected static Transform Root(string name)
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		return root.transform;
	}

	protected static void Input(UIButton button, POINTER_INFO.INPUT_EVENT evt)
	{
		POINTER_INFO ptr = new POINTER_INFO { evt = evt };
		button.OnInput(ref ptr);
	}

	/// <summary>A tap as EZ GUI reports it, then the frames that run the invoked methods.</summary>
	protected static void Tap(UIButton button)
	{
		Input(button, POINTER_INFO.INPUT_EVENT.TAP);
		EngineDriver.RunFrames(3);
	}

	protected static void RunFor(float seconds)
	{
		EngineDriver.RunFrames((int)(seconds * 60f) + 1);
	}

	protected static UIActionBtn Button(Transform parent, string name, MonoBehaviour target = null, string method = "")
	{
		UIActionBtn button = Add<UIActionBtn>(parent, name);
		button.scriptWithMethodToInvoke = target;
		button.methodToInvoke = method;
		return button;
	}

	/// <summary>An on/off control that calls the same method on the target either way.</summary>
	protected static OnOffButton Toggle(Transform parent, string name, MonoBehaviour target, string method)
	{
		OnOffButton toggle = Add<OnOffButton>(parent, name);
		toggle.onButton = Add<UIButton>(toggle.transform, "On");
		toggle.offButton = Add<UIButton>(toggle.transform, "Off");
		toggle.onOffLabel = Add<SpriteText>(toggle.transform, "Label");
		toggle.onText = "On";
		toggle.offText = "Off";
		toggle.scriptWithMethodToInvoke = target;
		toggle.methodToInvokeWhenOn = method;
		toggle.methodToInvokeWhenOff = method;
		return toggle;
	}

	/// <summary>The menu scene's screen stack with the main screen and the options screen.</summary>
	protected sealed class MenuScene
	{
		public readonly MenuScreenManager manager;
		public readonly MainScreen main;
		public readonly OptionsMenuScreen options;
		public readonly UIButton optionsClose;
		public static readonly Vector3 MainOff = new Vector3(40f, 0f, 0f), OptionsOff = new Vector3(60f, 0f, 0f);

		public MenuScene()
		{
			Transform root = Root("Menu");
			Camera camera = Add<Camera>(root, "Main Camera");
			IglooSceneManager igloo = camera.gameObject.AddComponent<IglooSceneManager>();
			igloo.mainCamera = camera;
			igloo.preloadedMaterials = new Material[0];
			igloo.preloadedFontMaterials = new Material[0];

			manager = Add<MenuScreenManager>(root, "Menu Screen Manager");
			manager.transitionUIBlocker = Add<BoxCollider>(root, "Transition Blocker").transform;
			manager.woodBg = Add<PackedSprite>(root, "Wood Background").transform;
			manager.moneyBarAnimateItIn = Add<AnimateItIn>(root, "Money Bar");

			main = manager.mainScreen = Add<MainScreen>(root, "Main Screen");
			main.transform.position = MainOff;
			Transform m = main.transform;
			main.singlePlayerButton = Button(m, "Single Player");
			main.multiPlayerButton = Button(m, "Multi Player");
			main.optionsButton = Button(m, "Options");
			main.logoAnimate = Add<AnimateItIn>(m, "Logo");
			main.mainMenuBarAnimate = Add<AnimateItIn>(m, "Menu Bar");
			LogoAnimation towers = Add<LogoAnimation>(m, "Towers");
			towers.leftTowerMoveObj = Node(towers.transform, "Left Tower");
			towers.leftTowerShakeSprite = Add<PackedSprite>(towers.leftTowerMoveObj, "Left Sprite").transform;
			towers.leftTowerHidePosition = Node(towers.transform, "Left Hidden");
			towers.rightTowerMoveObj = Node(towers.transform, "Right Tower");
			towers.rightTowerShakeSprite = Add<PackedSprite>(towers.rightTowerMoveObj, "Right Sprite").transform;
			towers.rightTowerHidePosition = Node(towers.transform, "Right Hidden");
			towers.glows = new PackedSprite[0];
			main.logoTowerAnimation = towers;
			StackPanel misc = Add<StackPanel>(m, "Misc Buttons");
			main.miscButtonsStackPanel = misc;
			main.facebookButtonFade = Add<FadeItIn>(misc.transform, "Facebook");
			main.twitterButtonFade = Add<FadeItIn>(misc.transform, "Twitter");
			main.gameCenterButtonFade = Add<FadeItIn>(misc.transform, "Game Center");
			main.leaderboardButtonFade = Add<FadeItIn>(misc.transform, "Leaderboards");
			main.achievementButtonFade = Add<FadeItIn>(misc.transform, "Achievements");
			main.everyplayButtonFade = Add<FadeItIn>(misc.transform, "Everyplay");
			misc.items = misc.GetComponentsInChildren<FadeItIn>(true).Select(f => f.transform).ToArray();

			options = manager.optionsMenuScreen = Add<OptionsMenuScreen>(root, "Options Screen");
			options.transform.position = OptionsOff;
			OptionsMenuScreen o = options;
			Transform t = o.transform;
			o.leftAnimateIn = Add<AnimateItIn>(t, "Left");
			o.rightAnimateIn = Add<AnimateItIn>(t, "Right");
			o.bottomAnimateIn = Add<AnimateItIn>(t, "Bottom");
			o.leftPageButton = Button(t, "Page Left");
			o.rightPageButton = Button(t, "Page Right");
			o.leftPageArrowSprite = Add<PackedSprite>(t, "Left Arrow");
			o.rightPageArrowSprite = Add<PackedSprite>(t, "Right Arrow");
			o.pageLabel = Add<SpriteText>(t, "Page");
			o.confVersionText = Add<SpriteText>(t, "Config Version");
			o.soundOnOffButton = Toggle(t, "Sound", o, "ToggleSound");
			o.musicOnOffButton = Toggle(t, "Music", o, "ToggleMusic");
			o.everyplayButton = Toggle(t, "Everyplay", o, "ToggleEveryplay");
			o.everyplayLabel = Add<SpriteText>(t, "Everyplay Label");
			UIActionBtn tutorial = Button(t, "Tutorial", o, "StartTutorial");
			UIActionBtn restore = Button(t, "Restore", o, "RestoreIAPs");
			o.storyIntroButton = Button(t, "Intro", o, "ShowIntroChapter");
			o.storyIntroLock = Add<PackedSprite>(t, "Intro Lock");
			o.storyChapter1IntroButton = Button(t, "Chapter 1 Intro", o, "ShowChapter1Intro");
			o.storyChapter1IntroLock = Add<PackedSprite>(t, "Chapter 1 Intro Lock");
			o.storyChapter1OutroButton = Button(t, "Chapter 1 Outro", o, "ShowChapter1Outro");
			o.storyChapter1OutroLock = Add<PackedSprite>(t, "Chapter 1 Outro Lock");
			o.storyChapter2IntroButton = Button(t, "Chapter 2 Intro", o, "ShowChapter2Intro");
			o.storyChapter2IntroLock = Add<PackedSprite>(t, "Chapter 2 Intro Lock");
			o.storyChapter2OutroButton = Button(t, "Chapter 2 Outro", o, "ShowChapter2Outro");
			o.storyChapter2OutroLock = Add<PackedSprite>(t, "Chapter 2 Outro Lock");
			o.settingsPages = new[]
			{
				Page(new[] { o.soundOnOffButton, o.musicOnOffButton, o.everyplayButton }, new SpriteText[] { o.everyplayLabel }),
				Page(new OnOffButton[0], new SpriteText[0], tutorial, restore),
				Page(new OnOffButton[0], new SpriteText[0], o.storyIntroButton, o.storyIntroLock, o.storyChapter1IntroButton, o.storyChapter1IntroLock),
				Page(new OnOffButton[0], new SpriteText[0], o.storyChapter1OutroButton, o.storyChapter1OutroLock, o.storyChapter2IntroButton,
					o.storyChapter2IntroLock, o.storyChapter2OutroButton, o.storyChapter2OutroLock)
			};
			optionsClose = Button(t, "Close", o, "CloseButtonClicked");

			root.gameObject.SetActive(true);
			EngineDriver.RunFrames(5);
		}

		static SettingsPage Page(OnOffButton[] toggles, SpriteText[] labels, params SpriteBase[] sprites)
		{
			return new SettingsPage { onOffButtons = toggles, labelItems = labels, spriteBaseItems = sprites };
		}
	}
}

public class UiBOptionsScreenTests : UiBTest
{
	[Fact]
	public void OptionsOpenFromTheMainScreenPageAndCloseBackToIt()
	{
		BootGame();
		MenuScene menu = new MenuScene();
		Assert.Equal(Vector3.zero, menu.main.transform.position);

		Tap(menu.main.optionsButton);
		Assert.Equal(Vector3.zero, menu.options.transform.position);
		Assert.Equal(MenuScene.MainOff, menu.main.transform.position);
		Assert.Equal("1/4", menu.options.pageLabel.Text);
		Assert.False(menu.options.leftPageButton.controlIsEnabled);

		Tap(menu.options.rightPageButton);
		Tap(menu.options.rightPageButton);
		Tap(menu.options.rightPageButton);
		Assert.Equal("4/4", menu.options.pageLabel.Text);
		Assert.False(menu.options.rightPageButton.controlIsEnabled);
		Assert.True(menu.options.soundOnOffButton.onButton.IsHidden() && menu.options.soundOnOffButton.offButton.IsHidden());

		// Close brings the options out and the main screen back, and lifts the transition blocker.
		Tap(menu.optionsClose);
		RunFor(0.5f);
		Assert.Equal(MenuScene.OptionsOff, menu.options.transform.position);
		Assert.Equal(Vector3.zero, menu.main.transform.position);
		Assert.Equal(30f, menu.manager.transitionUIBlocker.position.x);
	}

	[Fact]
	public void SoundToggleOnTheOptionsScreenTurnsSoundOff()
	{
		BootGame();
		MenuScene menu = new MenuScene();
		Tap(menu.main.optionsButton);
		OnOffButton sound = menu.options.soundOnOffButton;
		Assert.True(sound.turnedOn);

		Tap(sound.onButton);
		Assert.False(SoundManager.Current.IsSoundEnabled);
		Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled", 1));
		Assert.True(sound.onButton.IsHidden());
		Assert.False(sound.offButton.IsHidden());
		Assert.Equal("Off", sound.onOffLabel.Text);
	}
}

public class UiBSwitchSidesTests : UiBTest
{
	[Fact]
	public void EachChoiceClosesThePromptThenRunsItsCallbackAndCloseRunsNone()
	{
		BootGame();
		Transform root = Root("Switch Sides Screen");
		root.position = new Vector3(20f, 0f, 0f);
		SwitchSidesScreen screen = root.gameObject.AddComponent<SwitchSidesScreen>();
		screen.topAnimateIn = Add<AnimateItIn>(root, "Top");
		screen.switchButton = Button(root, "Switch");
		screen.dontSwitchButton = Button(root, "Don't Switch");
		screen.closeButton = Button(root, "Close");
		root.gameObject.SetActive(true);
		int switched = 0, kept = 0;

		screen.Initialize(() => switched++, () => kept++);
		screen.OnBringIn();
		Assert.Equal(Vector3.zero, root.position);
		Tap(screen.switchButton);
		RunFor(0.3f);
		Assert.Equal(new Vector3(20f, 0f, 0f), root.position);
		Assert.Equal((1, 0), (switched, kept));

		screen.OnBringIn();
		Tap(screen.closeButton);
		RunFor(0.3f);
		Assert.Equal(new Vector3(20f, 0f, 0f), root.position);
		Assert.Equal((1, 0), (switched, kept));
	}
}

public class UiBPanelTabsTests : UiBTest
{
	PanelTabs Tabs(Action tab1, Action tab2)
	{
		Transform root = Root("Panel Tabs");
		PanelTabs tabs = root.gameObject.AddComponent<PanelTabs>();
		tabs.tab1Button = Button(root, "Tab 1");
		tabs.tab2Button = Button(root, "Tab 2");
		tabs.tab1Button.transform.localPosition = tabs.tab2Button.transform.localPosition = new Vector3(0f, 1f, 0f);
		tabs.tab1ContentParent = Node(root, "Tab 1 Content").gameObject;
		tabs.tab2ContentParent = Node(root, "Tab 2 Content").gameObject;
		tabs.Initialize(tab1, tab2);
		root.gameObject.SetActive(true);
		EngineDriver.Frame();
		return tabs;
	}

	[Fact]
	public void TappingTheSecondTabShowsItsContentAndCallsBack()
	{
		int first = 0, second = 0;
		PanelTabs tabs = Tabs(() => first++, () => second++);
		Assert.Equal(1, first);
		Assert.True(tabs.tab1ContentParent.activeSelf);

		Tap(tabs.tab2Button);
		Assert.Equal(1, second);
		Assert.False(tabs.IsTab1Selected);
		Assert.True(tabs.tab2ContentParent.activeSelf);
		Assert.False(tabs.tab1ContentParent.activeSelf);
		Assert.False(tabs.tab2Button.controlIsEnabled);
	}

	[Fact]
	public void SelectingTheSameTabOnEveryVisitRaisesItOnlyOnce()
	{
		// MultiPlayerSideSelectScreen selects tab 1 each time the screen is shown.
		PanelTabs tabs = Tabs(null, null);
		tabs.SetTabActive(1);
		tabs.SetTabActive(1);
		Assert.Equal(1.1f, tabs.tab1Button.transform.localPosition.y, 4);
		Tap(tabs.tab2Button);
		Tap(tabs.tab2Button);
		Assert.Equal(1.1f, tabs.tab2Button.transform.localPosition.y, 4);
		Assert.Equal(1f, tabs.tab1Button.transform.localPosition.y, 4);
	}
}

public class UiBButtonFeedbackTests : UiBTest
{
	[Fact]
	public void PressScalesTheAssignedButtonUpAndTheTapRestoresIt()
	{
		Transform root = Root("Button");
		root.localScale = new Vector3(2f, 2f, 2f);
		UIButton button = root.gameObject.AddComponent<UIButton>();
		ScaleOnButtonClick scaler = root.gameObject.AddComponent<ScaleOnButtonClick>();
		scaler.button = button;
		root.gameObject.SetActive(true);
		EngineDriver.Frame();

		Input(button, POINTER_INFO.INPUT_EVENT.PRESS);
		Assert.Equal(2.04f, root.localScale.x, 4);
		Input(button, POINTER_INFO.INPUT_EVENT.TAP);
		Assert.Equal(new Vector3(2f, 2f, 2f), root.localScale);
	}

	[Fact]
	public void TapPlaysTheButtonsSound()
	{
		BootGame();
		GameObject buttonObject = new GameObject("Button");
		UIButton button = buttonObject.AddComponent<UIButton>();
		buttonObject.AddComponent<PlaySoundOnButtonClick>().soundNameToPlayOnTap = GameSounds.ButtonTap;
		EngineDriver.Frame();

		Input(button, POINTER_INFO.INPUT_EVENT.TAP);
		AudioSource source = SoundManager.Current.gameObject.GetComponents<AudioSource>().Single(s => s.isPlaying);
		Assert.Equal("ButtonTap", source.clip.name);
	}
}

public class UiBSoundManagerTests : UiBTest
{
	[Fact]
	public void SoundsPlayFromThePoolStopByNameAndStaySilentWhenDisabled()
	{
		BootGame();
		AudioSource[] pool = SoundManager.Current.gameObject.GetComponents<AudioSource>();
		SoundManager.Current.Play(GameSounds.WindLoop);
		AudioSource wind = pool.Single(s => s.isPlaying);
		Assert.True(wind.loop);
		Assert.Equal("WindLoop", wind.clip.name);

		SoundManager.Current.Stop(GameSounds.WindLoop, 0.2f);
		RunFor(0.3f);
		Assert.False(wind.isPlaying);

		SoundManager.Current.DisableSound();
		SoundManager.Current.Play(GameSounds.ButtonTap);
		Assert.DoesNotContain(pool, s => s.isPlaying);
		Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled", 1));
	}
}

public class UiBTutorialTests : UiBTest
{
	[Fact]
	public void ChapterPlaysItsStepsInOrderAndIsRecordedAsPlayed()
	{
		BootGame();
		GameObject prefab = EngineDriver.CreatePrefab("Intro Chapter");
		TutorialChapter chapter = prefab.AddComponent<TutorialChapter>();
		chapter.chapterType = TutorialChapterType.TutorialIntro;
		chapter.materialsUsed = new Material[0];
		chapter.steps = new[] { Add<TutorialStep>(prefab.transform, "Step 1"), Add<TutorialStep>(prefab.transform, "Step 2") };
		TutorialManager manager = new GameObject("Tutorial Manager").AddComponent<TutorialManager>();
		manager.chapterList = new[] { new TutorialChapterInfo { chapterType = TutorialChapterType.TutorialIntro, TutorialChapterPrefab = prefab } };
		manager.Initialize();
		bool finished = false;

		manager.PlayChapter(TutorialChapterType.TutorialIntro, null, () => finished = true);
		TutorialStep[] steps = manager.GetComponentInChildren<TutorialChapter>().steps;
		Assert.True(steps[0].gameObject.activeSelf && !steps[1].gameObject.activeSelf);
		steps[0].NextStep();
		Assert.True(!steps[0].gameObject.activeSelf && steps[1].gameObject.activeSelf);
		Assert.False(manager.HasPlayedChapter(TutorialChapterType.TutorialIntro));
		steps[1].NextStep();
		EngineDriver.Frame();
		Assert.True(finished);
		Assert.True(manager.HasPlayedChapter(TutorialChapterType.TutorialIntro));
		Assert.Null(manager.GetComponentInChildren<TutorialChapter>());
	}
}

public class UiBSlideshowTests : UiBTest
{
	/// <summary>The chapter's player prefab: a black background and one slide of two seconds.</summary>
	static void AddChapter(string key)
	{
		GameObject prefab = EngineDriver.CreatePrefab(key + " Slideshow");
		SlideshowPlayer player = prefab.AddComponent<SlideshowPlayer>();
		player.transitionEffect = SlideshowTransitionEffect.FadeToBlack;
		player.slideshowMusicIndex = 0;
		PackedSprite black = Add<PackedSprite>(prefab.transform, "Black");
		player.blackBackground = black.gameObject.AddComponent<SpriteFader>();
		player.blackBackground.fadeObject = black.gameObject;
		SlideshowSlide slide = Add<SlideshowSlide>(prefab.transform, "Slide 1");
		slide.totalShowTime = 2f;
		slide.storySounds = new StorySound[0];
		slide.autoFadeParent = slide.kenBurnsParent = Add<PackedSprite>(slide.transform, "Picture").transform;
		player.slideshowSlides = new[] { slide };
		SlideshowChapterManager.Current.chapters = new[] { new SlideshowChapter { key = key, slideshowPlayerPrefab = prefab } };
	}

	static void RunUntilOrFor(Func<bool> done, float seconds)
	{
		for (int i = 0; i < seconds * 60f && !done(); i++)
		{
			EngineDriver.Frame();
		}
	}

	[Fact]
	public void ChapterPlaysItsSlidesThenIsMarkedShownAndCleared()
	{
		BootGame();
		AddChapter("Intro");
		SlideshowChapterManager slideshows = SlideshowChapterManager.Current;
		bool shown = false;

		slideshows.PlayChapter("Intro", false, true, true, () => shown = true);
		Assert.True(slideshows.uiBlocker.gameObject.activeSelf);
		Assert.True(MusicManager.Current.IsPlayingStoryMusic());
		RunFor(1f);
		Assert.Equal(0, slideshows.SlideshowPlayer.SlideIndex);
		Assert.False(slideshows.HaveShownChapter("Intro"));

		RunUntilOrFor(() => shown, 5f);
		Assert.True(shown);
		Assert.True(slideshows.HaveShownChapter("Intro"));
		Assert.False(slideshows.uiBlocker.gameObject.activeSelf);
		Assert.Null(slideshows.SlideshowPlayer);
	}

	[Fact]
	public void ATapSkipsTheSlide()
	{
		BootGame();
		AddChapter("Intro");
		bool shown = false;
		SlideshowChapterManager.Current.PlayChapter("Intro", false, false, false, () => shown = true);
		RunFor(0.6f);

		UnityEngine.Input.mouseButtonsUp.Add(0);
		EngineDriver.Frame();
		UnityEngine.Input.mouseButtonsUp.Clear();
		RunFor(0.7f);
		Assert.True(shown);
	}

	[Fact]
	public void StoryReplayFromOptionsLeavesTheMenuMusicPlaying()
	{
		BootGame();
		MenuScene menu = new MenuScene();
		AddChapter("Intro");
		Tap(menu.main.optionsButton);

		// What the intro button calls once the story is unlocked.
		menu.options.ShowIntroChapter();
		RunUntilOrFor(() => SlideshowChapterManager.Current.HaveShownChapter("Intro"), 6f);
		RunFor(2f);
		Assert.True(MusicManager.Current.IsPlayingMenuMusic());
	}

	[Fact]
	public void AnUnanimatedSlideShowsItsThreePartBackgroundAtOnce()
	{
		BootGame();
		Transform root = Root("Slide");
		SlideshowSlide slide = root.gameObject.AddComponent<SlideshowSlide>();
		slide.storySounds = new StorySound[0];
		slide.useKenBurns = false;
		ThreePartBackground background = slide.threePartBackgroundAligner = Add<ThreePartBackground>(root, "Background");
		background.leftPart = Add<PackedSprite>(background.transform, "Left");
		background.middlePart = Add<PackedSprite>(background.transform, "Middle");
		background.rightPart = Add<PackedSprite>(background.transform, "Right");
		root.gameObject.SetActive(true);

		slide.StartSlide(false, false, 0f);
		EngineDriver.RunFrames(3);
		Assert.Equal(1f, background.middlePart.color.a);
		Assert.Equal(1f, background.leftPart.color.a);
	}
}

public class UiBPointArrowTests : UiBTest
{
	[Fact]
	public void ArrowShowsAndBobsAgainAfterBeingDisabledAndEnabled()
	{
		Transform root = Root("Arrow");
		PointArrow arrow = root.gameObject.AddComponent<PointArrow>();
		arrow.arrowSprite = Add<PackedSprite>(root, "Sprite");
		root.gameObject.SetActive(true);
		RunFor(0.1f);
		Assert.NotEqual(0f, arrow.arrowSprite.transform.localPosition.x);

		root.gameObject.SetActive(false);
		root.gameObject.SetActive(true);
		RunFor(0.1f);
		Assert.False(arrow.arrowSprite.IsHidden());
	}
}

public class UiBVisualPartsTests : UiBTest
{
	[Fact]
	public void StackPanelLaysItemsOutRightToLeftAndClosesUpOnRemove()
	{
		Transform root = Root("Stack Panel");
		StackPanel panel = root.gameObject.AddComponent<StackPanel>();
		panel.layoutDirection = StackPanelDirection.RightToLeft;
		Transform a = Node(root, "A"), b = Node(root, "B"), c = Node(root, "C");
		panel.items = new[] { a, b, c };
		root.gameObject.SetActive(true);
		Assert.Equal(new[] { -0.25f, -1.75f, -3.25f }, panel.items.Select(t => t.localPosition.x));

		panel.RemoveItem(b);
		Assert.Equal(-1.75f, c.localPosition.x);
	}

	[Fact]
	public void FaderFadesOutThenHidesAndAFadeInShowsAgain()
	{
		Transform root = Root("Hint");
		PackedSprite sprite = root.gameObject.AddComponent<PackedSprite>();
		SpriteFader fader = root.gameObject.AddComponent<SpriteFader>();
		fader.fadeObject = root.gameObject;
		root.gameObject.SetActive(true);
		fader.Initialize();
		SpriteFaderStatus? outcome = null;

		fader.FadeOut(0.2f, s => outcome = s);
		RunFor(0.3f);
		Assert.Equal(SpriteFaderStatus.CompletedOrAlreadyFaded, outcome);
		Assert.True(sprite.IsHidden());
		Assert.Equal(0f, sprite.color.a);

		fader.FadeIn(0.2f, s => outcome = s);
		fader.FadeIn(0.2f, s => outcome = s);
		Assert.Equal(SpriteFaderStatus.AbortedOrAlreadyRunning, outcome);
		RunFor(0.3f);
		Assert.False(sprite.IsHidden());
		Assert.Equal(1f, sprite.color.a);
	}
}
