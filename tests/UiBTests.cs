/*
 * Builds the game's menu screens, buttons, tabs, faders, slideshows and tutorial parts in code,
 * wired the way the scenes and prefabs wire them. It then drives them with simulated pointer
 * events and counted engine frames, and checks positions, labels, animations, saved preferences
 * and app state. UiBTest supplies the builders: Root makes an inactive parent so every field can
 * be set before any Awake runs, Fill gives each empty part field a named child by reflection, and
 * MenuScene assembles the whole screen stack and then activates it. Tests that read the game's
 * singletons call BootGame before building anything. Waits are counted in frames at 60 per second.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static SceneParts;

// Menus, screens, HUD parts, tutorials, slideshow and sound, through the game's classes on
// GameObjects built as the scenes and prefabs hold them.

/// <summary>Building blocks of the scenes, a simulated tap, and a booted Init scene on demand.</summary>
public abstract class UiBTest : GameServerTest
{
	/// <summary>
	/// Starts the server before handing it to Boot. Tests that read AppManager.Current,
	/// SoundManager.Current, MusicManager.Current or SlideshowChapterManager.Current call this
	/// first; the button-scale, tab, arrow and layout tests build objects that need none of these
	/// and skip it.
	/// </summary>
	protected void BootGame()
	{
		server.Start();
		Boot(server);
	}

	/// <summary>
	/// Fill only creates children for fields whose type is one of these or derives from one,
	/// because the check uses IsAssignableFrom. Transform is listed so plain anchor fields such as
	/// grassMap or levelPreviewParent get an empty node.
	/// </summary>
	static readonly Type[] Parts = { typeof(SpriteRoot), typeof(SpriteText), typeof(AnimateItIn), typeof(UnitLevelStarBar), typeof(Transform) };

	/// <summary>Gives each empty sprite, button, text, slide-in, star bar and transform field of the
	/// component a child object of its own named after the field, as the scene and prefabs hold them.</summary>
	protected static T Fill<T>(T c) where T : Component
	{
		// Only public instance fields are looked at, so private and static fields are never
		// filled.
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// A field that already holds a value is skipped, so anything assigned before Fill is
			// kept. A field whose type matches none of the listed types is skipped too and stays
			// null unless the caller sets it.
			if (f.GetValue(c) != null || !Parts.Any(p => p.IsAssignableFrom(f.FieldType)))
			{
				continue;
			}
			// The child is named after the field, so a field called bannerSprite gets a child
			// object called bannerSprite under the component's transform.
			Transform t = Node(c.transform, f.Name);
			// A Transform field takes the bare node. Any other field gets a component of its exact
			// declared type, added through the generic AddComponent made at run time, because the
			// type is only known from the FieldInfo.
			object part = f.FieldType == typeof(Transform) ? t : typeof(GameObject).GetMethods().First(m => m.Name == "AddComponent" && m.IsGenericMethod)
				.MakeGenericMethod(f.FieldType).Invoke(t.gameObject, null);
			// A star bar needs its star sprites as well: three PackedSprites named Star 1 to Star
			// 3, each asked for a "Filled" animation. The upgrade test later reads "Filled" on the
			// first star and null on the second.
			if (part is UnitLevelStarBar bar)
			{
				bar.stars = Enumerable.Range(1, 3).Select(i => Add<PackedSprite>(t, "Star " + i)).ToList();
				bar.stars.ForEach(star => Anims(star, "Filled"));
			}
			f.SetValue(c, part);
		}
		return c;
	}

	/// <summary>
	/// Asks the sprite for each named animation in turn. Tests later compare GetCurAnim().name
	/// against these same names, such as "Locked" on a banner or "Selected" on a row frame.
	/// </summary>
	protected static void Anims(AutoSpriteBase sprite, params string[] names)
	{
		foreach (string name in names)
		{
			sprite.GetAnim(name);
		}
	}

	/// <summary>A curved label with its glyph prefab and curve control point.</summary>
	protected static CurvedText Curved(Transform parent, string name)
	{
		CurvedText text = Add<CurvedText>(parent, name);
		// The glyph prefab and the control point are children of the label itself. The glyph
		// prefab is anchored lower left before the label is used.
		text.spriteTextPrefab = Add<SpriteText>(text.transform, "Glyph");
		text.spriteTextPrefab.anchor = SpriteText.Anchor_Pos.Lower_Left;
		text.controlPosition = Node(text.transform, "Control");
		return text;
	}

	protected static GameObject Particles(string name)
	{
		// A prefab carrying only a ParticleSystem. It is used for confetti, snow and grass, and
		// the snow-and-grass test finds the map's particles by looking for this component among
		// the map parts' children.
		GameObject prefab = EngineDriver.CreatePrefab(name);
		prefab.AddComponent<ParticleSystem>();
		return prefab;
	}

	/// <summary>A root filled while inactive, so that every Awake sees its fields, as in a scene.</summary>
	protected static Transform Root(string name)
	{
		GameObject root = new GameObject(name);
		// Components added under an inactive root do not run Awake until the root is activated.
		// This lets a test wire every field first and then call SetActive(true) once.
		root.SetActive(false);
		return root.transform;
	}

	protected static void Input(UIButton button, POINTER_INFO.INPUT_EVENT evt)
	{
		// Only the event kind is set on the pointer info. The struct is passed by ref because that
		// is how OnInput takes it.
		POINTER_INFO ptr = new POINTER_INFO { evt = evt };
		button.OnInput(ref ptr);
	}

	/// <summary>A tap as EZ GUI reports it, then the frames that run the invoked methods.</summary>
	protected static void Tap(UIButton button)
	{
		Input(button, POINTER_INFO.INPUT_EVENT.TAP);
		// Three frames follow the tap so that work started by the tap has run before the test
		// reads the result.
		EngineDriver.RunFrames(3);
	}

	protected static void RunFor(float seconds)
	{
		// Converts seconds to frames at 60 per second and adds one more frame, so even a very
		// short wait runs at least one frame. For example, 0.5 s gives 30 + 1 = 31 frames, and 6.5
		// s gives 391.
		EngineDriver.RunFrames((int)(seconds * 60f) + 1);
	}

	protected static UIActionBtn Button(Transform parent, string name, MonoBehaviour target = null, string method = "")
	{
		// With the defaults, the button carries no target or method of its own. The main-screen
		// buttons are built this way, while screen and close buttons pass the target and the
		// method name to invoke.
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
		// The label texts are the ones the sound test reads back: after turning sound off it
		// expects "Off" on the label.
		toggle.onText = "On";
		toggle.offText = "Off";
		toggle.scriptWithMethodToInvoke = target;
		// Both states call the same method, so the target method itself has to work out the new
		// state. The options screen gets ToggleSound, ToggleMusic and ToggleEveryplay this way.
		toggle.methodToInvokeWhenOn = method;
		toggle.methodToInvokeWhenOff = method;
		return toggle;
	}

	/// <summary>The menu scene: the screen stack with the main and options screens and the screens
	/// of the maps, the difficulty, unit picking and info, challenges, unlocking and side selection.</summary>
	protected sealed class MenuScene
	{
		public readonly MenuScreenManager manager;
		public readonly MainScreen main;
		public readonly OptionsMenuScreen options;
		/// <summary>
		/// These close buttons are not fields of their screens. They are built with Button and kept
		/// here so that tests can tap them.
		/// </summary>
		public readonly UIButton optionsClose, difficultyClose, challengesClose;
		public readonly MsgBoxScreen msgBox;
		public readonly LoadingScreen loading;
		public readonly WorldMapScreen map;
		public readonly SinglePlayerDifficultyScreen difficulty;
		public readonly SelectUnitsScreen pickerBlue, pickerRed;
		public readonly UnitInfoScreen unitInfo;
		public readonly ChallengeModeScreen challenges;
		public readonly UnlockLevelsScreen unlock;
		public readonly MultiPlayerSideSelectScreen sides;
		/// <summary>
		/// Each screen starts at one of these off positions and is counted as shown only at the
		/// origin. The main screen starts at x 40, options at x 60 and every other screen at x 80.
		/// The options test expects the main screen to return to MainOff when options come in.
		/// </summary>
		public static readonly Vector3 MainOff = new Vector3(40f, 0f, 0f), OptionsOff = new Vector3(60f, 0f, 0f), Off = new Vector3(80f, 0f, 0f);

		public MenuScene()
		{
			// The whole menu hangs under one inactive root, which is activated only after every
			// screen is wired.
			Transform root = Root("Menu");
			Camera camera = Add<Camera>(root, "Main Camera");
			IglooSceneManager igloo = camera.gameObject.AddComponent<IglooSceneManager>();
			igloo.mainCamera = camera;
			// The empty material arrays give the scene manager nothing to preload.
			igloo.preloadedMaterials = new Material[0];
			igloo.preloadedFontMaterials = new Material[0];

			manager = Add<MenuScreenManager>(root, "Menu Screen Manager");
			// The transition blocker is a collider whose transform the manager moves. The options
			// test reads its x position after a close.
			manager.transitionUIBlocker = Add<BoxCollider>(root, "Transition Blocker").transform;
			manager.woodBg = Add<PackedSprite>(root, "Wood Background").transform;
			manager.moneyBarAnimateItIn = Add<AnimateItIn>(root, "Money Bar");

			// The chained assignment stores the screen both on the manager and in this class's
			// field. The same pattern is used for every screen below.
			main = manager.mainScreen = Add<MainScreen>(root, "Main Screen");
			// Although the main screen starts off to the side, the first options test expects it
			// at the origin once construction ends. The five frames run after activation are what
			// bring it in.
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
			// The stack panel's items are collected from the FadeItIn children in child order. The
			// true argument includes inactive objects, and the root is still inactive at this
			// point.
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
			// The three toggles invoke methods on the options screen itself. They are also listed
			// on settings page 1, so paging away hides them.
			o.soundOnOffButton = Toggle(t, "Sound", o, "ToggleSound");
			o.musicOnOffButton = Toggle(t, "Music", o, "ToggleMusic");
			o.everyplayButton = Toggle(t, "Everyplay", o, "ToggleEveryplay");
			o.everyplayLabel = Add<SpriteText>(t, "Everyplay Label");
			// The tutorial and restore buttons are not options-screen fields. They live only on
			// settings page 2, and the restore test finds that button by its method name
			// "RestoreIAPs".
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
			// Four pages, which the test reads as "1/4" on opening and "4/4" after three right
			// taps. Page 1 holds the toggles and their label, page 2 the tutorial and restore
			// buttons, page 3 the intro and the first chapter intro with their locks, and page 4
			// the remaining story buttons and locks.
			o.settingsPages = new[]
			{
				Page(new[] { o.soundOnOffButton, o.musicOnOffButton, o.everyplayButton }, new SpriteText[] { o.everyplayLabel }),
				Page(new OnOffButton[0], new SpriteText[0], tutorial, restore),
				Page(new OnOffButton[0], new SpriteText[0], o.storyIntroButton, o.storyIntroLock, o.storyChapter1IntroButton, o.storyChapter1IntroLock),
				Page(new OnOffButton[0], new SpriteText[0], o.storyChapter1OutroButton, o.storyChapter1OutroLock, o.storyChapter2IntroButton,
					o.storyChapter2IntroLock, o.storyChapter2OutroButton, o.storyChapter2OutroLock)
			};
			optionsClose = Button(t, "Close", o, "CloseButtonClicked");

			// The message box and the loading screen are filled like the other screens. The
			// message box's title, text and OK button are read and tapped by several tests.
			msgBox = manager.msgBoxScreen = Screen<MsgBoxScreen>(root, "Msg Box");
			loading = manager.loadingLevelScreen = Screen<LoadingScreen>(root, "Loading");
			// The confetti component gets a particle prefab and is not kept in a field.
			Add<ConfettiParticleSystem>(root, "Confetti").confettiParticlesPrefab = Particles("Confetti Particles");

			map = manager.worldMapScreen = Screen<WorldMapScreen>(root, "World Map");
			map.mapScrollList = Add<UIScrollList>(map.transform, "Scroll List");
			map.scrollListPaddingsAtEnd = new DeviceModifier[0];
			// The map's list item prefab holds the list container and the WorldMapListContainer.
			// Fill creates the grassMap and winterMap nodes that the placeholders hang under.
			map.worldMapPrefab = EngineDriver.CreatePrefab("World Map Item");
			map.worldMapPrefab.AddComponent<UIListItemContainer>();
			WorldMapListContainer world = Fill(map.worldMapPrefab.AddComponent<WorldMapListContainer>());
			world.winterParticleSystemPrefab = Particles("Snow");
			world.grassParticleSystemPrefab = Particles("Grass");
			// Levels 1 to 3 get placeholders on the grass part and level 4 on the winter part.
			// Four banners appear in all, which is the count the map tests check.
			world.worldMapPart1BannerPlaceholders = Placeholders(world.grassMap, Level.Level1, Level.Level2, Level.Level3);
			world.worldMapPart2BannerPlaceholders = Placeholders(world.winterMap, Level.Level4);
			world.levelBannerPrefab = EngineDriver.CreatePrefab("Level Banner");
			// The banner prefab's sprites and its button come from Fill. The anim names registered
			// here are the ones the single-player and multiplayer map tests read.
			LevelBanner banner = Fill(world.levelBannerPrefab.AddComponent<LevelBanner>());
			Anims(banner.bannerSprite, "Multiplayer", "Locked");
			Anims(banner.dotSprite, "Enabled", "Disabled");
			Anims(banner.medalSprite, "Casual", "Normal", "Heroic");
			// The arrow is built and filled separately and then assigned. The map tests tap its
			// buttonWithAction to open the current level.
			banner.currentLevelArrow = Fill(Add<CurrentLevelArrow>(banner.transform, "Arrow"));
			banner.unlockParticleSystem = Add<ParticleSystem>(banner.transform, "Unlock Particles");

			SinglePlayerDifficultyScreen d = difficulty = manager.singlePlayerDifficultyScreen = Screen<SinglePlayerDifficultyScreen>(root, "Difficulty");
			d.levelPreviewer = Add<LevelPreviewer>(d.transform, "Previewer");
			// The difficulty screen's previewer gets one preview prefab per map level, and the
			// preview test expects the one for the opened level.
			d.levelPreviewer.levelPreviews = Previews();
			// The arrow and next buttons created by Fill are only given their target and method
			// name here. Before this they invoke nothing.
			Invokes(d.reduceDifficultyButton, d, "ReduceDifficulty");
			Invokes(d.increaseDifficultyButton, d, "IncreaseDifficulty");
			Invokes(d.nextButton, d, "NextButtonClicked");
			difficultyClose = Button(d.transform, "Close", d, "CloseButtonClicked");
			Anims(d.reduceDifficultyArrow, "Disabled");
			Anims(d.increaseDifficultyArrow, "Disabled");
			Anims(d.smallMedal, "Casual", "Normal", "Heroic");
			// The label starts as "Next". The challenge test expects it to become "Start
			// challenge" once a unit challenge is chosen.
			d.nextLabel.Text = "Next";

			// The row prefab and the slot prefab are shared by both pickers. Each picker builds
			// its own copies of them.
			GameObject row = EngineDriver.CreatePrefab("Unit Row");
			SelectUnitDisplayItem item = Fill(row.AddComponent<SelectUnitDisplayItem>());
			Anims(item.selectUnitButtonFrame, "Selected");
			Anims(item.backgroundRowSprite, "Gold");
			GameObject slot = EngineDriver.CreatePrefab("Unit Slot");
			SelectedUnitsButton slotButton = Fill(slot.AddComponent<SelectedUnitsButton>());
			// Each slot carries a Remove button aimed at the slot's own SelectedUnitsButton. The
			// picker test removes the knight by tapping the UIActionBtn found in that slot.
			Button(slot.transform, "Remove", slotButton, "RemoveUnitFromSelected");
			pickerBlue = manager.selectUnitsScreenBlue = Picker(root, "Select Units Blue", row, slot);
			pickerRed = manager.selectUnitsScreenRed = Picker(root, "Select Units Red", row, slot);

			unitInfo = manager.unitInfoScreen = Screen<UnitInfoScreen>(root, "Unit Info");
			unitInfo.unitInfoCardPrefab = EngineDriver.CreatePrefab("Unit Info Card");
			UnitInfoCard card = Fill(unitInfo.unitInfoCardPrefab.AddComponent<UnitInfoCard>());
			// The unit name on the card is a curved label. The upgrade test reads "Footman" from
			// its text.
			card.unitName = Curved(card.transform, "Name");
			GameObject icon = Node(card.transform, "Icon").gameObject;
			icon.AddComponent<PackedSprite>();
			icon.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			// The icon object gets a sprite, a renderer with a material that has no shader, and a
			// mesh whose four UVs are the corners (0,1), (0,0), (1,0) and (1,1). Only then is the
			// alpha-texture component added to the same object.
			icon.AddComponent<MeshFilter>().sharedMesh = new Mesh { uv = new[] { new Vector2(0f, 1f), Vector2.zero, new Vector2(1f, 0f), new Vector2(1f, 1f) } };
			card.unitIcon = icon.AddComponent<UpdateSpriteShaderWithAlphaFromDifferentTexture>();

			challenges = manager.challengeModeScreen = Screen<ChallengeModeScreen>(root, "Challenges");
			challenges.challengeCardPrefab = EngineDriver.CreatePrefab("Challenge Card");
			Fill(challenges.challengeCardPrefab.AddComponent<ChallengeCard>()).challengeName = Curved(challenges.challengeCardPrefab.transform, "Name");
			// One card position for each challenge mode, each named after its enum value. The
			// challenge test expects exactly two cards and picks the unit challenge as the second.
			challenges.challengeCardPositions = new[] { ChallengeMode.TimeChallenge, ChallengeMode.UnitChallenge }
				.Select(c => new ChallengeCardPosition { challengeMode = c, position = Node(challenges.transform, c.ToString()) }).ToArray();
			challengesClose = Button(challenges.transform, "Close", challenges, "GoBack");

			unlock = manager.unlockLevelsScreen = Screen<UnlockLevelsScreen>(root, "Unlock Levels");

			// The side-select screen reuses the same previewer setup as the difficulty screen.
			MultiPlayerSideSelectScreen m2 = sides = manager.sideSelectScreen = Screen<MultiPlayerSideSelectScreen>(root, "Side Select");
			m2.levelPreviewer = Add<LevelPreviewer>(m2.transform, "Previewer");
			m2.levelPreviewer.levelPreviews = Previews();
			// The left and right portraits start mirrored at x -2 and x +2. The vs test expects
			// the left portrait at (2, 0, 0) after a swap, which is the right one's starting spot.
			m2.leftTextAndPortrait.localPosition = new Vector3(-2f, 0f, 0f);
			m2.rightTextAndPortrait.localPosition = new Vector3(2f, 0f, 0f);
			// The flipped icon positions are where the vs test expects the human sprite to land
			// after the sides swap.
			m2.orcIconFlippedPosition.localPosition = new Vector3(1f, 0f, 1f);
			m2.humanIconFlippedPosition.localPosition = new Vector3(-1f, 0f, 1f);
			// The panel tabs get a content node for each tab, and the multiplayer options live on
			// tab 2 with no options to show.
			m2.panelTabs = Fill(Add<PanelTabs>(m2.transform, "Tabs"));
			m2.panelTabs.tab1ContentParent = Node(m2.panelTabs.transform, "Sides Tab").gameObject;
			m2.panelTabs.tab2ContentParent = Node(m2.panelTabs.transform, "Options Tab").gameObject;
			m2.multiplayerOptionTab = m2.panelTabs.tab2ContentParent.AddComponent<MultiPlayerOptionsTab>();
			m2.multiplayerOptionTab.optionsToShow = new MultiplayerOptionItemPosition[0];

			root.gameObject.SetActive(true);
			// Activation runs every Awake. The five frames that follow let the screens start up
			// and bring the main screen in before the test begins.
			EngineDriver.RunFrames(5);
		}

		public static bool Shown(MenuScreen screen)
		{
			// A screen counts as shown only once it sits at the origin, so it reads false while it
			// is still sliding. Tests run frames before asking.
			return screen.transform.position == Vector3.zero;
		}

		/// <summary>The map's banners in level order.</summary>
		public static LevelBanner[] Banners()
		{
			// Banners are found across the scene and sorted by their level. Index 0 is therefore
			// Level1 on both the single-player and the multiplayer map.
			return ((LevelBanner[])UnityEngine.Object.FindObjectsOfType(typeof(LevelBanner))).OrderBy(b => b.level).ToArray();
		}

		static T Screen<T>(Transform root, string name) where T : MenuScreen
		{
			T screen = Add<T>(root, name);
			// The screen is moved to the shared off position before Fill runs, so it starts hidden
			// like the other screens.
			screen.transform.position = Off;
			return Fill(screen);
		}

		/// <summary>A previewer's list: a preview prefab per map level, a sprite with its material.</summary>
		static LevelPreview[] Previews()
		{
			return new[] { Level.Level1, Level.Level2, Level.Level3, Level.Level4 }.Select(level =>
			{
				// The prefab name includes the enum name, for example "Preview Level2". Tests
				// check the shown copy with StartsWith, since its name may carry more after that.
				GameObject prefab = EngineDriver.CreatePrefab("Preview " + level);
				prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
				prefab.AddComponent<PackedSprite>();
				return new LevelPreview { level = level, levelPreviewPrefab = prefab };
			}).ToArray();
		}

		/// <summary>The preview shown under the screen's preview parent.</summary>
		public static Transform Preview(Transform parent)
		{
			// Assert.Single fails when the parent holds no preview or more than one. A second
			// opened level therefore also proves that the earlier preview was removed.
			return Assert.Single(parent.Cast<Transform>());
		}

		static void Invokes(UIButton button, MonoBehaviour target, string method)
		{
			button.scriptWithMethodToInvoke = target;
			button.methodToInvoke = method;
		}

		static System.Collections.Generic.List<WorldMapLevelBannerPlaceholder> Placeholders(Transform part, params Level[] levels)
		{
			// Placeholders are spaced 2 units apart along x, by their index within each part.
			// Levels 1, 2 and 3 sit at 0, 2 and 4 on the grass part, and level 4 sits at 0 on the
			// winter part.
			return levels.Select((level, i) =>
			{
				Transform place = Node(part, "Placeholder " + level);
				place.localPosition = new Vector3(2f * i, 0f, 0f);
				return new WorldMapLevelBannerPlaceholder { level = level, placeholderPosition = place };
			}).ToList();
		}

		/// <summary>A unit picker: its rows from the row prefab, five slots from the slot prefab.</summary>
		static SelectUnitsScreen Picker(Transform root, string name, GameObject row, GameObject slot)
		{
			SelectUnitsScreen s = Screen<SelectUnitsScreen>(root, name);
			// At least three units are required. In the picker test, Peasant and Footman alone
			// bring up the message box on Next, while three units start the level.
			s.minSelectedUnitsAllowed = 3;
			s.nextButtonLabel.Text = "Next";
			s.curvedCaption = Add<CurvedText>(s.transform, "Caption");
			s.curvedCaption.text = "";
			s.unitScrollList = Add<VirtualizedScrollList>(s.transform, "Unit List");
			s.unitScrollList.scrollList = Add<UIScrollList>(s.unitScrollList.transform, "Scroll List");
			s.unitScrollList.additionalRowDisplayPrefabs = new RowDisplayPrefabBind[0];
			// The same row prefab serves the virtualized list's display and the screen's own item
			// prefab.
			s.unitScrollList.rowDisplayPrefab = s.unitScrollListItemPrefab = row;
			SelectedUnitsBar bar = s.selectedUnitsBar = Add<SelectedUnitsBar>(s.transform, "Selected Units");
			// Five slot positions, Slot 0 to Slot 4. This matches the five units that random
			// selection fills.
			bar.buttonPositions = Enumerable.Range(0, 5).Select(i => Node(bar.transform, "Slot " + i)).ToList();
			bar.buttonScale = 1f;
			bar.selectedUnitButtonPrefab = slot;
			return s;
		}

		public static SelectUnitDisplayItem Row(SelectUnitsScreen picker, UnitType unit)
		{
			// Single throws when no active row shows the unit or when several do. This also checks
			// that the list lists each unit once. Inactive rows are not searched.
			return picker.GetComponentsInChildren<SelectUnitDisplayItem>().Single(r => r.UnitType == unit);
		}

		static SettingsPage Page(OnOffButton[] toggles, SpriteText[] labels, params SpriteBase[] sprites)
		{
			// A settings page groups its toggles, labels and other sprites, so that paging can
			// hide or show them together.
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
		// The five construction frames have already brought the main screen to the origin.
		Assert.Equal(Vector3.zero, menu.main.transform.position);

		Tap(menu.main.optionsButton);
		Assert.Equal(Vector3.zero, menu.options.transform.position);
		Assert.Equal(MenuScene.MainOff, menu.main.transform.position);
		Assert.Equal("1/4", menu.options.pageLabel.Text);
		// On the first page the left arrow is disabled. On the last page the right arrow is
		// disabled, which is checked after three taps.
		Assert.False(menu.options.leftPageButton.controlIsEnabled);

		Tap(menu.options.rightPageButton);
		Tap(menu.options.rightPageButton);
		Tap(menu.options.rightPageButton);
		Assert.Equal("4/4", menu.options.pageLabel.Text);
		Assert.False(menu.options.rightPageButton.controlIsEnabled);
		// The sound toggle lives on page 1, so both of its buttons are hidden while page 4 is
		// shown.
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
		// The default of 1 means a read of 0 proves the setting was actually written as off.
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
		SceneManager(null);
		Transform root = Root("Switch Sides Screen");
		// The screen's off position is x 20. OnBringIn moves it to the origin, and each choice
		// sends it back to x 20.
		root.position = new Vector3(20f, 0f, 0f);
		SwitchSidesScreen screen = root.gameObject.AddComponent<SwitchSidesScreen>();
		screen.topAnimateIn = Add<AnimateItIn>(root, "Top");
		screen.switchButton = Button(root, "Switch");
		screen.dontSwitchButton = Button(root, "Don't Switch");
		screen.closeButton = Button(root, "Close");
		root.gameObject.SetActive(true);
		int switched = 0, kept = 0;

		// The counters record which callback ran: switching raises the first and keeping sides
		// raises the second.
		screen.Initialize(() => switched++, () => kept++);
		screen.OnBringIn();
		Assert.Equal(Vector3.zero, root.position);
		Tap(screen.switchButton);
		RunFor(0.3f);
		Assert.Equal(new Vector3(20f, 0f, 0f), root.position);
		Assert.Equal((1, 0), (switched, kept));

		// Close hides the prompt without running either callback, so the counts stay at one switch
		// and no keep.
		screen.OnBringIn();
		Tap(screen.closeButton);
		RunFor(0.3f);
		Assert.Equal(new Vector3(20f, 0f, 0f), root.position);
		Assert.Equal((1, 0), (switched, kept));
		Assert.Empty(EngineDriver.Errors);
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
		// Both tab buttons start at y 1, which makes the 0.1 raise of the selected tab easy to
		// measure.
		tabs.tab1Button.transform.localPosition = tabs.tab2Button.transform.localPosition = new Vector3(0f, 1f, 0f);
		tabs.tab1ContentParent = Node(root, "Tab 1 Content").gameObject;
		tabs.tab2ContentParent = Node(root, "Tab 2 Content").gameObject;
		// Initialize runs before activation, and one frame follows. The first test expects the tab
		// 1 callback to have run once during this setup.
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
		// The selected tab's button is disabled, so it cannot be selected again by tapping.
		Assert.False(tabs.tab2Button.controlIsEnabled);
	}

	[Fact]
	public void SelectingTheSameTabOnEveryVisitRaisesItOnlyOnce()
	{
		// MultiPlayerSideSelectScreen selects tab 1 each time the screen is shown.
		PanelTabs tabs = Tabs(null, null);
		tabs.SetTabActive(1);
		tabs.SetTabActive(1);
		// Two selections of the same tab raise its button to 1.1 and not 1.2. The raise is applied
		// only when the tab changes.
		Assert.Equal(1.1f, tabs.tab1Button.transform.localPosition.y, 4);
		Tap(tabs.tab2Button);
		Tap(tabs.tab2Button);
		Assert.Equal(1.1f, tabs.tab2Button.transform.localPosition.y, 4);
		// Tapping tab 2 twice leaves it at 1.1, and tab 1 drops back to its resting height of 1.
		Assert.Equal(1f, tabs.tab1Button.transform.localPosition.y, 4);
	}
}

public class UiBButtonFeedbackTests : UiBTest
{
	[Fact]
	public void PressScalesTheAssignedButtonUpAndTheTapRestoresIt()
	{
		Transform root = Root("Button");
		// The starting scale of 2 shows that the press scales from the current size: 2.04 is 2%
		// larger, and the tap returns exactly to 2.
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
		// One frame runs before input so that the components' start-up has happened before the
		// tap.
		EngineDriver.Frame();

		Input(button, POINTER_INFO.INPUT_EVENT.TAP);
		AudioSource source = SoundManager.Current.gameObject.GetComponents<AudioSource>().Single(s => s.isPlaying);
		// Exactly one pooled source is playing after the tap, and its clip has the same name as
		// the GameSounds value.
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
		// Exactly one source from the pool is playing, and a loop sound plays with looping on.
		AudioSource wind = pool.Single(s => s.isPlaying);
		Assert.True(wind.loop);
		Assert.Equal("WindLoop", wind.clip.name);

		SoundManager.Current.Stop(GameSounds.WindLoop, 0.2f);
		// The stop fades over 0.2 s, and the 0.3 s run (19 frames or more) gives the fade time to
		// finish.
		RunFor(0.3f);
		Assert.False(wind.isPlaying);

		SoundManager.Current.DisableSound();
		SoundManager.Current.Play(GameSounds.ButtonTap);
		// While sound is disabled, playing a sound starts no source, and the disabled state is
		// saved as 0.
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
		// The chapter is a prefab with two steps. The manager plays its own copy, so the test
		// reads the steps from the manager's child chapter and not from the prefab.
		chapter.steps = new[] { Add<TutorialStep>(prefab.transform, "Step 1"), Add<TutorialStep>(prefab.transform, "Step 2") };
		TutorialManager manager = TutorialManagerWith(chapter);
		bool finished = false;

		manager.PlayChapter(TutorialChapterType.TutorialIntro, null, () => finished = true);
		TutorialStep[] steps = manager.GetComponentInChildren<TutorialChapter>().steps;
		Assert.True(steps[0].gameObject.activeSelf && !steps[1].gameObject.activeSelf);
		steps[0].NextStep();
		Assert.True(!steps[0].gameObject.activeSelf && steps[1].gameObject.activeSelf);
		// The chapter is not recorded as played until its last step ends.
		Assert.False(manager.HasPlayedChapter(TutorialChapterType.TutorialIntro));
		steps[1].NextStep();
		// After the last step and one more frame, the finish callback has run, the chapter is
		// recorded as played and the copy is gone from the manager.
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
		// The chapter is a fade-to-black player with a black background that fades itself, plus
		// one slide of 2 s. The auto-fade and Ken Burns parents are the same picture node.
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
		// This replaces the manager's chapter list with a single entry under the given key.
		SlideshowChapterManager.Current.chapters = new[] { new SlideshowChapter { key = key, slideshowPlayerPrefab = prefab } };
	}

	static void RunUntilOrFor(Func<bool> done, float seconds)
	{
		// Checks the condition before each frame and stops at the first frame where it holds, or
		// after seconds times 60 frames. For example, 5 s allows at most 300 frames, and a
		// condition that is already true runs none.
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
		// The slide lasts 2 s, so after 1 s the player is still on slide 0 and the chapter is not
		// yet recorded.
		Assert.Equal(0, slideshows.SlideshowPlayer.SlideIndex);
		Assert.False(slideshows.HaveShownChapter("Intro"));

		RunUntilOrFor(() => shown, 5f);
		Assert.True(shown);
		Assert.True(slideshows.HaveShownChapter("Intro"));
		Assert.False(slideshows.uiBlocker.gameObject.activeSelf);
		// Once shown, the chapter clears its player and lifts the UI blocker.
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

		// Holding mouse button 0 as released for a single frame acts as a tap. The waits add up to
		// 0.6 + 0.7 = 1.3 s, less than the 2 s slide, so the chapter can only have finished
		// through the skip.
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
		// The extra 2 s after the chapter ends lets the music switch back to the menu music.
		RunFor(2f);
		Assert.True(MusicManager.Current.IsPlayingMenuMusic());
	}

	[Fact]
	public void UnloadingAnotherChapterLeavesThePlayingOneToFinish()
	{
		BootGame();
		AddChapter("Intro");
		SlideshowChapterManager slideshows = SlideshowChapterManager.Current;
		// The second entry has no prefab. Unloading it while the first is playing must not stop
		// the chapter that is playing.
		slideshows.chapters = new[] { slideshows.chapters[0], new SlideshowChapter { key = "Outro" } };
		bool shown = false;

		slideshows.PlayChapter("Intro", false, false, false, () => shown = true);
		slideshows.UnloadChapter("Outro");
		RunUntilOrFor(() => shown, 5f);
		Assert.True(shown);
		Assert.False(slideshows.uiBlocker.gameObject.activeSelf);
	}

	[Fact]
	public void TheNewerManagerStaysCurrentWhenAnOlderCopyIsDestroyed()
	{
		BootGame();
		SlideshowChapterManager older = SlideshowChapterManager.Current;
		Transform root = Root("Slideshows");
		SlideshowChapterManager newer = root.gameObject.AddComponent<SlideshowChapterManager>();
		newer.chapters = new SlideshowChapter[0];
		newer.uiBlocker = Add<BoxCollider>(root, "UI Blocker");
		root.gameObject.SetActive(true);

		UnityEngine.Object.Destroy(older);
		// The destroy takes effect in the frame that follows, and only then does the test check
		// that Current still points to the newer manager.
		EngineDriver.Frame();
		Assert.Same(newer, SlideshowChapterManager.Current);
	}

	[Fact]
	public void ASlideLoadsAndUnloadsItsTexturesByTheFlagOfItsOwnRun()
	{
		BootGame();
		// The resources are read from the test data folder that is copied beside the tests, where
		// the texture for the material named "TestAtlasA" is found.
		EngineDriver.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "TestData", "Resources");
		Transform root = Root("Slide");
		SlideshowSlide slide = root.gameObject.AddComponent<SlideshowSlide>();
		slide.storySounds = new StorySound[0];
		slide.useKenBurns = false;
		slide.autoFadeParent = root;
		Material atlas = new Material((Shader)null) { name = "TestAtlasA" };
		Add<MeshRenderer>(root, "Picture").sharedMaterial = atlas;
		root.gameObject.SetActive(true);

		// The first StartSlide argument decides whether the slide loads its textures. With false,
		// nothing is loaded for the atlas.
		slide.StartSlide(false, false, 0f);
		Assert.False(MelneVelManager.IsTextureDynamicallyLoadedForMaterial(atlas));
		slide.StopSlide(null);
		slide.StartSlide(true, false, 0f);
		Assert.True(MelneVelManager.IsTextureDynamicallyLoadedForMaterial(atlas));
		slide.StopSlide(null);
		// A slide started with loading on unloads its textures when it stops. The stop follows the
		// flag of its own run, not of an earlier run.
		Assert.False(MelneVelManager.IsTextureDynamicallyLoadedForMaterial(atlas));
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
		// Without Ken Burns and without an auto-fade parent, the three-part background is fully
		// opaque after three frames, both in the middle and at the sides.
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
		// A nonzero x after 0.1 s (7 frames) shows that the arrow sprite is moving.
		Assert.NotEqual(0f, arrow.arrowSprite.transform.localPosition.x);

		root.gameObject.SetActive(false);
		// Turning the object off and on again must bring the sprite back shown, which the second
		// check reads.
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
		// Right-to-left layout puts the items at x -0.25, -1.75 and -3.25, one and a half units
		// apart.
		Assert.Equal(new[] { -0.25f, -1.75f, -3.25f }, panel.items.Select(t => t.localPosition.x));

		panel.RemoveItem(b);
		// After b is removed, c moves into b's old place at -1.75.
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
		// The fade of 0.2 s completes within the 0.3 s run, hides the sprite and leaves its alpha
		// at 0.
		Assert.Equal(SpriteFaderStatus.CompletedOrAlreadyFaded, outcome);
		Assert.True(sprite.IsHidden());
		Assert.Equal(0f, sprite.color.a);

		fader.FadeIn(0.2f, s => outcome = s);
		fader.FadeIn(0.2f, s => outcome = s);
		// A second fade-in while the first is still running reports that it is already running.
		// The first fade-in still completes.
		Assert.Equal(SpriteFaderStatus.AbortedOrAlreadyRunning, outcome);
		RunFor(0.3f);
		Assert.False(sprite.IsHidden());
		Assert.Equal(1f, sprite.color.a);
	}

	[Fact]
	public void FadeInDuringAFadeOutOfChildSpritesLeavesThemShown()
	{
		Transform root = Root("Box");
		SpriteFader fader = root.gameObject.AddComponent<SpriteFader>();
		fader.fadeObject = root.gameObject;
		fader.includeChildSprites = true;
		PackedSprite[] sprites = { Add<PackedSprite>(root, "Frame"), Add<PackedSprite>(root, "Icon") };
		root.gameObject.SetActive(true);
		fader.Initialize();

		// The fade-out is interrupted after 0.1 of its 0.4 s. The 0.6 s run covers the whole
		// fade-in, after which every child sprite must be shown at full alpha.
		fader.FadeOut(0.4f);
		RunFor(0.1f);
		fader.FadeIn(0.4f);
		RunFor(0.6f);

		Assert.All(sprites, s => Assert.False(s.IsHidden()));
		Assert.All(sprites, s => Assert.Equal(1f, s.color.a));
	}
}

public class UiBWorldMapTests : UiBTest
{
	[Fact]
	public void SinglePlayerMapRevealsTheBannersOnceAndTheArrowOpensTheCurrentLevel()
	{
		BootGame();
		MenuScene menu = new MenuScene();
		Tap(menu.main.singlePlayerButton);
		Assert.True(MenuScene.Shown(menu.map));
		// The scroll list is disabled while the first reveal plays and enabled again after 6.5 s.
		Assert.False(menu.map.mapScrollList.controlIsEnabled);

		RunFor(6.5f);
		LevelBanner[] banners = MenuScene.Banners();
		Assert.Equal(new[] { Level.Level1, Level.Level2, Level.Level3, Level.Level4 }, banners.Select(b => b.level));
		Assert.True(menu.map.mapScrollList.controlIsEnabled);
		// The reveal is remembered in this preference, so later visits skip it. The multiplayer
		// tests set it to 1 beforehand for that reason.
		Assert.Equal(1, PlayerPrefs.GetInt("HAS_SHOWN_MAP_KEY"));
		Assert.False(banners[0].bannerSprite.IsHidden());
		// On a fresh profile only Level1 is open. The next banner is hidden with a disabled dot,
		// and only the first banner carries the current-level arrow.
		Assert.True(banners[1].bannerSprite.IsHidden());
		Assert.Equal("Disabled", banners[1].dotSprite.GetCurAnim().name);
		Assert.False(banners[0].currentLevelArrow.buttonWithAction.IsHidden());
		Assert.True(banners[1].currentLevelArrow.buttonWithAction.IsHidden());

		Tap(banners[0].currentLevelArrow.buttonWithAction);
		RunFor(1f);
		Assert.True(MenuScene.Shown(menu.difficulty));
		Assert.Equal(Level.Level1, AppManager.Current.currentLevel);
		// Opening from the arrow sets the app's current level and puts the level's formatted name
		// on the difficulty screen.
		Assert.Equal(Levels.GetLevelFormattedName(Level.Level1), menu.difficulty.mapNameLabel.Text);

		// Back through the map to the main screen.
		Tap(menu.difficultyClose);
		RunFor(1f);
		Assert.True(MenuScene.Shown(menu.map));
		Assert.False(banners[0].bannerSprite.IsHidden());
		Tap(menu.map.backButton);
		RunFor(1f);
		Assert.Equal(Vector3.zero, menu.main.transform.position);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void MultiPlayerMapLeadsLockedLevelsToTheUnlockScreenAndOpenOnesToSideSelect()
	{
		BootGame();
		PlayerPrefs.SetInt("HAS_SHOWN_MAP_KEY", 1);
		MenuScene menu = new MenuScene();
		Tap(menu.main.multiPlayerButton);
		RunFor(0.5f);
		LevelBanner[] banners = MenuScene.Banners();
		// In multiplayer, an open banner shows the "Multiplayer" animation and a locked one shows
		// "Locked" with its lock sprite. No banner carries the current-level arrow.
		Assert.Equal("Multiplayer", banners[0].bannerSprite.GetCurAnim().name);
		Assert.Equal("Locked", banners[1].bannerSprite.GetCurAnim().name);
		Assert.False(banners[1].lockSprite.IsHidden());
		Assert.True(banners[0].currentLevelArrow.buttonWithAction.IsHidden());

		// A locked banner leads to the unlock screen, and an open one leads to side select, which
		// also sets the current level.
		Tap(banners[1].bannerButton);
		RunFor(1f);
		Assert.True(MenuScene.Shown(menu.unlock));
		Tap(menu.unlock.closeButton);
		RunFor(1f);
		Assert.False(MenuScene.Shown(menu.unlock));

		Tap(banners[0].bannerButton);
		RunFor(1f);
		Assert.True(MenuScene.Shown(menu.sides));
		Assert.False(MenuScene.Shown(menu.map));
		Assert.Equal(Level.Level1, AppManager.Current.currentLevel);
	}

	[Fact]
	public void LeaderboardButtonShowsTheLeaderboards()
	{
		BootGame();
		MenuScene menu = new MenuScene();
		Tap(menu.main.singlePlayerButton);
		Tap(menu.map.leaderboardsButton);
		// The shown views are recorded in order, so the list holds exactly one entry.
		Assert.Equal(new[] { "leaderboards" }, PlayGameServices.TestShownViews);
	}

	[Fact]
	public void SnowAndGrassComeBackOnTheNextVisit()
	{
		BootGame();
		PlayerPrefs.SetInt("HAS_SHOWN_MAP_KEY", 1);
		MenuScene menu = new MenuScene();
		// Leaving and coming back makes the map build again. The checks then require particle
		// children under both the winter and the grass parts.
		Tap(menu.main.singlePlayerButton);
		Tap(menu.map.backButton);
		RunFor(1f);
		Tap(menu.main.singlePlayerButton);
		RunFor(0.5f);
		WorldMapListContainer world = menu.map.GetComponentInChildren<WorldMapListContainer>();
		// The banners (with their own unlock particles) sit under the map parts too.
		Assert.Contains(world.winterMap.Cast<Transform>(), c => c.GetComponent<ParticleSystem>() != null);
		Assert.Contains(world.grassMap.Cast<Transform>(), c => c.GetComponent<ParticleSystem>() != null);
	}
}

public class UiBDifficultyTests : UiBTest
{
	static MenuScene OpenLevel1WithCasualBeaten()
	{
		MenuScene menu = new MenuScene();
		// Only the first progression item of Level1 is marked as defeated. The test then expects
		// the challenge lock to be hidden while Casual is selected.
		AppManager.Current.currentPlayerProfile.GetLevelProgressByLevel(Level.Level1).progressionItems[0].defeated = true;
		menu.manager.GoToSinglePlayerDifficultyScreen(Level.Level1);
		RunFor(1f);
		return menu;
	}

	[Fact]
	public void ArrowsStepTheDifficultyAndChallengesStayLockedUntilItIsBeaten()
	{
		BootGame();
		MenuScene menu = OpenLevel1WithCasualBeaten();
		SinglePlayerDifficultyScreen d = menu.difficulty;
		Assert.Equal(DifficultyMode.Casual, AppManager.Current.currentLevelDifficulty);
		// At the lowest difficulty, the reduce button is disabled and the small medal shows
		// "Casual".
		Assert.False(d.reduceDifficultyButton.controlIsEnabled);
		Assert.True(d.selectChallengeModeLock.IsHidden());
		Assert.Equal("Casual", d.smallMedal.GetCurAnim().name);

		Tap(d.increaseDifficultyButton);
		RunFor(1f);
		Assert.Equal(DifficultyMode.Normal, AppManager.Current.currentLevelDifficulty);
		Assert.Equal(1f, d.difficultySpriteNormal.color.a);
		Assert.Equal(0f, d.difficultySpriteCasual.color.a);
		Assert.True(d.reduceDifficultyButton.controlIsEnabled);
		// Normal has not been beaten, so the challenge button reads "LOCKED" and no medal is
		// shown.
		Assert.Equal("LOCKED", d.selectChallengeModeButtonLabel.Text);
		Assert.True(d.smallMedal.IsHidden());

		Tap(d.goToLeaderboardButton);
		// The leaderboard opened is the one for Level1 at the selected Normal difficulty,
		// identified by its game-service id.
		Leaderboard board = GameServicesManager.Current.GetLeaderboard(GameLeaderboards.GetLeaderboardIdForLevel(Level.Level1, DifficultyMode.Normal));
		Assert.Equal(new[] { board.GetGameServiceId(GameServiceType.GooglePlayGameServices) }, PlayGameServices.TestShownViews);

		Tap(d.selectChallengeModeButton);
		RunFor(1f);
		// Tapping a locked challenge shows the message box titled "Challenges Locked" instead of
		// the challenge screen.
		Assert.True(MenuScene.Shown(menu.msgBox));
		Assert.Equal("Challenges Locked", menu.msgBox.titleLabel.Text);
		Assert.False(MenuScene.Shown(menu.challenges));
	}

	[Fact]
	public void PreviewShowsTheOpenedLevelAndReplacesTheOneBefore()
	{
		BootGame();
		MenuScene menu = new MenuScene();
		menu.manager.GoToSinglePlayerDifficultyScreen(Level.Level1);
		RunFor(1f);
		Assert.StartsWith("Preview Level1", MenuScene.Preview(menu.difficulty.levelPreviewParent).name);
		Tap(menu.difficultyClose);
		RunFor(1f);

		menu.manager.GoToSinglePlayerDifficultyScreen(Level.Level2);
		RunFor(1f);
		Transform shown = MenuScene.Preview(menu.difficulty.levelPreviewParent);
		Assert.StartsWith("Preview Level2", shown.name);
		// The replacement preview is placed at its parent's position, and Preview's single-child
		// check shows that the Level1 preview is gone.
		Assert.Equal(menu.difficulty.levelPreviewParent.position, shown.position);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void ChallengeScreenSetsTheChallengeAndAUnitChallengeStartsWithoutPickingUnits()
	{
		BootGame();
		MenuScene menu = OpenLevel1WithCasualBeaten();
		SinglePlayerDifficultyScreen d = menu.difficulty;
		Tap(d.selectChallengeModeButton);
		RunFor(1f);
		Assert.True(MenuScene.Shown(menu.challenges));
		ChallengeCard[] cards = menu.challenges.GetComponentsInChildren<ChallengeCard>();
		Assert.Equal(2, cards.Length);

		Tap(cards[1].selectChallengeModeButton);
		RunFor(1f);
		Assert.False(MenuScene.Shown(menu.challenges));
		// Choosing the second card sets the unit challenge, returns to the difficulty screen and
		// changes its label and icon.
		Assert.Equal(ChallengeMode.UnitChallenge, AppManager.Current.currentLevelChallenge);
		Assert.Equal("Start challenge", d.nextLabel.Text);
		Assert.False(d.selectChallengeModeUnitIcon.IsHidden());

		Tap(d.nextButton);
		RunFor(1.5f);
		Assert.Equal("Level1", EngineDriver.LastRequestedScene);
		// A unit challenge loads Level1 directly with four right-side units, without the unit
		// picker ever being shown.
		Assert.Equal(4, AppManager.Current.RightPlayerSelectedUnits.Count);
		Assert.False(MenuScene.Shown(menu.pickerBlue));
	}
}

public class UiBUnitPickerTests : UiBTest
{
	/// <summary>The single-player picker for the right side, reached by Next on the difficulty screen.</summary>
	static MenuScene OpenPicker()
	{
		MenuScene menu = new MenuScene();
		menu.manager.GoToSinglePlayerDifficultyScreen(Level.Level1);
		RunFor(1f);
		Tap(menu.difficulty.nextButton);
		RunFor(1f);
		return menu;
	}

	[Fact]
	public void PickingAddsAndRemovesUnitsKeepsThePeasantAndNeedsEnoughUnitsForBattle()
	{
		BootGame();
		MenuScene menu = OpenPicker();
		SelectUnitsScreen picker = menu.pickerBlue;
		SelectedUnitsBar bar = picker.selectedUnitsBar;
		Assert.True(MenuScene.Shown(picker));
		// After the single-player difficulty screen, the picker's next label reads "Battle",
		// because no second picker follows.
		Assert.Equal("Battle", picker.nextButtonLabel.Text);
		Assert.Equal(new[] { UnitType.Peasant }, bar.GetSelectedUnits());
		// The Peasant starts selected and its slot is marked unavailable. Tapping the Peasant row
		// does not remove it, which the next checks confirm.
		Assert.Single(bar.GetComponentsInChildren<SelectedUnitsButton>(), b => b.IsUnavailable);
		Assert.True(picker.randomizeUnitsButton.IsHidden());

		Tap(MenuScene.Row(picker, UnitType.Peasant).selectUnitButton);
		Tap(MenuScene.Row(picker, UnitType.Footman).selectUnitButton);
		Tap(MenuScene.Row(picker, UnitType.Rogue).selectUnitButton);
		// The Rogue is not added because it is still locked, so only Footman joins the Peasant.
		Assert.Equal(new[] { UnitType.Peasant, UnitType.Footman }, bar.GetSelectedUnits());
		Assert.Equal("Selected", MenuScene.Row(picker, UnitType.Footman).selectUnitButtonFrame.GetCurAnim().name);

		Tap(picker.nextButton);
		RunFor(1f);
		// Two units are fewer than the minimum of three, so Next shows the message box instead of
		// starting.
		Assert.True(MenuScene.Shown(menu.msgBox));
		Tap(menu.msgBox.okButton);
		RunFor(1f);

		Tap(MenuScene.Row(picker, UnitType.Knight).selectUnitButton);
		Tap(MenuScene.Row(picker, UnitType.Archer).selectUnitButton);
		Tap(MenuScene.Row(picker, UnitType.Footman).selectUnitButton);
		// Tapping a selected row removes its unit, and the row frame's current animation becomes
		// null.
		Assert.Null(MenuScene.Row(picker, UnitType.Footman).selectUnitButtonFrame.GetCurAnim());
		SelectedUnitsButton knight = bar.GetComponentsInChildren<SelectedUnitsButton>().Single(b => !b.IsFree && b.UnitType == UnitType.Knight);
		Tap(knight.GetComponentInChildren<UIActionBtn>());
		// The knight is removed through its slot's Remove button, which leaves the Peasant and the
		// Archer.
		Assert.Equal(new[] { UnitType.Peasant, UnitType.Archer }, bar.GetSelectedUnits().OrderBy(u => u));
		Tap(MenuScene.Row(picker, UnitType.Footman).selectUnitButton);

		Tap(picker.nextButton);
		RunFor(1.5f);
		Assert.Equal("Level1", EngineDriver.LastRequestedScene);
		// With three units the battle starts. Rosters are compared after sorting, since the
		// selection order is not checked.
		Assert.Equal(new[] { UnitType.Peasant, UnitType.Footman, UnitType.Archer }.OrderBy(u => u), AppManager.Current.RightPlayerSelectedUnits.Select(u => u.unitType).OrderBy(u => u));
	}

	[Fact]
	public void UpgradeSpendsGoldRaisesTheStarsAndIsRefusedWhenGoldRunsShort()
	{
		BootGame();
		MenuScene menu = OpenPicker();
		CastleRaidPlayerProfile profile = AppManager.Current.currentPlayerProfile;
		profile.AddGoldbars(300);
		SelectUnitDisplayItem footman = MenuScene.Row(menu.pickerBlue, UnitType.Footman);
		// An upgrade costs 200 at first. With 300 gold, one upgrade leaves 100, and the next cost
		// of 400 is then out of reach.
		Assert.Equal("200", footman.buyUpgradeCostLabel.Text);

		Tap(footman.buyUpgradeInfoButtonBlue);
		RunFor(1f);
		UnitInfoScreen info = menu.unitInfo;
		Assert.True(MenuScene.Shown(info));
		Assert.Equal("200", info.costLabel.Text);
		UnitInfoCard card = info.GetComponentInChildren<UnitInfoCard>();
		Assert.Equal("Footman", card.unitName.text);

		Tap(info.actionButton);
		Assert.Equal(1, profile.GetUpgradeLevelForUnit(UnitType.Footman));
		Assert.Equal(100, profile.GoldBars);
		Assert.Equal("Filled", card.unitLevelStarBar.stars[0].GetCurAnim().name);
		Assert.Null(card.unitLevelStarBar.stars[1].GetCurAnim());
		Assert.Equal("400", info.costLabel.Text);
		// After the upgrade, the cost on the info screen and on the picker row both move to 400,
		// and only the first star is filled.
		Assert.Equal("400", footman.buyUpgradeCostLabel.Text);

		Tap(info.actionButton);
		RunFor(1f);
		Assert.Equal(1, profile.GetUpgradeLevelForUnit(UnitType.Footman));
		Assert.Equal(100, profile.GoldBars);
		Assert.True(MenuScene.Shown(menu.msgBox));
		// The refused upgrade changes neither the level nor the gold, and it shows the message box
		// titled "UPGRADE UNIT".
		Assert.Equal("UPGRADE UNIT", menu.msgBox.titleLabel.Text);
	}

	[Fact]
	public void BuyingAnUnlockedUnitIsRefusedWithTooLittleGoldThenPaysAndClosesTheInfo()
	{
		BootGame();
		CastleRaidPlayerProfile profile = AppManager.Current.currentPlayerProfile;
		profile.GetUnitProfileByUnitType(UnitType.Rogue).locked = false;
		profile.AddGoldbars(400);
		MenuScene menu = OpenPicker();
		SelectUnitsScreen picker = menu.pickerBlue;
		SelectUnitDisplayItem rogue = MenuScene.Row(picker, UnitType.Rogue);
		Assert.Equal("Purchase", rogue.buyUpgradeLabel.Text);

		Tap(rogue.selectUnitButton);
		RunFor(1f);
		Assert.True(MenuScene.Shown(menu.unitInfo));
		// The purchase costs 500 and the profile holds 400, so the first attempt is refused with
		// "PURCHASE UNIT".
		Assert.Equal("500", menu.unitInfo.costLabel.Text);
		Tap(menu.unitInfo.actionButton);
		RunFor(1f);
		Assert.False(profile.GetUnitProfileByUnitType(UnitType.Rogue).purchased);
		Assert.Equal("PURCHASE UNIT", menu.msgBox.titleLabel.Text);
		Tap(menu.msgBox.okButton);
		RunFor(1f);

		profile.AddGoldbars(200);
		Tap(menu.unitInfo.actionButton);
		RunFor(1f);
		Assert.True(profile.GetUnitProfileByUnitType(UnitType.Rogue).purchased);
		// Adding 200 gives 600, and paying 500 leaves 100. The info screen then closes back to the
		// picker, and the row switches to "Upgrade".
		Assert.Equal(100, profile.GoldBars);
		Assert.False(MenuScene.Shown(menu.unitInfo));
		Assert.True(MenuScene.Shown(picker));
		Assert.Equal("Upgrade", rogue.buyUpgradeLabel.Text);
		// After the purchase no slot is marked unavailable, and the Rogue can be selected.
		Assert.DoesNotContain(picker.selectedUnitsBar.GetComponentsInChildren<SelectedUnitsButton>(), b => b.IsUnavailable);
		Tap(rogue.selectUnitButton);
		Assert.Contains(UnitType.Rogue, picker.selectedUnitsBar.GetSelectedUnits());
	}

	[Fact]
	public void RandomRosterIsTrackedAsRandom()
	{
		BootGame();
		CastleRaidPlayerProfile profile = AppManager.Current.currentPlayerProfile;
		foreach (UnitType unit in new[] { UnitType.Rogue, UnitType.Wizard })
		{
			profile.GetUnitProfileByUnitType(unit).locked = false;
			profile.GetUnitProfileByUnitType(unit).purchased = true;
		}
		MenuScene menu = OpenPicker();
		SelectUnitsScreen picker = menu.pickerBlue;
		// Randomize is offered only once enough units are owned. Here Rogue and Wizard are
		// unlocked and purchased, and all five slots are filled.
		Assert.False(picker.randomizeUnitsButton.IsHidden());
		Tap(picker.randomizeUnitsButton);
		Assert.Equal(5, picker.selectedUnitsBar.GetSelectedUnits().Length);
		// Tracked events are drained first, so the only units event left is the one sent by Next.
		while (server.Tracked.TryDequeue(out _)) { }

		Tap(picker.nextButton);
		RunUntil(() => server.Tracked.Any(b => b.Contains("\"UnitsSelected")));
		// The one units event must be the random kind, matched with its quotes so that no longer
		// name can match.
		Assert.Contains("\"UnitsSelectedRandomly\"", server.Tracked.Single(b => b.Contains("\"UnitsSelected")));
	}
}

public class UiBUnlockLevelsTests : UiBTest
{
	[Fact]
	public void UnpaidUnlockFailsAndTheMessageSaysSo()
	{
		BootGame();
		MenuScene menu = new MenuScene();
		menu.manager.OpenMultiPlayerWorldMap();
		RunFor(0.5f);
		menu.manager.GoToUnlockLevelsScreen();
		RunFor(1f);
		UnlockLevelsScreen unlock = menu.unlock;
		Assert.True(MenuScene.Shown(unlock));

		Tap(unlock.purchaseButton);
		Tap(unlock.closeButton);
		// The purchase fails without payment, and the test waits until the message box title reads
		// "Whoops!".
		RunUntil(() => menu.msgBox.titleLabel.Text == "Whoops!");
		RunFor(1f);
		Assert.True(MenuScene.Shown(menu.msgBox));
		Assert.Contains("could not unlock", menu.msgBox.textLabel.Text);
		Assert.Null(EtceteraAndroid.TestProgressDialog);
		// After the failure, no progress dialog is left open, the purchase button is enabled again
		// and Level2 stays locked for multiplayer.
		Assert.True(unlock.purchaseButton.controlIsEnabled);
		CastleRaidPlayerProfile profile = AppManager.Current.currentPlayerProfile;
		Assert.DoesNotContain(profile.GetLevelProgressByLevel(Level.Level2).progressionItems, i => i.unlockedMultiplayer);

		Tap(menu.msgBox.okButton);
		RunFor(1f);
		// OK on the message box returns to the unlock screen.
		Assert.True(MenuScene.Shown(unlock));
	}
}

public class UiBSideSelectTests : UiBTest
{
	static MenuScene OpenSides()
	{
		// The map reveal is marked as done, so 0.5 s is enough before tapping the first banner.
		PlayerPrefs.SetInt("HAS_SHOWN_MAP_KEY", 1);
		MenuScene menu = new MenuScene();
		Tap(menu.main.multiPlayerButton);
		RunFor(0.5f);
		Tap(MenuScene.Banners()[0].bannerButton);
		RunFor(1f);
		return menu;
	}

	[Fact]
	public void VsSwapsTheSidesAndNextLetsEachPlayerPickInTheirColour()
	{
		BootGame();
		MenuScene menu = OpenSides();
		MultiPlayerSideSelectScreen sides = menu.sides;
		Assert.True(sides.panelTabs.IsTab1Selected);
		Assert.StartsWith("Preview Level1", MenuScene.Preview(sides.levelPreviewParent).name);
		Tap(sides.vsButton);
		RunFor(0.5f);
		// Vs swaps the portraits: the left one moves to the right's x of 2, and the human sprite
		// moves to its flipped position.
		Assert.Equal(new Vector3(2f, 0f, 0f), sides.leftTextAndPortrait.localPosition);
		Assert.Equal(sides.humanIconFlippedPosition.position, sides.humanSprite.transform.position);

		Tap(sides.nextButton);
		RunFor(1f);
		Assert.Equal(PlayerColor.Blue, AppManager.Current.leftPlayerColor);
		Assert.True(MenuScene.Shown(menu.pickerBlue));
		// After the swap, blue picks first. Its label reads "Next" because the red picker follows,
		// and red then reads "Battle".
		Assert.Equal("Next", menu.pickerBlue.nextButtonLabel.Text);
		Tap(MenuScene.Row(menu.pickerBlue, UnitType.Footman).selectUnitButton);
		Tap(MenuScene.Row(menu.pickerBlue, UnitType.Archer).selectUnitButton);
		Tap(menu.pickerBlue.nextButton);
		RunFor(1f);
		// The left roster holds three units: the preselected Peasant plus the two tapped.
		Assert.Equal(3, AppManager.Current.LeftPlayerSelectedUnits.Count);
		Assert.True(MenuScene.Shown(menu.pickerRed));
		Assert.Equal("Battle", menu.pickerRed.nextButtonLabel.Text);

		// Closing the picker goes back to the map.
		Tap(menu.pickerRed.closeButton);
		RunFor(1f);
		Assert.True(MenuScene.Shown(menu.map));
	}

	[Fact]
	public void RandomStartsABattleWithRandomRostersAndCloseGoesBack()
	{
		BootGame();
		MenuScene menu = OpenSides();
		Tap(menu.sides.closeButton);
		RunFor(1f);
		Assert.True(MenuScene.Shown(menu.map));

		Tap(MenuScene.Banners()[0].bannerButton);
		RunFor(1f);
		Tap(menu.sides.randomButton);
		RunFor(1.5f);
		// Random picks both rosters and starts the battle. The left side is red with the Peasant
		// first, and the right side has four units.
		Assert.Equal((PlayerColor.Red, PlayerColor.Blue), (AppManager.Current.leftPlayerColor, AppManager.Current.rightPlayerColor));
		Assert.Equal(UnitType.Peasant, AppManager.Current.LeftPlayerSelectedUnits[0].unitType);
		Assert.Equal(4, AppManager.Current.RightPlayerSelectedUnits.Count);
		Assert.Equal("Level1", EngineDriver.LastRequestedScene);
	}

	[Fact]
	public void APickerUsedForTheRightSideFirstShowsNextWhenItPicksForTheLeft()
	{
		BootGame();
		MenuScene menu = OpenSides();
		// Without a swap, Next opens the red picker first. After red's Next, the blue picker reads
		// "Battle".
		Tap(menu.sides.nextButton);
		RunFor(1f);
		Tap(MenuScene.Row(menu.pickerRed, UnitType.Footman).selectUnitButton);
		Tap(MenuScene.Row(menu.pickerRed, UnitType.Archer).selectUnitButton);
		Tap(menu.pickerRed.nextButton);
		RunFor(1f);
		Assert.Equal("Battle", menu.pickerBlue.nextButtonLabel.Text);
		Tap(menu.pickerBlue.backButton);
		RunFor(1f);
		Tap(menu.pickerRed.backButton);
		RunFor(1f);

		Tap(menu.sides.vsButton);
		RunFor(0.5f);
		Tap(menu.sides.nextButton);
		RunFor(1f);
		Assert.True(MenuScene.Shown(menu.pickerBlue));
		// After going back and swapping, blue picks first again and must read "Next". The label
		// follows the order of the current run, not the earlier run.
		Assert.Equal("Next", menu.pickerBlue.nextButtonLabel.Text);
	}
}

public class UiBOptionsServicesTests : UiBTest
{
	[Fact]
	public void RestoreFromOptionsWithNothingOwnedReportsSuccessAndUnlocksNothing()
	{
		BootGame();
		MenuScene menu = new MenuScene();
		Tap(menu.main.optionsButton);
		// The restore button lives on settings page 2, so one right tap shows it before it is
		// found by its method name.
		Tap(menu.options.rightPageButton);
		UIActionBtn restore = menu.options.GetComponentsInChildren<UIActionBtn>().Single(b => b.methodToInvoke == "RestoreIAPs");
		CastleRaidPlayerProfile profile = AppManager.Current.currentPlayerProfile;

		Tap(restore);
		RunUntil(() => EtceteraAndroid.TestAlerts.Count == 1);
		// The first alert's first entry is its title, "Success". The progress dialog is gone and
		// Level2 stays locked, since nothing was owned.
		Assert.Equal("Success", EtceteraAndroid.TestAlerts[0][0]);
		Assert.Null(EtceteraAndroid.TestProgressDialog);
		Assert.DoesNotContain(profile.GetLevelProgressByLevel(Level.Level2).progressionItems, i => i.unlockedMultiplayer);
	}

	[Fact]
	public void LeaderboardAndAchievementLinksOpenTheirViews()
	{
		BootGame();
		MenuScene menu = new MenuScene();
		// These link buttons are built on the spot and invoke the manager's view methods. The
		// views are recorded in tap order.
		Tap(Button(menu.main.transform, "Leaderboards Link", menu.manager, "GoToLeaderboardsView"));
		Tap(Button(menu.main.transform, "Achievements Link", menu.manager, "GoToAchievementsView"));
		Assert.Equal(new[] { "leaderboards", "achievements" }, PlayGameServices.TestShownViews);
	}
}
