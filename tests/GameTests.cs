/*
 * Runs the game's own components in scripted scenes and checks units, buffs, chests, damage,
 * wallets, spawn queues, super weapons, projectiles, trees and whole matches. GameTest boots the
 * Init scene in its constructor. Most tests then either build the level's managers by hand with
 * Level and Match, keeping the GameManager disabled, or run the level's real GameManager through
 * LevelScene and RunToStart, which add the extra scene parts and run frames until the pause button
 * shows. Each prefab is put together from components, with every referenced part on its own child
 * made by Add and Point, before anything instantiates it. Game time moves only through
 * EngineDriver.Frame, RunFrames and RunUntil, so the frame counts in each test decide how much
 * happens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the gameplay tests: the Init scene booted (settings, sound, achievements), then the
/// parts of a level scene that a job needs, built from the game's classes as the scene holds them.
/// The level's HUD is a UI prefab, so PlayerManager's players are registered without it.
/// </summary>
public abstract class GameTest : GameServerTest
{
	/// <summary>
	/// Removal actions for the handlers that Listen registers. Messenger is reached through static
	/// methods, so a handler left in place would keep adding to a finished test's list; Dispose
	/// runs these actions.
	/// </summary>
	readonly List<Action> unsubscribe = new List<Action>();

	/// <summary>
	/// The server starts before Boot because Boot is given server.BaseUrl, so every gameplay test
	/// begins with the Init scene's managers (settings, profile, sound) already in place.
	/// </summary>
	protected GameTest()
	{
		server.Start();
		Boot(server);
	}

	public override void Dispose()
	{
		// Handlers are removed before base.Dispose resets the engine and deletes the state folder,
		// so the next test starts with none of this test's listeners.
		unsubscribe.ForEach(a => a());
		base.Dispose();
	}

	/// <summary>
	/// Set by Match or RunToStart and null until one of them runs; tests that call only Level make
	/// their own players with Player instead.
	/// </summary>
	protected Player right, left;

	/// <summary>The level with both players (right blue, left red) on the same roster, and the
	/// unit manager's build cooldowns set up as PlayerManager.Initialize does.</summary>
	protected void Match(params UnitType[] roster)
	{
		// An empty roster falls back to peasant, footman and archer, so Match() with no arguments
		// gives both sides those three units.
		if (roster.Length == 0)
		{
			roster = new[] { UnitType.Peasant, UnitType.Footman, UnitType.Archer };
		}
		// Level with its defaults builds Level1 with the GameManager disabled, so no match set-up
		// creates players and the two made below are the only ones.
		Level();
		// Player registers each new player by adding it to GetAllPlayers, so the list holds right
		// first and left second.
		right = Player(PlayerSide.Right, PlayerColor.Blue, roster);
		left = Player(PlayerSide.Left, PlayerColor.Red, roster);
		// Called only after both players exist, in the same order as PlayerManager.Initialize, so
		// the build cooldowns are set up with both players registered.
		UnitManager.Current.Initialize();
	}

	/// <summary>Pays for and queues the units, then deploys them at the position.</summary>
	protected static List<LivingUnit> Spawn(Player player, Vector3 at, params UnitType[] types)
	{
		// The wallet is filled to its cap first so that several build costs in a row cannot make
		// AddUnitToSpawnQueue fail for lack of money.
		player.AddRemovePlayerResources(player.MaxResources);
		foreach (UnitType type in types)
		{
			// Every queueing must succeed. A refusal (unit cap reached, too little money, or a
			// type outside the roster, as SpawnQueueTests shows) fails the test here and not later
			// as a shorter unit list.
			Assert.True(GameManager.Current.AddUnitToSpawnQueue(player, type));
		}
		// The new units are expected at the end of the player's spawned list, so GetRange(before,
		// types.Length) returns only this call's units in queue order. Example: with 2 units
		// already out and two types queued, it returns entries 2 and 3.
		int before = UnitManager.Current.GetAmountOfUnitsForPlayer(player);
		GameManager.Current.SpawnQueuedUnits(player, at);
		return UnitManager.Current.GetSpawnedUnitsForPlayer(player).GetRange(before, types.Length);
	}

	/// <summary>A tree as the resource manager spawns it: on the Resources layer with its
	/// collider.</summary>
	protected static Resource Tree(Vector3 position, float juice = 5f)
	{
		// Every tree gets a fresh prefab from TreePrefab, so no two trees share a prefab object.
		Resource tree = InstantiateUtility.Instantiate<Resource>(TreePrefab(), false);
		tree.transform.position = position;
		// The juice is the amount harvesters can draw, 5 unless given; PeasantHarvests passes 100
		// so one load of 3 leaves 97. PlayerSide.Both lets either side use the tree.
		tree.Initialize(juice, ResourceSize.Small, false, PlayerSide.Both);
		return tree;
	}

	static GameObject TreePrefab()
	{
		GameObject g = EngineDriver.CreatePrefab("Tree");
		// The layer is looked up by name, so physics queries that filter on the Resources layer
		// reach the collider added next.
		g.layer = LayerMask.NameToLayer("Resources");
		g.AddComponent<SphereCollider>().radius = 0.2f;
		Resource tree = g.AddComponent<Resource>();
		tree.sprite = Add<PackedSprite>("Sprite", g.transform);
		tree.stumpSprite = Add<PackedSprite>("Stump", g.transform);
		// The trunk sprite doubles as the tree body, and the prefab root is the depth point, so
		// depth follows the tree's own position.
		tree.treeBody = tree.sprite.transform;
		tree.depthCalculationPoint = g.transform;
		return g;
	}

	/// <summary>A chest of the kind dropped from the sky onto the spot, as ResourceManager spawns it.</summary>
	protected static ChestUnit DropChest(Vector3 at, ChestType type = ChestType.Gold)
	{
		// The prefab comes from ResourceManager, so Level must run first; the chests that
		// ResourceManager drops are built from the same object.
		ChestUnit chest = InstantiateUtility.Instantiate<ChestUnit>(ResourceManager.Current.chestUnitPrefab, true);
		// Starts the drop onto the spot. ChestTests find the chest still falling after 100 frames
		// and landed after 200, so tests wait 200 frames before any pickup.
		chest.InitializeChestUnit(type, at);
		return chest;
	}

	protected List<T1> Listen<T1, T2>(string message)
	{
		// Each message records its first argument. The handler sits in a local so that the very
		// same delegate can be removed in Dispose; removing a freshly made lambda would not match
		// the registered one.
		var seen = new List<T1>();
		Callback<T1, T2> handler = (x, y) => seen.Add(x);
		Messenger<T1, T2>.AddListener(message, handler);
		unsubscribe.Add(() => Messenger<T1, T2>.RemoveListener(message, handler));
		return seen;
	}

	protected List<T> Listen<T>(string message)
	{
		// The one-argument form of the listener above, with the same removal on Dispose.
		var seen = new List<T>();
		Callback<T> handler = x => seen.Add(x);
		Messenger<T>.AddListener(message, handler);
		unsubscribe.Add(() => Messenger<T>.RemoveListener(message, handler));
		return seen;
	}

	protected static T Add<T>(string name, Transform parent = null) where T : Component
	{
		// Each part gets its own named child at the parent's origin, so fields that point to
		// separate parts point to separate objects, and GameObject.Find and GetComponentInChildren
		// can reach them.
		return Point(name, parent).gameObject.AddComponent<T>();
	}

	protected static Transform Point(string name, Transform parent)
	{
		Transform t = new GameObject(name).transform;
		// The parent setter keeps the world position, so the local position is reset on the next
		// line to put the child at the parent's origin. Example: under a parent at (6,0,0), a new
		// object at the world origin gets localPosition (-6,0,0) when parented; the next line
		// makes it (0,0,0), which is world (6,0,0). With a null parent the object stays at the
		// world origin.
		t.parent = parent;
		t.localPosition = Vector3.zero;
		return t;
	}

	/// <summary>The level scene, loaded as AppManager.GoToLevel loads it, with its scene manager
	/// (which has the level's sounds loaded) and the level's managers: UnitManager (health bar, level
	/// symbol and unit prefabs), projectiles, blood, combat texts, obstacles, resources (chest and
	/// tree prefabs), PlayerManager and SuperWeaponManager with its four tower cooldowns, frost rain
	/// and crater prefabs.</summary>
	protected static void Level(bool runMatch = false, global::Level level = global::Level.Level1)
	{
		// GoToLevel only requests the level scene; as the restart test shows, the load takes
		// effect in the next frame, so the managers below are created after it.
		AppManager.Current.GoToLevel(level);
		EngineDriver.Frame();
		UnitManager units = Add<UnitManager>("UnitManager");
		// Buildings and units get health bar prefabs of their own, each with a green and a red
		// child sprite.
		units.buildingHealthBarPrefab = HealthBar();
		units.healthBarPrefab = HealthBar();
		// The level symbol prefab needs a sprite; EveryTwoKills checks a unit's levelSymbolSprite
		// being hidden or shown.
		units.levelSymbolPrefab = EngineDriver.CreatePrefab("LevelSymbol");
		units.levelSymbolPrefab.AddComponent<PackedSprite>();
		GameObject arrow = ArrowPrefab();
		var prefabs = new List<UnitPrefab>();
		// Prefabs exist only for these five types, so the tests train no other units.
		foreach (UnitType type in new[] { UnitType.Peasant, UnitType.Footman, UnitType.Archer, UnitType.Demolition, UnitType.Warlock })
		{
			// Archers and warlocks share the one arrow prefab built above; the prespawner test
			// reaches it through the archer prefab's fireProjectile.
			prefabs.Add(new UnitPrefab { unitType = type, prefab = UnitPrefab(type, arrow) });
		}
		units.unitPrefabs = prefabs.ToArray();
		Add<ProjectileManager>("ProjectileManager");
		Add<BloodManager>("BloodManager");
		CombatTextManager texts = Add<CombatTextManager>("CombatTextManager");
		texts.combatTextPrefab = EngineDriver.CreatePrefab("CombatText");
		texts.combatTextPrefab.AddComponent<SpriteText>();
		texts.combatTextPrefab.AddComponent<CombatText>();
		// All four word lists are the same list holding "Hit", so any combat text uses that word.
		texts.damageWords = texts.critWords = texts.heroicWords = texts.harvestReturnWords = new List<string> { "Hit" };
		Add<ObstacleManager>("ObstacleManager");
		ResourceManager resources = Add<ResourceManager>("ResourceManager");
		resources.chestUnitPrefab = ChestPrefab();
		// Built by the same TreePrefab as Tree, so trees that ResourceManager grows are made like
		// the ones a test places by hand.
		resources.resourcePrefab = TreePrefab();
		PlayerManager players = Add<PlayerManager>("PlayerManager");
		players.playerPrefab = PlayerPrefab();
		// Index 0 is the right start at x = 6 and index 1 the left start at x = -6, the same x
		// positions that Player gives its players.
		players.playerStartPositions = new[] { new PlayerStartPosition { startPosition = Point("RightStart", null) }, new PlayerStartPosition { startPosition = Point("LeftStart", null) } };
		players.playerStartPositions[0].startPosition.position = new Vector3(6f, 0f, 0f);
		players.playerStartPositions[1].startPosition.position = new Vector3(-6f, 0f, 0f);
		// An empty array, so there are no unit-type materials to apply.
		players.materialsForUnitTypes = new MaterialsForUnitType[0];
		SuperWeaponManager weapons = Add<SuperWeaponManager>("SuperWeaponManager");
		// One missile and one magic cooldown per side, each on its own child of the weapon
		// manager, all assigned before Initialize below.
		weapons.leftMissileTowerCooldown = Add<Cooldown>("LeftMissile", weapons.transform);
		weapons.rightMissileTowerCooldown = Add<Cooldown>("RightMissile", weapons.transform);
		weapons.leftMagicTowerCooldown = Add<Cooldown>("LeftMagic", weapons.transform);
		weapons.rightMagicTowerCooldown = Add<Cooldown>("RightMagic", weapons.transform);
		// The frost rain prefab goes in the field named rainOfArrowsPrefab;
		// GameManager.FireFrostboltRain in SuperWeaponTests is expected to use it.
		weapons.rainOfArrowsPrefab = FrostRainPrefab();
		weapons.craterPrefab = CraterPrefab();
		weapons.Initialize();
		// The scene's GameManager; without runMatch it is awake but kept from its match set-up
		// (Start) and its listeners.
		GameObject game = new GameObject("GameManager");
		// In Unity a component added to an inactive object does not wake until the object is
		// activated, so the GameManager wakes with pauseManager and, with runMatch, the scene
		// parts already set.
		game.SetActive(false);
		GameManager manager = game.AddComponent<GameManager>();
		manager.pauseManager = Point("Pause", null);
		if (runMatch)
		{
			// Only the match path builds the full level scene; it calls SceneManager itself, which
			// is why the other branch calls SceneManager(null) separately.
			LevelSceneParts(manager);
		}
		else
		{
			SceneParts.SceneManager(null);
		}
		game.SetActive(true);
		// Without runMatch the component is disabled once awake, yet tests still call
		// GameManager.Current for queueing and spawning.
		manager.enabled = runMatch;
	}

	/// <summary>Single player on the level with both rosters from AppManager, the level's tutorial
	/// already played: the level scene with its GameManager, run until the loadout is over and the
	/// match has started.</summary>
	protected void LevelMatch(Level level, params UnitType[] roster)
	{
		// Single player is the mode for every LevelMatch that names no mode; the multiplayer tests
		// pass theirs.
		LevelMatch(GameSessionMode.SinglePlayer, level, roster);
	}

	protected void LevelMatch(GameSessionMode mode, Level level, params UnitType[] roster)
	{
		// LevelScene only builds the scene, so tests that need extra scene objects call it, add
		// them and then call RunToStart.
		LevelScene(mode, level, roster);
		RunToStart();
	}

	/// <summary>The level scene as LevelMatch sets it up, before its first frame.</summary>
	protected static void LevelScene(GameSessionMode mode, Level level, params UnitType[] roster)
	{
		AppManager app = AppManager.Current;
		// Casual difficulty and both rosters without upgrades are read from AppManager by the
		// level's GameManager when it sets up the match.
		app.activeGameSessionMode = mode;
		app.currentLevelDifficulty = DifficultyMode.Casual;
		app.LeftPlayerSelectedUnits = app.GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes(roster);
		app.RightPlayerSelectedUnits = app.GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes(roster);
		// Setting CHAPTER_KEY_ plus the chapter that TutorialChapterToPlay returns for this level
		// to 1 in PlayerPrefs marks the level's tutorial as played, so the match starts without
		// it.
		PlayerPrefs.SetInt("CHAPTER_KEY_" + CRGameSettingsManager.Current.offlineGameSettings.TutorialChapterToPlay(level), 1);
		// runMatch true: the level gets its full scene parts and an enabled GameManager, which
		// sets up the match in the first frame.
		Level(true, level);
	}

	/// <summary>Runs the level scene until the loadout is over and the match has started.</summary>
	protected void RunToStart()
	{
		// The set-up hides the pause button in the first frame; StartGame shows it.
		EngineDriver.Frame();
		// Waits, for at most RunUntil's 10 seconds, until the pause button shows again. The frame
		// above makes sure the set-up has hidden it first; without it, the check could pass before
		// set-up.
		RunUntil(() => !GameManager.Current.pauseButton.IsHidden());
		// The GameManager creates the players here, not Player, so right and left are reset to the
		// ones PlayerManager holds.
		right = PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right);
		left = PlayerManager.Current.GetPlayerOnSide(PlayerSide.Left);
	}

	/// <summary>The level scene's parts that the GameManager's set-up and game over reach: screen
	/// and cameras, shaker, sudden-death banner, spline lines, challenge panel, tutorials, notices,
	/// stats, tree zones, pause button, loadout, outcome banner, the dragon and its warning sign, the
	/// tile map, the unit-unlocked tutorial chapter and the AI brain.</summary>
	static void LevelSceneParts(GameManager manager)
	{
		// The scene manager is made first so the shaker below can share its main camera.
		IglooSceneManager igloo = SceneParts.SceneManager(null);
		// Built inactive, as loaded from the scene: the parts wake with their fields set.
		Transform scene = new GameObject("Level").transform;
		// Inactive while it is filled, so no part wakes before the fields it reads are set.
		scene.gameObject.SetActive(false);
		CameraShaker shaker = Add<CameraShaker>("CameraShaker", scene);
		shaker.cam = igloo.mainCamera;
		manager.suddenDeath = Add<SuddenDeath>("SuddenDeath", scene);
		manager.suddenDeath.bannerBack = Add<PackedSprite>("BannerBack", manager.suddenDeath.transform);
		manager.suddenDeath.bannerFront = Add<PackedSprite>("BannerFront", manager.suddenDeath.transform);
		manager.suddenDeath.sword = Add<PackedSprite>("Sword", manager.suddenDeath.transform);
		manager.suddenDeath.cracks = Add<PackedSprite>("Cracks", manager.suddenDeath.transform);
		Add<DrawDottedSplineManager>("DrawDottedSplineManager", scene);
		ChallengeManager challenge = Add<ChallengeManager>("Challenge Panel", scene);
		challenge.background = Add<PackedSprite>("Background", challenge.transform);
		challenge.timebarBg = Add<PackedSprite>("Timebar", challenge.transform);
		challenge.challengeIcon = Add<PackedSprite>("Icon", challenge.transform);
		challenge.countdown = Add<SpriteText>("Countdown", challenge.transform);
		// The anchor and the slide-in animation sit on the panel object itself, not on children.
		challenge.panelAnchor = challenge.gameObject.AddComponent<ScreenAnchor>();
		challenge.panelAnimateItIn = challenge.gameObject.AddComponent<AnimateItIn>();
		// Only one chapter is listed, the unit-unlocked one that FirstClearOfAnUnlockingLevel
		// shows; the level's own tutorial is skipped through PlayerPrefs in LevelScene.
		Add<TutorialManager>("TutorialManager", scene).chapterList = new[] { new TutorialChapterInfo { chapterType = TutorialChapterType.UnitUnlocked, TutorialChapterPrefab = UnitUnlockedChapter() } };
		// Empty notice set-ups and, further down, empty spawn zone groups give those managers
		// nothing to run; TreesGrownDuringTheLoadout replaces the empty group array with a zone of
		// its own.
		Add<GameNoticeManager>("GameNoticeManager", scene).gameNoticeSetups = new GameNoticeSetup[0];
		Add<StatsManager>("StatsManager", scene);
		Add<RegisterStatManager>("RegisterStatManager", scene);
		Add<ResourceSpawnZoneGroups>("ResourceSpawnZoneGroups", scene).spawnZoneGroups = new ResourceSpawnZoneGroup[0];
		manager.pauseButton = Add<UIActionBtn>("PauseButton", scene);
		manager.pauseButtonAnimateItIn = manager.pauseButton.gameObject.AddComponent<AnimateItIn>();
		manager.unitLoadoutPresenter = Loadout(scene);
		manager.matchOutcomePresenter = Outcome(scene);
		manager.dragonPrefab = DragonPrefab();
		DragonWarningSign sign = Add<DragonWarningSign>("DragonWarningSign", scene);
		sign.sprite = Add<PackedSprite>("Sprite", sign.transform);
		sign.depthCalculationPoint = sign.transform;
		// A dry tile map (no tiles) for the chests' water check.
		TileLevelLandscapeMetadata map = Add<TileLevelLandscapeMetadata>("Tile Map", scene);
		// One tile layer of size 1 by 1 and, below, an atlas with no tile groups.
		map.tileLayers = new[] { map.gameObject.AddComponent<TileLayer>() };
		map.tileLayers[0].layerSize = new Vector2(1f, 1f);
		map.tileMapAtlas = map.gameObject.AddComponent<TileMapAtlas>();
		map.tileMapAtlas.tileGroups = new TileMapAtlasTileGroup[0];
		// The AI brain prefab holds a behaviour tree whose only node is a Sequence root with no
		// children; MatchTests expects exactly one brain, controlling the left player.
		manager.aiBrainPrefab = EngineDriver.CreatePrefab("AIBrain");
		manager.aiBrainPrefab.AddComponent<AIBrain>().designBTTree = manager.aiBrainPrefab.AddComponent<DesignBTTree>();
		Add<DesignBTNode>("Root", manager.aiBrainPrefab.transform).nodeType = BTDesignNodeType.Sequence;
		// Activating the root last wakes every part at once, with all fields set.
		scene.gameObject.SetActive(true);
	}

	/// <summary>The loadout presenter: card path points, sigil, tap-to-continue and the unit card
	/// prefab (icon with its sprite mesh, name on a curve, texts, stars).</summary>
	static UnitLoadoutPresenter Loadout(Transform scene)
	{
		UnitLoadoutPresenter loadout = Add<UnitLoadoutPresenter>("UnitLoadoutPresenter", scene);
		// The card prefab here is separate from the one the unit-unlocked chapter gets; Card
		// builds a new one on each call.
		loadout.unitInfoCardPrefab = Card();
		loadout.cardMoveInPosition = Point("In", loadout.transform);
		loadout.cardMoveOutPosition = Point("Out", loadout.transform);
		loadout.cardMoveControlPosition = Point("Control", loadout.transform);
		loadout.cardLookAtPosition = Point("LookAt", loadout.transform);
		// The card path runs in from x = -8 and out to x = 8 at height 5, bends through the
		// control point at z = -3 and faces the look-at point at z = -10.
		loadout.cardMoveInPosition.position = new Vector3(-8f, 5f, 0f);
		loadout.cardMoveOutPosition.position = new Vector3(8f, 5f, 0f);
		loadout.cardMoveControlPosition.position = new Vector3(0f, 5f, -3f);
		loadout.cardLookAtPosition.position = new Vector3(0f, 5f, -10f);
		loadout.cardScale = 1f;
		// One second for the cards, which RunToStart has to outlast before the pause button shows.
		loadout.cardsShowTime = 1f;
		loadout.sigilSprite = Add<PackedSprite>("Sigil", loadout.transform);
		loadout.sigilSprite.gameObject.AddComponent<AnimateItIn>();
		loadout.tapToContinueAnchor = Add<ScreenAnchor>("TapAnchor", loadout.transform);
		// The tap-to-continue prefab is placed under the anchor's own transform.
		loadout.tapToContinueParent = loadout.tapToContinueAnchor.transform;
		loadout.tapToContinuePrefab = TapToContinue();
		return loadout;
	}

	/// <summary>The unit card prefab: icon with its sprite mesh, name on a curve, texts, stars.</summary>
	static GameObject Card()
	{
		GameObject card = EngineDriver.CreatePrefab("UnitInfoCard");
		UnitInfoCard info = card.AddComponent<UnitInfoCard>();
		info.unitIcon = Add<UpdateSpriteShaderWithAlphaFromDifferentTexture>("Icon", card.transform);
		info.unitIcon.gameObject.AddComponent<PackedSprite>();
		// The icon gets a renderer whose material is built from a null shader, and a mesh with
		// four UV corners (0,1), (0,0), (1,0) and (1,1).
		info.unitIcon.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		info.unitIcon.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { uv = new[] { new Vector2(0f, 1f), new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f) } };
		info.colorFlareBg = Add<PackedSprite>("Flare", card.transform);
		info.fullBodyShot = Add<PackedSprite>("Body", card.transform);
		info.unitLevelStarBar = Add<UnitLevelStarBar>("Stars", card.transform);
		// No star sprites, so the star bar has nothing to light.
		info.unitLevelStarBar.stars = new List<PackedSprite>();
		// The name is a curved text whose characters come from the Character child that Curve
		// adds.
		info.unitName = Curve("Name", card.transform);
		info.unitDescription = Add<SpriteText>("Description", card.transform);
		info.unitFlavorText = Add<SpriteText>("Flavor", card.transform);
		return card;
	}

	static GameObject TapToContinue()
	{
		GameObject tap = EngineDriver.CreatePrefab("TapToContinue");
		// The tap text is a child of the prefab, and the same prefab root holds the TapToContinue
		// component.
		tap.AddComponent<TapToContinue>().tapToContinueText = Add<SpriteText>("Text", tap.transform);
		return tap;
	}

	/// <summary>The unit-unlocked tutorial chapter prefab: one unit info step (card container,
	/// confetti, title) with the card and tap-to-continue prefabs.</summary>
	static GameObject UnitUnlockedChapter()
	{
		GameObject g = EngineDriver.CreatePrefab("UnitUnlockedChapter");
		CRUnitUnlockedTutorialChapter chapter = g.AddComponent<CRUnitUnlockedTutorialChapter>();
		// The chapter type is set both here and on the TutorialManager entry that holds this
		// prefab.
		chapter.chapterType = TutorialChapterType.UnitUnlocked;
		chapter.materialsUsed = new Material[0];
		chapter.unitInfoCardPrefab = Card();
		chapter.tapToContinuePrefab = TapToContinue();
		chapter.tapToContinueAnchor = Add<ScreenAnchor>("TapAnchor", g.transform);
		chapter.tapToContinueParent = chapter.tapToContinueAnchor.transform;
		CRUnitInfoStep step = Add<CRUnitInfoStep>("UnitInfo", g.transform);
		step.cardContainer = Point("Card", step.transform);
		// Empty rotation and pulsation lists, so the step animates neither.
		step.spriteRotations = new RotateSprite[0];
		step.spritePulsations = new PulsateSprite[0];
		step.confettiParticleSystem = Add<ParticleSystem>("Confetti", step.transform);
		step.titleAnimateIn = Add<AnimateItIn>("Title", step.transform);
		// The chapter has one step: the unit info card with its confetti and title.
		chapter.steps = new TutorialStep[] { step };
		return g;
	}

	static CurvedText Curve(string name, Transform parent)
	{
		CurvedText text = Add<CurvedText>(name, parent);
		// Empty text until code sets it; the Character child, anchored lower left, is the prefab
		// each character is made from.
		text.text = "";
		text.controlPosition = Point("Control", text.transform);
		text.spriteTextPrefab = Add<SpriteText>("Character", text.transform);
		text.spriteTextPrefab.anchor = SpriteText.Anchor_Pos.Lower_Left;
		return text;
	}

	/// <summary>The match outcome presenter: banner, sigil and glow, the victory label and one
	/// side art for each side.</summary>
	static MatchOutcomePresenter Outcome(Transform scene)
	{
		MatchOutcomePresenter outcome = Add<MatchOutcomePresenter>("MatchOutcomePresenter", scene);
		outcome.victoryBanner = Add<PackedSprite>("Banner", outcome.transform);
		outcome.sigil = Add<PackedSprite>("Sigil", outcome.transform);
		outcome.glow = Add<PackedSprite>("Glow", outcome.transform);
		outcome.sigilAndGlowAnimate = outcome.sigil.gameObject.AddComponent<AnimateItIn>();
		outcome.victoryLabel = Curve("Label", outcome.transform);
		// One sprite and one animation for each faction; the outcome presenter picks union or
		// reaver art for the winner.
		outcome.unionSprites = new[] { Add<PackedSprite>("Union", outcome.transform) };
		outcome.reaverSprites = new[] { Add<PackedSprite>("Reaver", outcome.transform) };
		outcome.unionAnimates = new[] { outcome.unionSprites[0].gameObject.AddComponent<AnimateItIn>() };
		outcome.reaverAnimates = new[] { outcome.reaverSprites[0].gameObject.AddComponent<AnimateItIn>() };
		return outcome;
	}

	/// <summary>The frost rain prefab: two comets (sprite, particles, trail) falling from the sky
	/// onto the aim point, each with its explosion.</summary>
	static GameObject FrostRainPrefab()
	{
		// The comet prefab comes first because the rain prefab below refers to it.
		GameObject comet = EngineDriver.CreatePrefab("MagicComet");
		MagicComet c = comet.AddComponent<MagicComet>();
		c.sprite = Add<PackedSprite>("Sprite", comet.transform);
		c.particleSystem = Add<ParticleSystem>("Particles", comet.transform);
		c.trailRenderer = Add<TrailRenderer>("Trail", comet.transform);
		GameObject rain = EngineDriver.CreatePrefab("FrostboltRain");
		MagicSuperWeapon magic = rain.AddComponent<MagicSuperWeapon>();
		magic.fallingCometPrefab = comet;
		magic.explosionPrefab = ExplosionPrefab();
		// Comets start at z = 10 above the aim point.
		magic.skyZValue = 10f;
		// Two comets, so FrostRainHurtsOnlyEnemyUnits expects two craters and at most two hits.
		magic.numberOfFallingComets = 2;
		return rain;
	}

	/// <summary>The archers' arrow prefab: a projectile with its sprite.</summary>
	protected static GameObject ArrowPrefab()
	{
		GameObject arrow = EngineDriver.CreatePrefab("Arrow");
		// The projectile and its sprite child are all the arrow has; ProjectileTests find it
		// through GetComponentInChildren<Projectile>.
		arrow.AddComponent<Projectile>().sprite = Add<PackedSprite>("Sprite", arrow.transform);
		return arrow;
	}

	/// <summary>
	/// Used by the frost rain, the dragon, the chest and the arrow turret, each with a new copy.
	/// </summary>
	protected static GameObject ExplosionPrefab()
	{
		GameObject g = EngineDriver.CreatePrefab("Explosion");
		g.AddComponent<Explosion>().sprite = Add<PackedSprite>("Sprite", g.transform);
		return g;
	}

	static GameObject CraterPrefab()
	{
		GameObject g = EngineDriver.CreatePrefab("Crater");
		// The crater's sprite fader fades its own object; the Crater component on the root points
		// to it.
		SpriteFader fader = Add<SpriteFader>("Sprite", g.transform);
		fader.gameObject.AddComponent<PackedSprite>();
		fader.fadeObject = fader.gameObject;
		g.AddComponent<Crater>().crater = fader;
		return g;
	}

	/// <summary>The level's dragon: its sprite and the three path points of a straight run across
	/// the field at height 5 (no random spread), leaving explosions behind.</summary>
	static GameObject DragonPrefab()
	{
		GameObject g = EngineDriver.CreatePrefab("Dragon");
		Dragon dragon = g.AddComponent<Dragon>();
		dragon.dragonSprite = Add<PackedSprite>("Sprite", g.transform).transform;
		dragon.startPoint = Point("Start", g.transform);
		dragon.controlPoint = Point("Control", g.transform);
		dragon.endPoint = Point("End", g.transform);
		// The points are local, so the path moves with the prefab's position. DragonTests relies
		// on the end x of 9 and on a unit at z = 0 lying under the path while one at z = 3 does
		// not.
		dragon.startPoint.localPosition = new Vector3(-9f, 5f, 0f);
		dragon.controlPoint.localPosition = new Vector3(0f, 5f, 0f);
		dragon.endPoint.localPosition = new Vector3(9f, 5f, 0f);
		// The dragon drops explosions of this prefab along its path.
		dragon.explosionPrefab = ExplosionPrefab();
		return g;
	}

	static GameObject HealthBar()
	{
		GameObject bar = EngineDriver.CreatePrefab("HealthBar");
		// No additional sprites; the bar's own green and red children are added next.
		bar.AddComponent<UnitHealthBar>().additionalSprites = new PackedSprite[0];
		Add<PackedSprite>("HealthBarGreen", bar.transform);
		Add<PackedSprite>("HealthBarRed", bar.transform);
		return bar;
	}

	/// <summary>A unit prefab as the level's UnitManager holds it: the unit (HarvestUnit for the
	/// peasant) with its nav agent, a body collider on the Units layer with its attack zone, the
	/// blue and red sprites and the mount points; archers fire the given arrow.</summary>
	static GameObject UnitPrefab(UnitType type, GameObject arrow)
	{
		// The prefab is named after the unit type. The prespawner test finds pools as "ObjectPool
		// Footman" and "ObjectPool Peasant", matching these names.
		GameObject g = EngineDriver.CreatePrefab(type.ToString());
		g.AddComponent<NavMeshAgent>();
		g.AddComponent<ExtNavMeshAgent>();
		// Peasants get HarvestUnit so that they can carry loads and raise
		// NotifyHarvestUnitReturnedToBase; every other type gets a plain LivingUnit.
		LivingUnit unit = type == UnitType.Peasant ? g.AddComponent<HarvestUnit>() : g.AddComponent<LivingUnit>();
		unit.unitType = type;
		unit.unitTypeCategory = UnitTypeCategory.LivingUnit;
		unit.centerPosition = Point("Center", g.transform);
		// The Center child serves as the body: Units layer, Unit tag, collider, a UnitReference
		// back to the unit, and the unit's single attack zone.
		GameObject body = unit.centerPosition.gameObject;
		body.layer = LayerMask.NameToLayer("Units");
		body.tag = "Unit";
		body.AddComponent<SphereCollider>();
		body.AddComponent<UnitReference>().unit = unit;
		unit.attackZones = new[] { body.AddComponent<AttackZone>() };
		unit.healthBarPosition = Point("HealthBarPosition", g.transform);
		unit.levelSymbolPosition = Point("LevelSymbolPosition", g.transform);
		// One child is both the sprite pivot and the unit body, and the blue and red sprites hang
		// under it.
		unit.unitSpritesPivot = unit.unitBody = Point("Sprites", g.transform);
		unit.depthCalculationPoint = g.transform;
		unit.blueUnitSprite = Add<PackedSprite>("Blue", unit.unitSpritesPivot);
		unit.redUnitSprite = Add<PackedSprite>("Red", unit.unitSpritesPivot);
		// An empty priority table, so no unit type is preferred as a target.
		unit.attackPriority = new UnitPriorityTable { unitPriorities = new UnitPriority[0] };
		unit.unitChestEffect = Add<UnitChestEffect>("ChestEffect", g.transform);
		unit.unitChestEffect.particleSystemPrefab = EngineDriver.CreatePrefab("UnitChestParticles");
		unit.unitChestEffect.particleSystemPrefab.AddComponent<ParticleSystem>();
		// Archers and warlocks are ranged and fire from their own FireFrom point.
		if (type == UnitType.Archer || type == UnitType.Warlock)
		{
			unit.isRanged = true;
			unit.fireProjectile = arrow;
			unit.fireProjectileFromPosition = Point("FireFrom", g.transform);
		}
		if (type == UnitType.Warlock)
		{
			// The warlock gets a rain of fire as its custom attack.
			RainOfFireAttack rain = g.AddComponent<RainOfFireAttack>();
			rain.rainOfFirePrefab = RainOfFirePrefab();
			unit.customAttack = rain;
			// CustomAttackOnly is set, and WarlockRains checks that no projectile is in flight
			// while the warlock is attacking.
			unit.customAttackMode = CustomAttackMode.CustomAttackOnly;
			unit.customAttackAnimation = g.AddComponent<WarlockCustomAttackAnimation>();
		}
		return g;
	}

	/// <summary>The Warlock's rain of fire: fireballs (ball and pulse ring) falling around the aim
	/// point.</summary>
	static GameObject RainOfFirePrefab()
	{
		GameObject ball = EngineDriver.CreatePrefab("RainOfFireFireBall");
		RainOfFireFireBall b = ball.AddComponent<RainOfFireFireBall>();
		// The ball and its pulse ring are separate children, each with its own sprite.
		b.fireBall = Point("FireBall", ball.transform);
		b.pulseRing = Point("PulseRing", ball.transform);
		b.fireBallSprite = Add<PackedSprite>("Sprite", b.fireBall);
		b.pulseRingSprite = Add<PackedSprite>("Sprite", b.pulseRing);
		GameObject g = EngineDriver.CreatePrefab("RainOfFire");
		RainOfFire rain = g.AddComponent<RainOfFire>();
		rain.rainOfFireFireBallPrefab = ball;
		// Half a second between fireballs, matching the every-half-second name of WarlockRains.
		rain.timeBetweenFireBalls = 0.5f;
		return g;
	}

	/// <summary>The level's chest prefab: sprites, particles, effect and fader, with its collider
	/// on the Chests layer, one attack zone and the boom chest's explosion.</summary>
	static GameObject ChestPrefab()
	{
		GameObject g = EngineDriver.CreatePrefab("Chest");
		// The layer is set by name on the root, where the 0.4 by 1 by 0.4 box collider sits.
		g.layer = LayerMask.NameToLayer("Chests");
		g.AddComponent<BoxCollider>().size = new Vector3(0.4f, 1f, 0.4f);
		ChestUnit chest = g.AddComponent<ChestUnit>();
		chest.unitType = UnitType.Chest;
		chest.unitTypeCategory = UnitTypeCategory.ChestUnit;
		chest.chestSprite = Add<PackedSprite>("Chest", g.transform);
		chest.chestBreakSprite = Add<PackedSprite>("Break", g.transform);
		chest.chestDebrisSprite = Add<PackedSprite>("Debris", g.transform);
		chest.chestDustParticleSystem = Add<ParticleSystem>("Dust", g.transform);
		chest.chestBreakParticleSystem = Add<ParticleSystem>("BreakParticles", g.transform);
		chest.chestEffect = Add<ChestEffect>("Effect", g.transform);
		chest.chestEffect.particleSystemPrefab = EngineDriver.CreatePrefab("ChestParticles");
		chest.chestEffect.particleSystemPrefab.AddComponent<ParticleSystem>();
		// The fader on the root also covers the child sprites.
		chest.spriteFader = g.AddComponent<SpriteFader>();
		chest.spriteFader.fadeObject = g;
		chest.spriteFader.includeChildSprites = true;
		// Both color tables are the same empty array.
		chest.chestTypeColors = chest.chestCombatTextTypeColors = new ChestTypeColor[0];
		// The root transform is the chest's center, depth point and health bar position.
		chest.centerPosition = chest.depthCalculationPoint = chest.healthBarPosition = g.transform;
		chest.attackZones = new[] { Add<AttackZone>("AttackZone", g.transform) };
		chest.chestExplodePrefab = ExplosionPrefab();
		return g;
	}

	static BuildingUnit Building(string name, UnitType type, Transform parent, float z)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		// Buildings are spread along z: home base at 0, magic tower at 2 and missile tower at -2,
		// relative to the player.
		g.transform.localPosition = new Vector3(0f, 0f, z);
		// A unit cube collider on the building root.
		g.AddComponent<BoxCollider>().size = Vector3.one;
		BuildingUnit b = g.AddComponent<BuildingUnit>();
		b.unitType = type;
		b.unitTypeCategory = UnitTypeCategory.BuildingUnit;
		b.blueSprites = new List<PackedSprite>();
		b.redSprites = new List<PackedSprite>();
		b.blueDestroyedSprites = new List<PackedSprite>();
		b.redDestroyedSprites = new List<PackedSprite>();
		b.blueSpritesNoAutoFlip = new List<PackedSprite>();
		b.redSpritesNoAutoFlip = new List<PackedSprite>();
		b.buildingExplosion = Add<BuildingExplosion>("Explosion", g.transform);
		b.buildingExplosion.explosionPositions = new Transform[0];
		b.earthQuakeParticleSystem = Add<ParticleSystem>("Earthquake", g.transform);
		b.healthBarPosition = Point("HealthBarPosition", g.transform);
		b.centerPosition = Point("Center", g.transform);
		b.fireFromPosition = Point("FireFrom", g.transform);
		b.groundObjects = Point("Ground", g.transform);
		// One zone, radius 0.5, serves as both the melee and the ranged zone list.
		b.attackZones = b.rangedAttackZones = new[] { Add<AttackZone>("AttackZone", g.transform) };
		b.attackZones[0].zoneRadius = 0.5f;
		// No building bodies.
		b.buildingBodies = new Transform[0];
		return b;
	}

	/// <summary>The level's player prefab: three buildings, the tower wizard and the HUD prefab.</summary>
	static GameObject PlayerPrefab()
	{
		GameObject g = EngineDriver.CreatePrefab("Player");
		Player player = g.AddComponent<Player>();
		player.homeBase = Building("HomeBase", UnitType.HomeBase, g.transform, 0f);
		player.magicTower = Building("MagicTower", UnitType.MagicTower, g.transform, 2f);
		player.missileTower = Building("MissileTower", UnitType.MissileTower, g.transform, -2f);
		// The list order is home base, magic tower, missile tower; the earthquake and sudden-death
		// tests check each building's health against its own maximum.
		player.allPlayerBuildings = new[] { player.homeBase, player.magicTower, player.missileTower };
		// The tower wizard sits on the magic tower, with its magician and lightning sprites.
		player.towerWizard = Add<TowerWizard>("TowerWizard", player.magicTower.transform);
		player.towerWizard.towerMagician = Add<PackedSprite>("Magician", player.towerWizard.transform);
		player.towerWizard.lightningSprites = new[] { Add<PackedSprite>("Lightning", player.towerWizard.transform) };
		// The HUD prefab is created with the player prefab but instantiated only when the game
		// creates a player's HUD; the class summary notes that Player skips it.
		player.playerHudManagerPrefab = Hud();
		return g;
	}

	/// <summary>A player's HUD prefab: the unit bar (five slots, the unit button prefab, bottom
	/// button, badge, spawn zone), the super-weapon bar (tower buttons, cast bar, its spawn zone) and
	/// the resource bar.</summary>
	static GameObject Hud()
	{
		GameObject hud = EngineDriver.CreatePrefab("PlayerHUD");
		PlayerHUDManager manager = hud.AddComponent<PlayerHUDManager>();
		manager.menuBarMoveInPosition = Point("MoveIn", hud.transform);
		manager.menuBarMoveOutPosition = Point("MoveOut", hud.transform);
		// The menu bar's move-out point is 3 below its move-in point on z.
		manager.menuBarMoveOutPosition.localPosition = new Vector3(0f, 0f, -3f);
		ResourceBar resources = manager.resourceBar = Add<ResourceBar>("ResourceBar", hud.transform);
		resources.bigGoldIcon = Add<PackedSprite>("Gold", resources.transform);
		resources.bg = Add<PackedSprite>("Bg", resources.transform);
		resources.resourceLabel = Add<SpriteText>("Label", resources.transform);
		// Five slots for unit buttons; the button positions come from Bar.
		UnitMenuBar units = manager.unitMenuBar = Bar<UnitMenuBar>("UnitMenuBar", hud.transform, 5);
		units.playerHudManager = manager;
		units.unitActionButtonPrefab = ActionButton(EngineDriver.CreatePrefab("UnitButton")).gameObject;
		// The unit bar starts with no buttons. MatchSetsUp finds them filled once the match runs,
		// with the active ones matching the roster in order.
		units.unitButtons = new HudActionButton[0];
		units.hudBarBg = Add<UIActionBtn>("Bg", units.transform);
		units.hudBottomButton = BottomButton(units.transform);
		units.availableSuperWeaponCountBadge = Add<PackedSprite>("Badge", units.transform);
		// One spawn zone object serves as both the unit bar's zone and the HUD manager's zone.
		units.spawnZone = manager.spawnZone = Zone(units.transform);
		SuperWeaponMenuBar weapons = manager.superWeaponMenuBar = Bar<SuperWeaponMenuBar>("SuperWeaponMenuBar", hud.transform, 2);
		weapons.playerHudManager = manager;
		// The missile button sits on slot 0 and the magic button on slot 1, each on the slot
		// object itself.
		weapons.missileTowerButton = ActionButton(weapons.buttonPositions[0].gameObject);
		weapons.magicTowerButton = ActionButton(weapons.buttonPositions[1].gameObject);
		weapons.hudBarBg = Add<UIActionBtn>("Bg", weapons.transform);
		weapons.hudBottomButton = BottomButton(weapons.transform);
		// The weapon bar's own spawn zone is separate from the unit bar's.
		weapons.spawnZone = Zone(weapons.transform);
		weapons.castBar = Add<CastBar>("CastBar", weapons.transform);
		weapons.castBar.gameObject.AddComponent<PackedSprite>();
		weapons.castBar.castbarBg = Add<PackedSprite>("CastBg", weapons.castBar.transform);
		weapons.castBar.castbarRed = Add<PackedSprite>("CastRed", weapons.castBar.transform);
		weapons.castBar.castbarGlow = Add<PackedSprite>("CastGlow", weapons.castBar.transform);
		// The cast bar also points back to the HUD manager.
		weapons.castBar.playerHudManager = manager;
		return hud;
	}

	static T Bar<T>(string name, Transform parent, int slots) where T : MenuBar
	{
		T bar = Add<T>(name, parent);
		// Slots are children of an Offsets child, so moving that child moves every slot together.
		bar.buttonOffsetsTransform = Point("Offsets", bar.transform);
		bar.buttonPositions = new Transform[slots];
		for (int i = 0; i < slots; i++)
		{
			// Slot names run Slot0, Slot1 and so on, in index order.
			bar.buttonPositions[i] = Point("Slot" + i, bar.buttonOffsetsTransform);
		}
		return bar;
	}

	static HudActionButton ActionButton(GameObject g)
	{
		HudActionButton button = g.AddComponent<HudActionButton>();
		button.actionButton = Add<UIActionBtn>("Button", g.transform);
		button.buttonFrame = Add<PackedSprite>("Frame", g.transform);
		// The icon hangs under the clickable button, not under the prefab root.
		button.buttonIcon = Add<PackedSprite>("Icon", button.actionButton.transform);
		button.maxedOut = Add<PackedSprite>("Maxed", g.transform);
		button.outOfOrder = Add<PackedSprite>("OutOfOrder", g.transform);
		button.costLabel = Add<SpriteText>("Cost", g.transform);
		button.countLabel = Add<SpriteText>("Count", g.transform);
		button.uiBlocker = Add<BoxCollider>("Blocker", g.transform);
		// The cooldown indicator shares its object with a pie chart mesh and the filter and
		// renderer for it.
		GameObject cooldown = Point("Cooldown", g.transform).gameObject;
		cooldown.AddComponent<MeshFilter>();
		cooldown.AddComponent<MeshRenderer>();
		cooldown.AddComponent<PiechartMesh>();
		button.cooldownIndicator = cooldown.AddComponent<CooldownIndicator>();
		return button;
	}

	static HudBottomButton BottomButton(Transform bar)
	{
		HudBottomButton bottom = Add<HudBottomButton>("Bottom", bar);
		bottom.bottomButton = Add<UIActionBtn>("Button", bottom.transform);
		// The button calls BottomButtonPressed, looked up by name, on the HudBottomButton it
		// belongs to.
		bottom.bottomButton.scriptWithMethodToInvoke = bottom;
		bottom.bottomButton.methodToInvoke = "BottomButtonPressed";
		bottom.buttonFrame = Add<PackedSprite>("Frame", bottom.bottomButton.transform);
		bottom.buttonIcon = Add<PackedSprite>("Icon", bottom.bottomButton.transform);
		return bottom;
	}

	static SpawnZone Zone(Transform bar)
	{
		SpawnZone zone = Add<SpawnZone>("SpawnZone", bar);
		// The zone's UI button and fader sit on the zone object, and the fader fades that same
		// object.
		zone.uiButton = zone.gameObject.AddComponent<UIActionBtn>();
		zone.spriteFader = zone.gameObject.AddComponent<SpriteFader>();
		zone.spriteFader.fadeObject = zone.gameObject;
		return zone;
	}

	/// <summary>A player from the level's player prefab, initialised as PlayerManager does and
	/// registered with it.</summary>
	protected static Player Player(PlayerSide side, PlayerColor color, params UnitType[] roster)
	{
		// Instantiated from PlayerManager's prefab, so Level must have run first.
		Player player = InstantiateUtility.Instantiate<Player>(PlayerManager.Current.playerPrefab, true);
		player.name = "Player " + side;
		// x = ±6, the same positions as PlayerManager's start points.
		player.transform.position = new Vector3(side == PlayerSide.Right ? 6f : -6f, 0f, 0f);
		var selected = new List<SelectedUnit>();
		foreach (UnitType type in roster)
		{
			// Each roster entry gets default upgrade settings, so no unit is upgraded.
			selected.Add(new SelectedUnit { unitType = type, unitUpgradeSettings = new UnitUpgradeSettings() });
		}
		// Initialized with a default LevelSetting; tests that need the level's real settings use
		// LevelMatch instead.
		player.Initialize(side, color, selected, new LevelSetting());
		// Added to the list that GetAllPlayers returns; Match adds right first, so the order is
		// right, left.
		PlayerManager.Current.GetAllPlayers().Add(player);
		return player;
	}
}

/// <summary>Living units: deploying, fighting, dying, harvesting and shooting, spawned from the
/// players' queues through GameManager as the HUD and the AI do.</summary>
public class UnitTests : GameTest
{
	[Fact]
	public void QueuedUnitsDeployAtTheSpawnZoneAndWalkTowardTheEnemy()
	{
		Match();
		// Both footmen are queued before the listener is added, so only spawn messages are
		// recorded.
		Assert.True(GameManager.Current.AddUnitToSpawnQueue(right, UnitType.Footman));
		Assert.True(GameManager.Current.AddUnitToSpawnQueue(right, UnitType.Footman));
		List<LivingUnit> spawned = Listen<LivingUnit, Player>("NotifyUnitSpawned");

		GameManager.Current.SpawnQueuedUnits(right, new Vector3(3f, 0f, 1f));
		List<LivingUnit> units = UnitManager.Current.GetSpawnedUnitsForPlayer(right);
		Assert.Equal(units, spawned);
		Assert.Equal(2, units.Count);
		Assert.Equal(0, UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(right));
		// Each unit lands within 0.5 of the spot, yet the two are more than 0.3 apart, so
		// deploying spreads them around it.
		Assert.All(units, u => Assert.InRange(Vector3.Distance(u.transform.position, new Vector3(3f, 0f, 1f)), 0f, 0.5f));
		Assert.True(Vector3.Distance(units[0].transform.position, units[1].transform.position) > 0.3f);
		EngineDriver.RunFrames(120);

		// After 120 frames both are searching, with x between 0.5 and 2.2: they have walked left
		// from 3 toward the left side.
		Assert.All(units, u => Assert.True(u.stateManager.IsInState<LookingForPOI>()));
		Assert.All(units, u => Assert.InRange(u.transform.position.x, 0.5f, 2.2f));
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void FootmenFightUntilOneDiesAndIsGivenBackToItsPool()
	{
		Match();
		// The footmen start 2 apart, at x = 1 and x = -1, close enough to meet within 120 frames.
		LivingUnit blue = Spawn(right, new Vector3(1f, 0f, 0f), UnitType.Footman)[0];
		LivingUnit red = Spawn(left, new Vector3(-1f, 0f, 0f), UnitType.Footman)[0];
		List<UnitBase> died = Listen<UnitBase, UnitBase>("NotifyUnitDied");
		EngineDriver.RunFrames(120);
		Assert.True(blue.stateManager.IsInState<AttackingEnemy>());
		Assert.Same(red, blue.targetUnit);
		// Either may have hit first, so only one of the two has to be hurt.
		Assert.True(red.CurrentHealth < red.MaxHealth || blue.CurrentHealth < blue.MaxHealth);

		// Waits for the death message and for the dead unit's object to go inactive, the sign that
		// it has been given back.
		RunUntil(() => died.Count > 0 && !died[0].gameObject.activeSelf);

		LivingUnit dead = (LivingUnit)died[0];
		Assert.Equal(0f, dead.CurrentHealth);
		// Each side had only this one unit, so the dead one's owner has none left.
		Assert.Empty(UnitManager.Current.GetSpawnedUnitsForPlayer(dead.ownedByPlayer));
		Assert.True(dead.IsDespawned);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void PeasantHarvestsATreeAndBringsTheLoadHome()
	{
		Match();
		// 100 juice, so one load does not empty the tree.
		Resource tree = Tree(new Vector3(2f, 0f, 0f), 100f);
		tree.Show();
		LivingUnit peasant = Spawn(right, new Vector3(3f, 0f, 0f), UnitType.Peasant)[0];
		var returned = new List<float>();
		// Records the carried amount when the return message arrives, before anything else can
		// change it.
		Callback<HarvestUnit> onReturned = unit => returned.Add(unit.ResourceCurrentCarryAmount);
		Messenger<HarvestUnit>.AddListener("NotifyHarvestUnitReturnedToBase", onReturned);

		RunUntil(() => returned.Count > 0);
		// Removed at once, so later returns are not recorded.
		Messenger<HarvestUnit>.RemoveListener("NotifyHarvestUnitReturnedToBase", onReturned);

		// The settings' carry cap (3), chopped from the tree and carried to the home base.
		Assert.Equal(new[] { 3f }, returned);
		// 100 less one load of 3 leaves 97.
		Assert.Equal(97f, tree.availableJuice);
		// The home base is at x = 6, so the returning peasant stands between 5 and 6.
		Assert.InRange(peasant.transform.position.x, 5f, 6f);
		// Then it goes inactive and is no longer among the right player's units.
		RunUntil(() => !peasant.gameObject.activeSelf);
		Assert.Empty(UnitManager.Current.GetSpawnedUnitsForPlayer(right));
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void ArcherShootsArrowsThatHurtItsTarget()
	{
		Match();
		// The archer at x = 2 and the footman at x = -0.5 are 2.5 apart.
		LivingUnit archer = Spawn(right, new Vector3(2f, 0f, 0f), UnitType.Archer)[0];
		LivingUnit footman = Spawn(left, new Vector3(-0.5f, 0f, 0f), UnitType.Footman)[0];
		// The footman is held idle so that only the archer acts.
		footman.stateManager.GoToState<Idle>();

		// Waits for the first arrow under ProjectileManager; the footman is still unhurt then,
		// because the arrow is still in flight.
		RunUntil(() => ProjectileManager.Current.GetComponentInChildren<Projectile>() != null);
		Assert.Equal(footman.MaxHealth, footman.CurrentHealth);
		Assert.True(archer.stateManager.IsInState<AttackingEnemy>());
		RunUntil(() => footman.CurrentHealth < footman.MaxHealth);

		// One arrow takes 3 to 6 health.
		Assert.InRange(footman.MaxHealth - footman.CurrentHealth, 3f, 6f);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void WarlockRainsFireOnTheEnemiesAroundItsTargetEveryHalfSecond()
	{
		// The level scene: the fireballs check its tile map for water.
		LevelMatch(global::Level.Level3, UnitType.Warlock, UnitType.Footman, UnitType.Archer);
		LivingUnit warlock = Spawn(right, new Vector3(2f, 0f, 0f), UnitType.Warlock)[0];
		// Two footmen at the origin are the rain's targets; the archer 2.5 away on z and the blue
		// footman at (0.3, 0, -0.5) should stay untouched.
		List<LivingUnit> enemies = Spawn(left, Vector3.zero, UnitType.Footman, UnitType.Footman);
		LivingUnit far = Spawn(left, new Vector3(0f, 0f, 2.5f), UnitType.Archer)[0];
		LivingUnit own = Spawn(right, new Vector3(0.3f, 0f, -0.5f), UnitType.Footman)[0];
		// All four are held idle so that nothing moves into or out of the rain.
		foreach (LivingUnit unit in new[] { enemies[0], enemies[1], far, own })
		{
			unit.stateManager.GoToState<Idle>();
		}

		// Waits until a RainOfFire exists in the world.
		RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(RainOfFire)) != null);
		Assert.True(warlock.stateManager.IsInState<AttackingEnemy>());
		// The custom attack alone is used, so no arrow is flying.
		Assert.Null(ProjectileManager.Current.GetComponentInChildren<Projectile>());
		// Forty more frames; the check below works out to (9 - 2) × 2 = 14 up to (13 - 2) × 2 = 22
		// per footman.
		EngineDriver.RunFrames(40);

		// Two ticks of the Warlock's 9-13 (no crit), less the footmen's armor of 2.
		Assert.All(enemies, e => Assert.InRange(e.MaxHealth - e.CurrentHealth, 14f, 22f));
		// The far enemy and the own footman stay at full health, so the rain hits only enemies
		// near its target.
		Assert.Equal(far.MaxHealth, far.CurrentHealth);
		Assert.Equal(own.MaxHealth, own.CurrentHealth);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(RainOfFireFireBall)));
		// Craters show up once 60 more frames have passed.
		EngineDriver.RunFrames(60);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(Crater)));
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void EveryTwoKillsRaiseAUnitALevelWithMoreHealthAndDamage()
	{
		// Peasants and footmen only, so the footman kills peasants.
		Match(UnitType.Peasant, UnitType.Footman);
		LivingUnit footman = Spawn(right, new Vector3(2f, 0f, 0f), UnitType.Footman)[0];
		List<LivingUnit> peasants = Spawn(left, new Vector3(-2f, 0f, 0f), UnitType.Peasant, UnitType.Peasant);
		footman.stateManager.GoToState<Idle>();
		// 40 damage with no attacker. The numbers below put the footman's max health at 96 / 1.2 =
		// 80, so this leaves half of it.
		footman.Damage(0f, 40f, false, null, null);
		float damage = footman.MaxDamage;

		// 100 damage kills the peasant and credits the footman as attacker; one kill leaves level
		// 0 and the symbol hidden.
		peasants[0].Damage(0f, 100f, false, footman, null);
		EngineDriver.Frame();
		Assert.Equal(0, footman.CurrentUnitKillsUpgradeLevel);
		Assert.True(footman.levelSymbolSprite.IsHidden());
		peasants[1].Damage(0f, 100f, false, footman, null);
		EngineDriver.Frame();

		// Level 1 of 3 gives a third of the 60% heroic bonus; the health keeps its share.
		Assert.Equal(1, footman.CurrentUnitKillsUpgradeLevel);
		// A third of 60% is 20%, so max health becomes 80 × 1.2 = 96, and the half left after the
		// 40 damage becomes 48.
		Assert.Equal((96f, 48f), (footman.MaxHealth, footman.CurrentHealth));
		// Compared to 3 decimals, as float products may differ in the last bits.
		Assert.Equal(damage * 1.2f, footman.MaxDamage, 3);
		Assert.False(footman.levelSymbolSprite.IsHidden());
		Assert.Empty(EngineDriver.Errors);
	}
}

/// <summary>Buffs and debuffs on living units.</summary>
public class BuffTests : GameTest
{
	[Fact]
	public void FrostballSlowsItsTargetForFiveSeconds()
	{
		Match();
		LivingUnit footman = Spawn(left, new Vector3(-2f, 0f, 0f), UnitType.Footman)[0];
		NavMeshAgent agent = footman.GetComponent<NavMeshAgent>();
		float speed = agent.speed;
		// The attack component is added on its own object; no unit owns it.
		FrostballAttack frostball = Add<FrostballAttack>("Frostball");

		// One point of damage plus the frost: the agent's speed halves at once.
		frostball.Damage(null, footman, 0f, 1f, false, footman.attackZones[0]);
		Assert.Equal(speed / 2f, agent.speed);
		Assert.Equal(footman.MaxHealth - 1f, footman.CurrentHealth);
		// Still slowed after 240 frames and back to normal after 180 more; the two counts fall on
		// either side of the slow's end.
		EngineDriver.RunFrames(240);
		Assert.Equal(speed / 2f, agent.speed);
		EngineDriver.RunFrames(180);

		Assert.Equal(speed, agent.speed);
	}
}

/// <summary>Chests: dropped from the sky as ResourceManager does, opened and put away.</summary>
public class ChestTests : GameTest
{
	[Fact]
	public void FootmanPicksUpALandedChestWhichIsThenPutAway()
	{
		Match();
		// The chest is dropped at (1, 0, 1) and the footman stands 1.5 away, held idle until the
		// chest has landed.
		ChestUnit chest = DropChest(new Vector3(1f, 0f, 1f));
		LivingUnit footman = Spawn(right, new Vector3(2.5f, 0f, 1f), UnitType.Footman)[0];
		footman.stateManager.GoToState<Idle>();
		List<ChestUnit> got = Listen<ChestUnit, UnitBase>("NotifyPlayerGotChest");
		EngineDriver.RunFrames(100);
		Assert.True(chest.IsFalling);
		EngineDriver.RunFrames(100);
		Assert.False(chest.IsFalling);

		// The footman may search only now, so it can reach the chest only once it has landed.
		footman.stateManager.GoToState<LookingForPOI>();
		RunUntil(() => got.Count > 0);
		// When the message arrives the footman may still be in GoToChest or already back to
		// searching.
		Assert.True(footman.stateManager.IsInState<GoToChest>() || footman.stateManager.IsInState<LookingForPOI>());
		Assert.True(Vector3.Distance(footman.transform.position, new Vector3(1f, 0f, 1f)) < 0.5f);
		// The picked-up chest then goes inactive, the one message names it, and it counts as
		// killed.
		RunUntil(() => !chest.gameObject.activeSelf);

		Assert.Equal(new[] { chest }, got);
		Assert.True(chest.IsKilled);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void ChestBrokenOpenIsPutAwayAfterItsBreakAnimation()
	{
		Match();
		ChestUnit chest = DropChest(new Vector3(1f, 0f, 1f));
		// The footman is 3 away and idle, so it never reaches the chest.
		LivingUnit footman = Spawn(right, new Vector3(4f, 0f, 1f), UnitType.Footman)[0];
		footman.stateManager.GoToState<Idle>();
		EngineDriver.RunFrames(200);

		// No game code reaches this today: chests ignore Damage, so nothing kills one.
		chest.Kill(footman);
		Assert.True(chest.IsKilled);
		// Still active 100 frames after Kill and inactive by 220: the break animation runs in
		// between.
		EngineDriver.RunFrames(100);
		Assert.True(chest.gameObject.activeSelf);
		EngineDriver.RunFrames(120);

		Assert.False(chest.gameObject.activeSelf);
	}
}

/// <summary>Damage model: UnitBase.Damage on the player's buildings, DamageUtility's rolls.</summary>
public class DamageTests : GameTest
{
	[Fact]
	public void BuildingLosesHealthAndIsDestroyedAtZero()
	{
		// Only Level: buildings are tested without a running match.
		Level();
		Player player = Player(PlayerSide.Right, PlayerColor.Blue, UnitType.Peasant);
		List<BuildingUnit> destroyed = Listen<BuildingUnit>("NotifyBuildingDestroyed");
		BuildingUnit home = player.homeBase;
		// A fresh home base starts at the settings' maximum base health.
		Assert.Equal(CRGameSettingsManager.Current.GetActiveGameSettings().GetPlayerMaxBaseHealth(), home.CurrentHealth);

		// 300 base and 50 piercing take off exactly 350, so nothing reduces damage to this
		// building.
		home.Damage(300f, 50f, false, null, null);
		Assert.Equal(home.MaxHealth - 350f, home.CurrentHealth);
		Assert.False(home.IsKilled);

		// 5000 piercing; the kill shows after 30 frames, with health held at 0 and a single
		// destroyed message.
		home.Damage(0f, 5000f, false, null, null);
		EngineDriver.RunFrames(30);
		Assert.True(home.IsKilled);
		Assert.Equal(0f, home.CurrentHealth);
		Assert.Equal(new[] { home }, destroyed);
	}

	[Fact]
	public void IndestructibleBuildingIgnoresDamage()
	{
		Level();
		Player player = Player(PlayerSide.Right, PlayerColor.Blue, UnitType.Peasant);
		player.magicTower.Indestructible = true;

		// 10000 damage leaves the indestructible tower alive and at full health.
		player.magicTower.Damage(0f, 10000f, false, null, null);

		Assert.False(player.magicTower.IsKilled);
		Assert.Equal(player.magicTower.MaxHealth, player.magicTower.CurrentHealth);
	}

	[Fact]
	public void CritScalesBaseAndPiercingDamage()
	{
		// The two calls differ only in the fifth argument, 1 against -1. The first yields a crit
		// that doubles base 10 to 20 and piercing 4 to 8 with the last argument 2; the second
		// gives no crit and base 10.
		DamageInfo crit = DamageUtility.GenerateAttackDamage(10f, 10f, 4f, 4f, 1f, 2f);
		DamageInfo plain = DamageUtility.GenerateAttackDamage(10f, 10f, 4f, 4f, -1f, 2f);

		Assert.True(crit.critt);
		Assert.Equal(20f, crit.baseDamage);
		Assert.Equal(8f, crit.piercingDamage);
		Assert.False(plain.critt);
		Assert.Equal(10f, plain.baseDamage);
	}
}

/// <summary>Player wallet and sudden death on the player's buildings.</summary>
public class PlayerTests : GameTest
{
	[Fact]
	public void WalletStartsFromSettingsAndStopsAtTheCap()
	{
		Level();
		Player player = Player(PlayerSide.Left, PlayerColor.Red, UnitType.Peasant);
		List<Player> updates = Listen<Player>("NotifyPlayerResourcesUpdated");
		CRGameSettings settings = CRGameSettingsManager.Current.GetActiveGameSettings();
		Assert.Equal(settings.GetPlayerStartResources(), player.Resources);

		// Minus 5, then plus 100000: the second is clamped to the settings' maximum, and each call
		// sends one update, two in all.
		player.AddRemovePlayerResources(-5f);
		Assert.Equal(settings.GetPlayerStartResources() - 5f, player.Resources);
		player.AddRemovePlayerResources(100000f);

		Assert.Equal(settings.GetPlayerMaxResources(), player.Resources);
		Assert.Equal(2, updates.Count);
	}

	[Fact]
	public void EarthquakeLowersEveryBuildingToTheSuddenDeathHealth()
	{
		Level();
		Player player = Player(PlayerSide.Right, PlayerColor.Blue, UnitType.Peasant);
		CRGameSettings settings = CRGameSettingsManager.Current.GetActiveGameSettings();
		// The share of each building's maximum health that the earthquake ends at.
		float end = settings.GetSuddenDeathEndPercentage();

		// A two-second earthquake as a coroutine. After 60 frames the home base lies between full
		// health and the end share; after 180 more each building sits at its own maximum from the
		// settings times that share, to 2 decimals.
		player.StartCoroutine(player.ApplyEarthquake(2f));
		EngineDriver.RunFrames(60);
		Assert.True(player.homeBase.CurrentHealth < player.homeBase.MaxHealth);
		Assert.True(player.homeBase.CurrentHealth > settings.GetPlayerMaxBaseHealth() * end);
		EngineDriver.RunFrames(120);

		Assert.Equal(settings.GetPlayerMaxBaseHealth() * end, player.homeBase.CurrentHealth, 2);
		Assert.Equal(settings.GetPlayerMaxArcherHealth() * end, player.magicTower.CurrentHealth, 2);
		Assert.Equal(settings.GetPlayerMaxMortarHealth() * end, player.missileTower.CurrentHealth, 2);
		Assert.False(player.homeBase.IsKilled);
	}
}

/// <summary>Training units: the spawn queue through GameManager and UnitManager.</summary>
public class SpawnQueueTests : GameTest
{
	Player player;

	void Setup()
	{
		// Peasant and footman only, so the archer in the refusal test is outside the roster.
		Match(UnitType.Peasant, UnitType.Footman);
		player = right;
	}

	[Fact]
	public void QueueingPaysTheBuildCostAndClearingRefundsIt()
	{
		Setup();
		List<UnitType> queued = new List<UnitType>();
		Callback<UnitType, Player> onQueued = (type, p) => queued.Add(type);
		Messenger<UnitType, Player>.AddListener("NotifyUnitAddedToSpawnQueue", onQueued);
		float start = player.Resources;
		// The peasant's build cost, an int from UnitManager.
		int cost = UnitManager.Current.GetUnitBuildCost(UnitType.Peasant);

		Assert.True(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Peasant));
		Assert.True(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Peasant));
		Messenger<UnitType, Player>.RemoveListener("NotifyUnitAddedToSpawnQueue", onQueued);
		// Two peasants cost 2 × cost from the starting wallet, and two queued messages arrive.
		Assert.Equal(start - 2 * cost, player.Resources);
		Assert.Equal(2, UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(player, UnitType.Peasant));
		Assert.Equal(new[] { UnitType.Peasant, UnitType.Peasant }, queued);

		// Clearing refunds both, bringing the wallet back to the start.
		GameManager.Current.ClearQueuedUnits(player);
		Assert.Equal(start, player.Resources);
		Assert.Equal(0, UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(player));
	}

	[Fact]
	public void QueueRefusesAtTheCapOrWithoutMoneyOrForAnUnselectedType()
	{
		Setup();
		// A cap of 1, so the second peasant is refused.
		UnitManager.Current.OverrideUnitCap(1);
		Assert.True(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Peasant));
		float afterOne = player.Resources;

		Assert.False(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Peasant));
		// The cap is reset before the money and roster checks, so the refusals below come from
		// those causes alone.
		UnitManager.Current.ResetOverrideUnitCap();
		// Emptying the wallet makes the footman unaffordable.
		player.AddRemovePlayerResources(-player.Resources);
		Assert.False(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Footman));
		// With 100 in the wallet the archer is still refused, as it is not in the roster.
		player.AddRemovePlayerResources(100f);
		Assert.False(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Archer));

		Assert.Equal(1, UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(player));
		// One unit queued in all, and the wallet now holds the 100 added, more than was left after
		// the first peasant.
		Assert.True(afterOne < player.Resources);
	}

	[Fact]
	public void DestroyAllUnitsWorksBeforeAnyUnitWasSpawned()
	{
		// RestartGame early in a match ends with StopGame(true) → DestroyAllUnits.
		Setup();

		// No unit has been spawned yet; the call must still leave zero units.
		UnitManager.Current.DestroyAllUnits();

		Assert.Equal(0, UnitManager.Current.GetAmountOfUnitsForPlayer(player));
	}
}

/// <summary>Super weapons: tower cooldowns and the missile cannon's aim.</summary>
public class SuperWeaponTests : GameTest
{
	[Fact]
	public void CooldownEndsAndIsAnnouncedForTheTowersPlayer()
	{
		Level();
		// Players made here shadow the class fields, as Level creates no players of its own.
		Player right = Player(PlayerSide.Right, PlayerColor.Blue, UnitType.Peasant);
		Player left = Player(PlayerSide.Left, PlayerColor.Red, UnitType.Peasant);
		// Both sides computer-run, as StartGame sets them in the all-AI mode.
		right.playerController = left.playerController = PlayerController.Computer;
		var ready = new List<(SuperWeaponType, Player)>();
		Callback<SuperWeaponType, Player> onReady = (type, p) => ready.Add((type, p));
		Messenger<SuperWeaponType, Player>.AddListener("NotifySuperWeaponReadyToFire", onReady);
		SuperWeaponManager weapons = SuperWeaponManager.Current;

		weapons.PutAllOnCooldown();
		Assert.False(weapons.IsSuperWeaponReady(SuperWeaponType.Missile, PlayerSide.Right));
		// Ten frames, each a tenth of the missile cooldown plus 0.01 s, add up to the cooldown
		// plus 0.1 s. Example: a 30 s cooldown gives ten frames of 3.01 s, 30.1 s in all.
		EngineDriver.RunFrames(10, weapons.GetSuperWeaponMaxCooldown(SuperWeaponType.Missile) / 10f + 0.01f);
		Messenger<SuperWeaponType, Player>.RemoveListener("NotifySuperWeaponReadyToFire", onReady);

		Assert.True(weapons.IsSuperWeaponReady(SuperWeaponType.Missile, PlayerSide.Left));
		// The frost rain stays on cooldown after the same time.
		Assert.False(weapons.IsSuperWeaponReady(SuperWeaponType.FrostboltRain, PlayerSide.Left));
		// One ready message per side, left first then right.
		Assert.Equal(new[] { (SuperWeaponType.Missile, left), (SuperWeaponType.Missile, right) }, ready.ToArray());
	}

	[Fact]
	public void CannonTurnsToTheTargetFiresAndSwingsBack()
	{
		Level();
		Player player = Player(PlayerSide.Right, PlayerColor.Blue, UnitType.Peasant);
		// The cannon is a child of the missile tower and turns its own transform.
		CannonTurret cannon = Add<CannonTurret>("Cannon", player.missileTower.transform);
		cannon.player = player;
		cannon.turretCannonRotationTransform = cannon.transform;
		// One frame lets the cannon wake before it is aimed.
		EngineDriver.Frame();
		int fired = 0;

		// Aimed at a point (5, 0, 5) from the cannon; the callback counts the shots.
		cannon.AlignCannonTurret(cannon.transform.position + new Vector3(5f, 0f, 5f), 0f, () => fired++);
		EngineDriver.RunFrames(20);
		Assert.Equal(0, fired);
		// No shot after 20 frames and one after 80, with the yaw then at 315 degrees; after 240
		// more the yaw is back at 0 and there is still only one shot.
		EngineDriver.RunFrames(60);
		Assert.Equal(1, fired);
		Assert.Equal(315f, cannon.transform.localRotation.eulerAngles.y, 1);
		EngineDriver.RunFrames(240);

		Assert.Equal(1, fired);
		Assert.Equal(0f, cannon.transform.localRotation.eulerAngles.y, 1);
	}

	[Fact]
	public void FrostRainHurtsOnlyEnemyUnitsAroundTheAimPointAfterItsDelay()
	{
		Match();
		// The enemy footman stands on the aim point, the archer 4.5 away on z, and the blue
		// footman about 0.7 away.
		LivingUnit enemy = Spawn(left, new Vector3(-1f, 0f, 0f), UnitType.Footman)[0];
		LivingUnit far = Spawn(left, new Vector3(-1f, 0f, 4.5f), UnitType.Archer)[0];
		LivingUnit own = Spawn(right, new Vector3(-0.5f, 0f, -0.5f), UnitType.Footman)[0];
		foreach (LivingUnit unit in new[] { enemy, far, own })
		{
			unit.stateManager.GoToState<Idle>();
		}
		List<Player> fired = Listen<Player>("NotifyPlayerFiredMagic");

		// Fires at once, sends the fired message and puts the frost rain on cooldown.
		GameManager.Current.FireFrostboltRain(right, new Vector3(-1f, 0f, 0f));
		Assert.Equal(new[] { right }, fired);
		Assert.False(SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.FrostboltRain, PlayerSide.Right));
		// Nothing is hurt after 95 frames, because of the rain's delay.
		EngineDriver.RunFrames(95);
		Assert.Equal(enemy.MaxHealth, enemy.CurrentHealth);
		EngineDriver.RunFrames(120);

		// Two comets of 15-25 piercing each (the settings), each doubled on a crit: 30 to 100.
		Assert.InRange(enemy.MaxHealth - enemy.CurrentHealth, 30f, 100f);
		Assert.Equal(far.MaxHealth, far.CurrentHealth);
		Assert.Equal(own.MaxHealth, own.CurrentHealth);
		// One crater per comet.
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(Crater)).Length);
		EngineDriver.RunFrames(120);
		// After 120 more frames no MagicSuperWeapon remains.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(MagicSuperWeapon)));
		Assert.Empty(EngineDriver.Errors);
	}
}

/// <summary>Projectiles: the arc to the target and the clean-up at game end.</summary>
public class ProjectileTests : GameTest
{
	ProjectileManager manager;
	GameObject prefab;
	Transform target;

	void Setup()
	{
		// Only a ProjectileManager; no level or match is needed for arrows.
		manager = Add<ProjectileManager>("ProjectileManager");
		prefab = ArrowPrefab();
		target = new GameObject("Target").transform;
		// The target sits at (4, 0, 1).
		target.position = new Vector3(4f, 0f, 1f);
	}

	[Fact]
	public void ProjectileFliesToItsTargetAndIsPutAway()
	{
		Setup();
		// The two tests differ only in the last argument, 0.5 here and 5 in the clean-up test.
		manager.SpawnProjectileWithTrajectory(prefab, Vector3.zero, target, 1f, 0.5f);
		Projectile arrow = manager.GetComponentInChildren<Projectile>();
		EngineDriver.RunFrames(15);
		Assert.True(arrow.gameObject.activeSelf);
		// After 15 frames the arrow is in the air and between x = 0.5 and 3.5.
		Assert.InRange(arrow.transform.position.x, 0.5f, 3.5f);

		EngineDriver.RunFrames(30);

		Assert.False(arrow.gameObject.activeSelf);
		// After 30 more frames it is inactive, within 0.2 of the target on x and 0.1 on z.
		Assert.InRange(arrow.transform.position.x, 3.8f, 4f);
		Assert.InRange(arrow.transform.position.z, 0.9f, 1.1f);
	}

	[Fact]
	public void CleanupPutsAwayProjectilesInFlight()
	{
		Setup();
		manager.SpawnProjectileWithTrajectory(prefab, Vector3.zero, target, 1f, 5f);
		Projectile arrow = manager.GetComponentInChildren<Projectile>();
		EngineDriver.RunFrames(5);

		// The arrow has been flying for 5 frames; clean-up puts it away at once.
		manager.CleanupAllProjectiles();

		Assert.False(arrow.gameObject.activeSelf);
	}
}

/// <summary>Trees: juice drawn by harvesters and lock zones closing trees to a side.</summary>
public class TreeTests : GameTest
{
	[Fact]
	public void OneSidedLockZoneClosesTreesOnlyForThatSide()
	{
		GameObject zone = new GameObject("LockZone");
		// A thin box of 4 by 0.2 by 4 on the LockZones layer, at the same spot as the tree.
		zone.layer = LayerMask.NameToLayer("LockZones");
		zone.transform.position = new Vector3(0f, 0.5f, 0f);
		zone.AddComponent<BoxCollider>().size = new Vector3(4f, 0.2f, 4f);
		LockZone lockZone = zone.AddComponent<LockZone>();
		lockZone.lockedBy = new UnitBase[0];
		lockZone.lockedForSide = PlayerSide.Left;
		Resource tree = Tree(new Vector3(0f, 0.5f, 0f));
		// 70 frames pass before checking, so the tree and the zone have run their updates.
		EngineDriver.RunFrames(70);

		Assert.False(tree.CanPlayerSideUseResources(PlayerSide.Left));
		Assert.True(tree.CanPlayerSideUseResources(PlayerSide.Right));
		// Asking again gives the same answer, so the check itself does not change the lock.
		Assert.False(tree.CanPlayerSideUseResources(PlayerSide.Left));
	}
}

/// <summary>The match run by the level's own GameManager: set-up, income, pause and the game-over
/// chain into the GameOver scene.</summary>
public class MatchTests : GameTest
{
	static readonly UnitType[] Roster = { UnitType.Peasant, UnitType.Footman, UnitType.Archer };

	/// <summary>A peasant chops the tree and brings its load home (the settings' carry cap, 3).</summary>
	float Harvest()
	{
		Tree(new Vector3(2f, 0f, 0f), 100f).Show();
		Spawn(right, new Vector3(3f, 0f, 0f), UnitType.Peasant);
		// The wallet is emptied after the peasant is paid for, so later wallet changes come from
		// the match.
		right.AddRemovePlayerResources(-right.Resources);
		List<HarvestUnit> returned = Listen<HarvestUnit>("NotifyHarvestUnitReturnedToBase");
		RunUntil(() => returned.Count > 0);
		return returned[0].ResourceCurrentCarryAmount;
	}

	[Fact]
	public void MatchSetsUpBothRostersTheHudAndTheAiOpponent()
	{
		LevelMatch(global::Level.Level3, Roster);

		// Right first, then left, in PlayerManager's list.
		Assert.Equal(new[] { right, left }, PlayerManager.Current.GetAllPlayers());
		Assert.Equal(Roster, right.SelectedUnits.ConvertAll(u => u.unitType));
		Assert.Equal(Roster, left.SelectedUnits.ConvertAll(u => u.unitType));
		// Single player: right is human, left the computer.
		Assert.Equal((PlayerController.Human, PlayerController.Computer), (right.playerController, left.playerController));
		AIBrain brain = Assert.Single((AIBrain[])UnityEngine.Object.FindObjectsOfType(typeof(AIBrain)));
		Assert.Same(left, brain.playerControlledByAI);
		HudActionButton[] buttons = right.PlayerHudManager.unitMenuBar.unitButtons;
		// The active unit buttons match the roster in order; the first, the peasant's, shows cost
		// 4.
		Assert.Equal(Roster, Array.ConvertAll(Array.FindAll(buttons, b => b.gameObject.activeSelf), b => b.buttonUnitType));
		Assert.Equal("4", buttons[0].costLabel.Text);
		// The start wallet is compared to 0 decimals.
		Assert.Equal(CRGameSettingsManager.Current.GetActiveGameSettings().GetPlayerStartResources(), right.Resources, 0);
		Assert.False(GameManager.Current.pauseButton.IsHidden());
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void HarvestedLoadIsPaidIntoThePlayersWallet()
	{
		LevelMatch(global::Level.Level3, Roster);
		var wallet = new List<float>();
		// Only updates for the right player are recorded.
		Callback<Player> onUpdate = p => { if (p == right) wallet.Add(p.Resources); };
		Messenger<Player>.AddListener("NotifyPlayerResourcesUpdated", onUpdate);

		float load = Harvest();
		Messenger<Player>.RemoveListener("NotifyPlayerResourcesUpdated", onUpdate);

		// The wallet rises by the load once (the regen adds 1 at a time).
		Assert.Equal(3f, load);
		var steps = new List<float>();
		// Differences between consecutive wallet values, so each step of income can be seen.
		for (int i = 1; i < wallet.Count; i++)
		{
			steps.Add(wallet[i] - wallet[i - 1]);
		}
		// Exactly one step equals the load, so the load is paid once.
		Assert.Single(steps, load);
	}

	[Fact]
	public void DestroyedEnemyBaseEndsTheMatchWithScoreAndGemsCreditedAndTheGameOverScene()
	{
		LevelMatch(global::Level.Level3, Roster);
		CastleRaidPlayerProfile profile = AppManager.Current.currentPlayerProfile;
		int gold = profile.GoldBars;
		// A harvest first, so the winner has gathered resources that count toward the gems.
		float load = Harvest();
		List<BuildingUnit> destroyed = Listen<BuildingUnit>("NotifyBuildingDestroyed");

		// 5000 piercing destroys the left home base.
		left.homeBase.Damage(0f, 5000f, false, null, null);
		RunUntil(() => destroyed.Count > 0);
		// The destroyed message comes before the GameOver request, so there is a delay between
		// them.
		Assert.NotEqual("GameOver", EngineDriver.LastRequestedScene);
		RunUntil(() => EngineDriver.LastRequestedScene == "GameOver");

		GameSessionResult result = AppManager.Current.lastGameSessionResult;
		CRGameSettings settings = CRGameSettingsManager.Current.GetActiveGameSettings();
		Assert.Equal(PlayerSide.Right, result.winningPlayerSide);
		Assert.True(result.matchDuration > 0f);
		// The score is worked out for Casual, Level3, the match's duration and 0.
		Assert.Equal(settings.GetCalculatedScoreFromParameters(DifficultyMode.Casual, global::Level.Level3, result.matchDuration, 0), result.matchScore);
		// The harvest part of the gems is the winner's gathered resources.
		Assert.Equal(settings.GetCalculatedDiamondGainFromParameters(global::Level.Level3, DifficultyMode.Casual, PlayerSide.Right, 0, (int)load), result.gemsEarned);
		// The gems are added to the profile's gold bars.
		Assert.Equal(gold + result.gemsEarned, profile.GoldBars);
		Assert.True(profile.GetIfLevelHasBeenBeaten(global::Level.Level3));
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void EscapePausesTheMatchAndResumesIt()
	{
		LevelMatch(global::Level.Level3, Roster);
		// A speed of 2, so the check after resuming shows the old time scale is restored, not 1.
		Time.timeScale = 2f;

		// The key is up for one frame and then cleared, so it counts as a single press.
		Input.keysUp.Add(KeyCode.Escape);
		EngineDriver.Frame();
		Input.keysUp.Clear();
		// The match clock is read right after pausing.
		float clocked = RegisterStatManager.Current.GetMatchStopWatchTimeSinceStart();
		EngineDriver.RunFrames(60);
		Assert.True(GameManager.Current.GamePaused);
		Assert.Equal(0f, Time.timeScale);
		// The pause manager sits at z = 0 while paused and at z = 30 after resuming.
		Assert.Equal(0f, GameManager.Current.pauseManager.position.z);

		// The message resumes the match as the pause menu's button does.
		Messenger.Invoke("RequestToggleGamePause");
		Assert.False(GameManager.Current.GamePaused);
		Assert.Equal(2f, Time.timeScale);
		Assert.Equal(30f, GameManager.Current.pauseManager.position.z);
		// The paused second is left out of the match time.
		Assert.InRange(RegisterStatManager.Current.GetMatchStopWatchTimeSinceStart(), clocked, clocked + 0.05f);
	}

	[Fact]
	public void EndingFromThePauseMenuIsAnAbortWithNoReward()
	{
		LevelMatch(global::Level.Level3, Roster);
		int gold = AppManager.Current.currentPlayerProfile.GoldBars;
		// Escape pauses first, so the match is ended from the pause menu.
		Input.keysUp.Add(KeyCode.Escape);
		EngineDriver.Frame();
		Input.keysUp.Clear();

		// No winner, no score, no gems, gold and beaten state unchanged, and the time scale back
		// at 1.
		GameManager.Current.GoToEndGame();
		RunUntil(() => EngineDriver.LastRequestedScene == "GameOver");

		GameSessionResult result = AppManager.Current.lastGameSessionResult;
		Assert.Equal(PlayerSide.None, result.winningPlayerSide);
		Assert.Equal((0, 0), (result.matchScore, result.gemsEarned));
		Assert.Equal(gold, AppManager.Current.currentPlayerProfile.GoldBars);
		Assert.False(AppManager.Current.currentPlayerProfile.GetIfLevelHasBeenBeaten(global::Level.Level3));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TreesGrownDuringTheLoadoutGoWhenTheMatchStartsAfresh()
	{
		LevelScene(GameSessionMode.SinglePlayer, global::Level.Level3, Roster);
		// A zone of 3 by 0.1 by 3 is added under the ResourceSpawnZoneGroups object found by name,
		// before the match starts.
		ResourceSpawnZoneGroup zone = Add<ResourceSpawnZoneGroup>("Forest", GameObject.Find("ResourceSpawnZoneGroups").transform);
		zone.spawnZones = new[] { Add<BoxCollider>("Zone", zone.transform) };
		zone.spawnZones[0].size = new Vector3(3f, 0.1f, 3f);
		// The empty group array from LevelSceneParts is replaced, so the match grows trees in this
		// zone.
		GameObject.Find("ResourceSpawnZoneGroups").GetComponent<ResourceSpawnZoneGroups>().spawnZoneGroups = new[] { zone };
		// Every Resource object in the world.
		Func<List<Resource>> standing = () => new List<Resource>((Resource[])UnityEngine.Object.FindObjectsOfType(typeof(Resource)));
		RunToStart();
		// Trees stand once the match has started.
		Assert.NotEmpty(standing());

		// 50 frames into the match.
		EngineDriver.RunFrames(50);

		// Every tree left standing is one the harvesters can find; at the start only new ones grow.
		Assert.Equal(standing().Count, ResourceManager.Current.GetAllResources(PlayerSide.Both).Count);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void SpikeTrapsRiseAfterTheirDelayAndHurtOnlyUnitsOnThem()
	{
		LevelScene(GameSessionMode.SinglePlayer, global::Level.Level3, Roster);
		GameObject traps = new GameObject("SpikeTraps");
		// The group is built inactive, so it wakes with its trap set.
		traps.SetActive(false);
		SpiketrapGroup group = traps.AddComponent<SpiketrapGroup>();
		Spiketrap trap = Add<Spiketrap>("Spiketrap", traps.transform);
		trap.transform.position = new Vector3(0f, 0f, 2f);
		trap.spikeTrapSprite = Add<PackedSprite>("Sprite", trap.transform);
		// A 1 by 1 trap sprite.
		trap.spikeTrapSprite.width = trap.spikeTrapSprite.height = 1f;
		trap.spikes = new[] { new Spike { spike = Add<PackedSprite>("Spike", trap.transform) } };
		trap.smokeParticleSystem = Add<ParticleSystem>("Smoke", trap.transform);
		// Spikes sit 0.3 lower on z while down.
		trap.spikesDownOffsetZ = -0.3f;
		group.spiketrapsInGroup = new List<Spiketrap> { trap };
		traps.SetActive(true);
		RunToStart();
		// One enemy stands on the trap at (0, 0, 2), the other unit 4 away at (0, 0, -2), both
		// held idle.
		LivingUnit onTrap = Spawn(left, new Vector3(0f, 0f, 2f), UnitType.Footman)[0];
		LivingUnit beside = Spawn(right, new Vector3(0f, 0f, -2f), UnitType.Footman)[0];
		onTrap.stateManager.GoToState<Idle>();
		beside.stateManager.GoToState<Idle>();
		EngineDriver.RunFrames(60);
		// The spikes are not up after 60 frames.
		Assert.False(trap.SpikesUp);

		RunUntil(() => trap.SpikesUp);

		// The unit on the trap loses exactly the group's spike damage; the other keeps full
		// health.
		Assert.Equal(onTrap.MaxHealth - group.spikeDamage, onTrap.CurrentHealth);
		Assert.Equal(beside.MaxHealth, beside.CurrentHealth);
		// The spikes go down again.
		RunUntil(() => !trap.SpikesUp);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void RegenPaysBothSidesWithTheComputerScaledByItsDifficultysStepFactors()
	{
		CRGameSettings settings = CRGameSettingsManager.Current.GetActiveGameSettings();
		LevelDifficultySetting difficulty = settings.GetLevelDifficultySettingForLevelAndDifficulty(global::Level.Level3, DifficultyMode.Casual);
		// The step modifiers are set on the settings object before the match, so the match reads
		// these values.
		difficulty.resourceRegenModifierStep1 = 2f;
		difficulty.resourceRegenModifierStep2 = 3f;
		LevelMatch(global::Level.Level3, Roster);
		float amount = settings.GetResourceRegenAmount(global::Level.Level3);
		// Empties both wallets, waits for the next payment to right and returns both wallets.
		Func<(float, float)> nextTick = () =>
		{
			right.AddRemovePlayerResources(-right.Resources);
			left.AddRemovePlayerResources(-left.Resources);
			RunUntil(() => right.Resources > 0f);
			return (right.Resources, left.Resources);
		};

		// The human gets the plain amount and the computer twice it in step 1.
		Assert.Equal((amount, amount * 2f), nextTick());
		// Frames of one second until the step 2 time has passed.
		EngineDriver.RunFrames((int)settings.GetTimeBeforeStep2ResourceGenModifierInSeconds(), 1f);

		// In step 2 the computer gets three times the amount.
		Assert.Equal((amount, amount * 3f), nextTick());
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void PrespawnerWarmsThePoolsWithTheRostersUnitsThenGoes()
	{
		LevelScene(GameSessionMode.SinglePlayer, global::Level.Level3, Roster);
		CastleRaidObjectPoolPrespawner prespawner = Add<CastleRaidObjectPoolPrespawner>("ObjectPoolPrespawner");
		// The arrow is taken from the archer prefab, so the pool it warms is the one archers use.
		GameObject arrow = UnitManager.Current.GetPrefabForUnitType(UnitType.Archer).GetComponent<LivingUnit>().fireProjectile;
		// Three arrows besides the roster units.
		prespawner.objectsToPrespawn = new[] { new ObjectPoolPrespawnItem { obj = arrow, numberOfItemsToSpawn = 3 } };
		prespawner.prespawnSelectedUnits = true;
		RunToStart();
		Func<string, ObjectPool> pool = name => GameObject.Find("ObjectPool " + name).GetComponent<ObjectPool>();

		// Each roster's units up to their caps (footman 10, peasant 8), on both sides.
		Assert.True(prespawner == null);
		// Footman cap 10 × 2 sides = 20, peasant cap 8 × 2 = 16, plus the 3 arrows.
		Assert.Equal((20, 16, 3), (pool("Footman").Count, pool("Peasant").Count, pool("Arrow").Count));
		// A footman trained now is one of the warmed copies.
		Spawn(right, new Vector3(3f, 0f, 0f), UnitType.Footman);
		// Training one footman takes one of the 20, leaving 19.
		Assert.Equal(19, pool("Footman").Count);
		Assert.Empty(EngineDriver.Errors);
	}
}

/// <summary>The dragon of the later levels: started by the level's GameManager where the level
/// settings enable it.</summary>
public class DragonTests : GameTest
{
	[Fact]
	public void DragonWaitsThenWarnsThenFliesAcrossBombingTheUnitsBelowIt()
	{
		// Level5 with peasants and footmen.
		LevelMatch(global::Level.Level5, UnitType.Peasant, UnitType.Footman);
		Dragon dragon = (Dragon)UnityEngine.Object.FindObjectOfType(typeof(Dragon));
		// A warning counts once any playing AudioSource has a clip named DragonWarning.
		Func<bool> warned = () => Array.Exists((AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)), s => s.isPlaying && s.clip.name == "DragonWarning");
		Assert.False(((DragonWarningSign)UnityEngine.Object.FindObjectOfType(typeof(DragonWarningSign))).sprite.IsHidden());
		float start = Time.time;
		// Half-second frames until the warning or 401 seconds.
		while (!warned() && Time.time < start + 401f)
		{
			EngineDriver.Frame(0.5f);
		}

		// The level settings' wait: 90 to 400 s.
		Assert.InRange(Time.time - start, 90f, 401f);
		// One enemy at x = -1.8, z = 0 under the path, and one blue footman at x = 1.8, z = 3,
		// beside it; both held idle.
		LivingUnit below = Spawn(left, new Vector3(-1.8f, 0f, 0f), UnitType.Footman)[0];
		LivingUnit aside = Spawn(right, new Vector3(1.8f, 0f, 3f), UnitType.Footman)[0];
		below.stateManager.GoToState<Idle>();
		aside.stateManager.GoToState<Idle>();
		// After 50 frames nothing is hurt yet.
		EngineDriver.RunFrames(50);
		Assert.Equal(below.MaxHealth, below.CurrentHealth);
		EngineDriver.RunFrames(210);

		// One explosion of 20-40 piercing (the level settings) under the path at x = +-1.8.
		Assert.InRange(below.MaxHealth - below.CurrentHealth, 20f, 40f);
		Assert.Equal(aside.MaxHealth, aside.CurrentHealth);
		// The dragon's sprite ends at the path's end, |x| = 9.
		Assert.Equal(9f, Mathf.Abs(dragon.dragonSprite.position.x), 0);
		Assert.Empty(EngineDriver.Errors);
	}
}

/// <summary>The other ends of a single-player match: a failed challenge, a restart from the pause
/// menu, the first clear of a level that unlocks a unit and the debug menu's win.</summary>
public class MatchEndTests : GameTest
{
	static readonly UnitType[] Roster = { UnitType.Peasant, UnitType.Footman, UnitType.Archer };

	[Fact]
	public void TimeChallengeRunOutLosesTheMatchForThePlayer()
	{
		// The challenge is set before the match, so the set-up reads it.
		AppManager.Current.currentLevelChallenge = ChallengeMode.TimeChallenge;
		LevelMatch(global::Level.Level2, Roster);
		// An idle footman and a queued peasant, to see both cleared when the time runs out.
		LivingUnit footman = Spawn(right, new Vector3(3f, 0f, 0f), UnitType.Footman)[0];
		footman.stateManager.GoToState<Idle>();
		Assert.True(GameManager.Current.AddUnitToSpawnQueue(right, UnitType.Peasant));
		float limit = CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelSettingForLevel(global::Level.Level2).timeChallengeTimeLimit;
		// Frames of one second up to 2 seconds before the limit: the home base still stands.
		EngineDriver.RunFrames((int)limit - 2, 1f);
		Assert.False(right.homeBase.IsKilled);

		// Three more seconds pass the limit: the base and the footman are killed and the queue is
		// empty.
		EngineDriver.RunFrames(3, 1f);
		Assert.True(right.homeBase.IsKilled);
		Assert.True(footman.IsKilled);
		Assert.Equal(0, UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(right));
		RunUntil(() => EngineDriver.LastRequestedScene == "GameOver");

		GameSessionResult result = AppManager.Current.lastGameSessionResult;
		Assert.Equal(PlayerSide.Left, result.winningPlayerSide);
		// The challenge is marked not completed, and the score is 0.
		Assert.Equal((ChallengeMode.TimeChallenge, false, 0), (result.challengeMode, result.challengeModeCompleted, result.matchScore));
		Assert.False(AppManager.Current.currentPlayerProfile.GetIfLevelHasBeenBeaten(global::Level.Level2));
	}

	[Fact]
	public void RestartFromThePauseMenuClearsTheFieldAndLoadsTheLevelAgain()
	{
		LevelMatch(global::Level.Level3, Roster);
		// One footman per side on the field.
		List<LivingUnit> units = Spawn(right, new Vector3(3f, 0f, 0f), UnitType.Footman);
		units.AddRange(Spawn(left, new Vector3(-3f, 0f, 0f), UnitType.Footman));
		Input.keysUp.Add(KeyCode.Escape);
		EngineDriver.Frame();
		Input.keysUp.Clear();

		// Restarting from the paused match.
		GameManager.Current.RestartGame();

		// The time scale is back at 1 and both footmen are inactive.
		Assert.Equal(1f, Time.timeScale);
		Assert.All(units, u => Assert.False(u.gameObject.activeSelf));
		Assert.Equal(0, UnitManager.Current.GetAmountOfUnitsForPlayer(right) + UnitManager.Current.GetAmountOfUnitsForPlayer(left));
		// The level is requested again and loaded in the next frame, with no session result kept.
		Assert.Equal("Level3", EngineDriver.LastRequestedScene);
		EngineDriver.Frame();
		Assert.Equal("Level3", Application.loadedLevelName);
		Assert.Null(AppManager.Current.lastGameSessionResult);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void FirstClearOfAnUnlockingLevelShowsTheUnlockedUnitBeforeTheResults()
	{
		LevelMatch(global::Level.Level2, Roster);
		// The rogue is locked by Level2, so clearing it is the first clear that unlocks a unit.
		UnitTypeInfo rogue = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(UnitType.Rogue);
		Assert.Equal(global::Level.Level2, rogue.lockedByLevel);

		left.homeBase.Damage(0f, 5000f, false, null, null);
		// Waits for the unit card, then 60 frames for it to fill in.
		RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(UnitInfoCard)) != null);
		EngineDriver.RunFrames(60);
		UnitInfoCard card = (UnitInfoCard)UnityEngine.Object.FindObjectOfType(typeof(UnitInfoCard));
		Assert.Equal(rogue.GetUnitShortDescription(), card.unitDescription.Text);
		// No GameOver yet while the card shows.
		Assert.NotEqual("GameOver", EngineDriver.LastRequestedScene);
		// Mouse button 0 down for one frame taps to continue.
		Input.mouseButtonsDown.Add(0);
		EngineDriver.Frame();
		Input.mouseButtonsDown.Clear();

		RunUntil(() => EngineDriver.LastRequestedScene == "GameOver");
		// The chapter is recorded as played and the level as beaten.
		Assert.True(TutorialManager.Current.HasPlayedChapter(TutorialChapterType.UnitUnlocked));
		Assert.True(AppManager.Current.currentPlayerProfile.GetIfLevelHasBeenBeaten(global::Level.Level2));
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void DebugMenusWinLeftEndsTheMatchWithTheLeftSideWinning()
	{
		LevelMatch(global::Level.Level3, Roster);
		SceneParts.OpenDebugMenu();

		// Clicks the debug menu's GUI button labelled "Win left".
		EngineDriver.ClickGui("Win left");
		RunUntil(() => EngineDriver.LastRequestedScene == "GameOver");

		Assert.Equal(PlayerSide.Left, AppManager.Current.lastGameSessionResult.winningPlayerSide);
		Assert.Empty(EngineDriver.Errors);
	}
}

/// <summary>A two-player match on one device with the options from the multiplayer menu.</summary>
public class MultiplayerMatchTests : GameTest
{
	static void Options(params (MultiPlayerOptionsEnums option, int value)[] values)
	{
		// Each option is set in MultiPlayerOptionsManager before the match, which reads them when
		// set up.
		foreach (var (option, value) in values)
		{
			MultiPlayerOptionsManager.Current.SetOptionValue(option, value);
		}
	}

	[Fact]
	public void OptionsSetHandicapUnitAndMoneyLimitsSpeedAndWeaponsUntilTheMatchStops()
	{
		// Left handicap 2, unit limit 0, money limit 1, speed 2 and super weapons off.
		Options((MultiPlayerOptionsEnums.LeftPlayerHandicap, 2), (MultiPlayerOptionsEnums.UnitLimit, 0), (MultiPlayerOptionsEnums.MoneyLimit, 1),
			(MultiPlayerOptionsEnums.GameSpeed, 2), (MultiPlayerOptionsEnums.UseSuperWeapons, 0));
		LevelMatch(GameSessionMode.MultiPlayer, global::Level.Level3, UnitType.Peasant, UnitType.Footman);

		Assert.Equal((PlayerController.Human, PlayerController.Human), (right.playerController, left.playerController));
		// Speed option 2 gives a time scale of 2.
		Assert.Equal(2f, Time.timeScale);
		// Unit limit 0 lifts the footman cap to 9999.
		Assert.Equal(9999, UnitManager.Current.GetUnitCap(UnitType.Footman));
		// Money limit 1 lifts the wallet cap to int.MaxValue.
		Assert.Equal(int.MaxValue, left.MaxResources);
		// With super weapons off, the magic tower button is locked.
		Assert.True(left.PlayerHudManager.superWeaponMenuBar.magicTowerButton.IsLocked);
		LivingUnit weak = Spawn(left, new Vector3(-3f, 0f, 0f), UnitType.Footman)[0];
		LivingUnit full = Spawn(right, new Vector3(3f, 0f, 0f), UnitType.Footman)[0];
		// Handicap 2 halves the left footman's max health, and it starts full.
		Assert.Equal(full.MaxHealth / 2f, weak.MaxHealth);
		Assert.Equal(weak.MaxHealth, weak.CurrentHealth);

		// Restarting resets the time scale to 1 and the footman cap to 10.
		GameManager.Current.RestartGame();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(10, UnitManager.Current.GetUnitCap(UnitType.Footman));
	}

	[Fact]
	public void SuddenDeathOptionShakesEveryBuildingDownAtItsTime()
	{
		// Sudden death on, dragon and chests off, so nothing else hurts the buildings.
		Options((MultiPlayerOptionsEnums.UseSuddenDeath, 1), (MultiPlayerOptionsEnums.UseDragon, 0), (MultiPlayerOptionsEnums.UseChests, 0));
		LevelMatch(GameSessionMode.MultiPlayer, global::Level.Level3, UnitType.Peasant, UnitType.Footman);
		CRGameSettings settings = CRGameSettingsManager.Current.GetActiveGameSettings();
		SuddenDeath banner = GameManager.Current.suddenDeath;
		// One second before sudden death: full health and no banner.
		EngineDriver.RunFrames((int)settings.GetTimeBeforeSuddenDeathInSeconds() - 1, 1f);
		Assert.Equal(right.homeBase.MaxHealth, right.homeBase.CurrentHealth);
		Assert.True(banner.bannerFront.IsHidden());

		// The banner shows after 120 frames and is gone after 300 more.
		EngineDriver.RunFrames(120);
		Assert.False(banner.bannerFront.IsHidden());
		EngineDriver.RunFrames(300);

		Assert.True(banner.bannerFront.IsHidden());
		foreach (Player player in new[] { right, left })
		{
			// Each building ends at its maximum times the end share, to 2 decimals.
			Assert.Equal(player.homeBase.MaxHealth * settings.GetSuddenDeathEndPercentage(), player.homeBase.CurrentHealth, 2);
			Assert.Equal(player.missileTower.MaxHealth * settings.GetSuddenDeathEndPercentage(), player.missileTower.CurrentHealth, 2);
		}
		Assert.Empty(EngineDriver.Errors);
	}
}

/// <summary>Chest effects, applied by the level's GameManager when a unit picks up a chest.</summary>
public class ChestEffectTests : GameTest
{
	ChestUnit chest;
	LivingUnit finder;

	/// <summary>A Level3 match in which a chest of the kind lands beside a blue footman.</summary>
	void Landed(ChestType type)
	{
		LevelMatch(global::Level.Level3, UnitType.Peasant, UnitType.Footman);
		chest = DropChest(new Vector3(1f, 0f, 1f), type);
		finder = Spawn(right, new Vector3(2.5f, 0f, 1f), UnitType.Footman)[0];
		finder.stateManager.GoToState<Idle>();
		EngineDriver.RunFrames(200);
	}

	void PickUp()
	{
		// The footman searches until the chest is killed.
		finder.stateManager.GoToState<LookingForPOI>();
		RunUntil(() => chest.IsKilled);
	}

	[Fact]
	public void GoldChestPaysTwentyIntoTheFindersWallet()
	{
		Landed(ChestType.Gold);
		// The wallet is emptied, so each recorded step is a change from a known value.
		right.AddRemovePlayerResources(-right.Resources);
		var steps = new List<float>();
		float last = 0f;
		// Each update records its difference from the previous value.
		Callback<Player> onUpdate = p => { if (p == right) { steps.Add(p.Resources - last); last = p.Resources; } };
		Messenger<Player>.AddListener("NotifyPlayerResourcesUpdated", onUpdate);

		PickUp();
		Messenger<Player>.RemoveListener("NotifyPlayerResourcesUpdated", onUpdate);

		// One step of 20 among the regen's steps of 1.
		Assert.Single(steps, 20f);
		// The finder's chest effect holds a particle system.
		Assert.NotNull(finder.unitChestEffect.GetComponentInChildren<ParticleSystem>());
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void EnrageChestHalvesTheFindersAttackCooldownAndTintsIt()
	{
		Landed(ChestType.Enraged);
		// The cooldown before pickup.
		float cooldown = finder.AttackCooldown;

		PickUp();

		// Halved, and the sprite is tinted to 0.8, 0.5, 0.5 with its alpha kept.
		Assert.Equal(cooldown / 2f, finder.AttackCooldown);
		Assert.Equal(new Color(0.8f, 0.5f, 0.5f, finder.unitSprite.Color.a), finder.unitSprite.Color);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void StealthChestHidesTheFinderUntilItStrikesWithACritThenHidesItAgainAfterTheCooldown()
	{
		Landed(ChestType.Stealth);
		// Stealth keeps the speed.
		float speed = finder.GetComponent<NavMeshAgent>().speed;
		PickUp();
		// An enemy's search 1.5 away (past the stealth detect range of 1) misses it.
		Func<LivingUnit> seen = () => FindPOIUtility.FindClosestOrHighestPriorityAliveEnemy(left, finder.GetCenterPosition() + new Vector3(-1.5f, 0f, 0f), 2f, null, null);
		Assert.True(finder.StealthActive);
		Assert.Equal(speed, finder.GetComponent<NavMeshAgent>().speed);
		Assert.Null(seen());

		// A peasant placed 1.5 to the left, held idle, where the finder strikes it.
		LivingUnit peasant = Spawn(left, finder.transform.position + new Vector3(-1.5f, 0f, 0f), UnitType.Peasant)[0];
		peasant.stateManager.GoToState<Idle>();
		RunUntil(() => peasant.CurrentHealth < peasant.MaxHealth);
		// The first blow from stealth is a crit: 6-10 doubled.
		Assert.InRange(peasant.MaxHealth - peasant.CurrentHealth, 12f, 20f);
		// After the strike, stealth is off and the same search finds the finder.
		Assert.False(finder.StealthActive);
		Assert.Same(finder, seen());
		RunUntil(() => peasant.IsKilled);
		float killed = Time.time;

		// Stealth comes back 0.5 to 2.1 seconds after the kill.
		RunUntil(() => finder.StealthActive);
		Assert.InRange(Time.time - killed, 0.5f, 2.1f);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void CloneChestSpawnsASecondUnitOfTheFindersKindBesideIt()
	{
		Landed(ChestType.Clone);

		PickUp();

		// Two right units: the finder and, after it, the clone.
		List<LivingUnit> units = UnitManager.Current.GetSpawnedUnitsForPlayer(right);
		Assert.Equal(2, units.Count);
		LivingUnit clone = units[1];
		// The clone is a footman in the finder's group, within 0.5 of it.
		Assert.Equal((UnitType.Footman, finder.unitGroupId), (clone.unitType, clone.unitGroupId));
		Assert.True(Vector3.Distance(clone.transform.position, finder.transform.position) < 0.5f);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void BoomChestBlastsEveryUnitAroundItIncludingTheFinder()
	{
		Landed(ChestType.Boom);
		// One footman 1 from the chest and a peasant 3.5 away, both held idle.
		LivingUnit near = Spawn(right, new Vector3(1f, 0f, 2f), UnitType.Footman)[0];
		LivingUnit far = Spawn(right, new Vector3(1f, 0f, 4.5f), UnitType.Peasant)[0];
		near.stateManager.GoToState<Idle>();
		far.stateManager.GoToState<Idle>();

		PickUp();

		// The settings' chest boom: 30-50 piercing, no crit, within 1.5.
		Assert.InRange(finder.MaxHealth - finder.CurrentHealth, 30f, 50f);
		// The near footman is hit like the finder; the far peasant keeps full health.
		Assert.InRange(near.MaxHealth - near.CurrentHealth, 30f, 50f);
		Assert.Equal(far.MaxHealth, far.CurrentHealth);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(Explosion)));
		Assert.Empty(EngineDriver.Errors);
	}
}

/// <summary>The level's own units, set up by the GameManager at the start of the match:
/// barricades, turrets and the home-base gates.</summary>
public class LevelUnitTests : GameTest
{
	static readonly UnitType[] Roster = { UnitType.Peasant, UnitType.Footman, UnitType.Archer };

	/// <summary>A barricade as the level holds it: its settings and obstacle on the parent, the
	/// unit on the Barricades layer with its sprites and one attack zone.</summary>
	static BarricadeUnit Barricade(Vector3 at, PlayerSide owner)
	{
		// Built inactive so that it wakes with its settings and obstacle set; the settings live on
		// the root.
		GameObject root = new GameObject("Barricades");
		root.SetActive(false);
		root.transform.position = at;
		BarricadeSettings settings = root.AddComponent<BarricadeSettings>();
		settings.ownedByPlayerSide = owner;
		settings.obstacleType = ObstacleTypes.Barricade1;
		settings.shouldBeFoundInStraightDirection = true;
		settings.barricadeObstacle = Add<Obstacle>("Obstacle", root.transform);
		settings.barricadeObstacle.obstacleTypeCategory = ObstacleTypeCategory.Barricade;
		BarricadeUnit barricade = Add<BarricadeUnit>("Barricade", root.transform);
		barricade.gameObject.layer = LayerMask.NameToLayer("Barricades");
		// A 0.3 by 1 by 2 collider on the Barricades layer.
		barricade.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 1f, 2f);
		barricade.unitType = UnitType.SmallBarricade;
		barricade.unitTypeCategory = UnitTypeCategory.BarricadeUnit;
		barricade.barricadeHorizontalSprite = Add<PackedSprite>("Horizontal", barricade.transform);
		barricade.barricadeVerticalSprite = Add<PackedSprite>("Vertical", barricade.transform);
		barricade.barricadeHorizontalDestroyedSprite = Add<PackedSprite>("HorizontalDestroyed", barricade.transform);
		barricade.barricadeVerticalDestroyedSprite = Add<PackedSprite>("VerticalDestroyed", barricade.transform);
		barricade.depthCalculationPositionHorizontal = barricade.depthCalculationPositionVertical = barricade.transform;
		barricade.attackZonesHolder = Point("AttackZones", barricade.transform);
		// The single attack zone sits under its own holder.
		barricade.attackZones = new[] { Add<AttackZone>("Zone", barricade.attackZonesHolder) };
		barricade.centerPosition = barricade.healthBarPosition = barricade.transform;
		root.SetActive(true);
		return barricade;
	}

	/// <summary>An arrow turret as the level holds it: settings, sprites, arrow, explosion, one
	/// attack zone and its body on the Turrets layer.</summary>
	static TurretUnit Turret(Vector3 at, PlayerSide owner)
	{
		GameObject g = new GameObject("Turret");
		// Built inactive like the barricade, and activated last.
		g.SetActive(false);
		g.transform.position = at;
		TurretUnit turret = g.AddComponent<TurretUnit>();
		turret.turretSettings = g.AddComponent<TurretSettings>();
		turret.turretSettings.ownedByPlayerSide = owner;
		turret.unitType = UnitType.ArrowTurret;
		turret.unitTypeCategory = UnitTypeCategory.TurretUnit;
		turret.turretSprite = Add<PackedSprite>("Sprite", g.transform);
		turret.turretTopSprite = Add<PackedSprite>("Top", g.transform);
		turret.fireProjectilePrefab = ArrowPrefab();
		turret.depthCalculationPoint = turret.turretBody = turret.centerPosition = turret.healthBarPosition = g.transform;
		turret.buildingExplosion = Add<BuildingExplosion>("Explosion", g.transform);
		turret.buildingExplosion.explosionPositions = new Transform[0];
		turret.attackZones = turret.rangedAttackZones = new[] { Add<AttackZone>("Zone", g.transform) };
		// The body child on the Turrets layer carries the collider and a UnitReference back to the
		// turret.
		GameObject body = Point("Body", g.transform).gameObject;
		body.layer = LayerMask.NameToLayer("Turrets");
		body.AddComponent<SphereCollider>().radius = 0.2f;
		body.AddComponent<UnitReference>().unit = turret;
		g.SetActive(true);
		return turret;
	}

	static HomebaseGateUnit Gate(PlayerSide owner, ObstacleTypes type)
	{
		// A gate on a new active object, with its obstacle on the same object.
		HomebaseGateUnit gate = Add<HomebaseGateUnit>("Gate " + owner);
		gate.ownedByPlayerSide = owner;
		gate.obstacleType = type;
		gate.homebaseObstacle = gate.gameObject.AddComponent<Obstacle>();
		return gate;
	}

	[Fact]
	public void FootmanBreaksTheEnemyBarricadeInItsWayWhichThenStopsBlocking()
	{
		LevelScene(GameSessionMode.SinglePlayer, global::Level.Level3, Roster);
		// A left barricade at the origin, built before RunToStart so the match set-up takes it in.
		BarricadeUnit barricade = Barricade(Vector3.zero, PlayerSide.Left);
		RunToStart();
		Obstacle obstacle = barricade.barricadeObstacle;
		// It starts at the settings' maximum barricade health, owned by the left player, with its
		// obstacle on and registered.
		Assert.Equal(CRGameSettingsManager.Current.GetActiveGameSettings().gamePlayerSettings.maxBarricadeHealth, barricade.CurrentHealth);
		Assert.Same(left, barricade.ownedByPlayer);
		Assert.Equal((ObstacleTypes.Barricade1, true), (obstacle.obstacleType, obstacle.TurnedOn));
		Assert.Contains(obstacle, ObstacleManager.Current.obstacles);
		LivingUnit footman = Spawn(right, new Vector3(2.5f, 0f, 0f), UnitType.Footman)[0];

		// The footman at 2.5 walks left and targets the barricade in its way.
		RunUntil(() => footman.targetUnit == barricade);
		Assert.True(footman.stateManager.IsInState<AttackingEnemy>());
		// Up to 60 batches of 60 frames, stopping once the barricade dies.
		for (int i = 0; i < 60 && !barricade.IsKilled; i++)
		{
			EngineDriver.RunFrames(60);
		}

		Assert.True(barricade.IsKilled);
		// The obstacle turns off and the sprites change to the destroyed ones.
		Assert.False(obstacle.TurnedOn);
		Assert.True(barricade.barricadeVerticalSprite.IsHidden());
		Assert.False(barricade.barricadeVerticalDestroyedSprite.IsHidden());
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void TurretShootsTheEnemyUnitsInItsRangeOnly()
	{
		LevelScene(GameSessionMode.SinglePlayer, global::Level.Level3, Roster);
		// A left turret at x = -2.
		TurretUnit turret = Turret(new Vector3(-2f, 0f, 0f), PlayerSide.Left);
		RunToStart();
		Assert.Same(left, turret.ownedByPlayer);
		// The archer is 1.5 from the turret, the blue footman 3 away, and the left footman 1 away,
		// all held idle.
		LivingUnit inRange = Spawn(right, new Vector3(-0.5f, 0f, 0f), UnitType.Archer)[0];
		LivingUnit outOfRange = Spawn(right, new Vector3(-2f, 0f, 3f), UnitType.Footman)[0];
		LivingUnit own = Spawn(left, new Vector3(-2f, 0f, 1f), UnitType.Footman)[0];
		foreach (LivingUnit unit in new[] { inRange, outOfRange, own })
		{
			unit.stateManager.GoToState<Idle>();
		}

		RunUntil(() => ProjectileManager.Current.GetComponentInChildren<Projectile>() != null);
		// Still unhurt when the first arrow appears.
		Assert.Equal(inRange.MaxHealth, inRange.CurrentHealth);
		EngineDriver.RunFrames(150);

		// One arrow a second of 1-2 base and 1-2 piercing (the settings), doubled on a crit.
		Assert.InRange(inRange.MaxHealth - inRange.CurrentHealth, 4f, 24f);
		Assert.Equal(outOfRange.MaxHealth, outOfRange.CurrentHealth);
		Assert.Equal(own.MaxHealth, own.CurrentHealth);
		// The turret's target list holds only the unit in range.
		Assert.Equal(new List<UnitBase> { inRange }, turret._targetUnits);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void FootmanGoesForTheNearestOfTwoEnemyTurretsInItsRange()
	{
		LevelScene(GameSessionMode.SinglePlayer, global::Level.Level3, Roster);
		// Turrets at x = -2 and x = -1; the footman at the origin is 1 from the near one.
		TurretUnit far = Turret(new Vector3(-2f, 0f, 0f), PlayerSide.Left);
		TurretUnit near = Turret(new Vector3(-1f, 0f, 0f), PlayerSide.Left);
		RunToStart();
		LivingUnit footman = Spawn(right, new Vector3(0f, 0f, 0f), UnitType.Footman)[0];

		RunUntil(() => footman.targetUnit is TurretUnit);
		Assert.Same(near, footman.targetUnit);
	}

	[Fact]
	public void PrespawnPointsPlaceTheirUnitsForTheirSidesWhenTheLevelIsSetUp()
	{
		LevelScene(GameSessionMode.SinglePlayer, global::Level.Level3, Roster);
		var points = new List<PrespawnUnitPoint>();
		// Index 0 places footmen at x = 3 and index 1 archers at x = -3, two each, indexing
		// GetAllPlayers (right first).
		foreach ((int index, UnitType type, float x) in new[] { (0, UnitType.Footman, 3f), (1, UnitType.Archer, -3f) })
		{
			PrespawnUnitPoint point = Add<PrespawnUnitPoint>("PrespawnUnitPoint");
			point.transform.position = new Vector3(x, 0f, 2f);
			(point.playerIndex, point.unitType, point.amountOfUnits) = (index, type, 2);
			points.Add(point);
		}

		// The set-up runs in the first frame, before the loadout lets the units walk.
		EngineDriver.Frame();

		foreach (PrespawnUnitPoint point in points)
		{
			List<LivingUnit> units = UnitManager.Current.GetSpawnedUnitsForPlayer(PlayerManager.Current.GetAllPlayers()[point.playerIndex]);
			// Each point's two units are of its type and within 0.5 of it.
			Assert.Equal(new[] { point.unitType, point.unitType }, units.ConvertAll(u => u.unitType));
			Assert.All(units, u => Assert.InRange(Vector3.Distance(u.transform.position, point.transform.position), 0f, 0.5f));
		}
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void GatesBlockBothSidesUntilTheLosersGateOpensAtGameOver()
	{
		LevelScene(GameSessionMode.SinglePlayer, global::Level.Level3, Roster);
		// Gates are built after LevelScene and before the match starts.
		HomebaseGateUnit leftGate = Gate(PlayerSide.Left, ObstacleTypes.HomebaseGateLeft);
		HomebaseGateUnit rightGate = Gate(PlayerSide.Right, ObstacleTypes.HomebaseGateRight);
		RunToStart();
		Assert.Equal((left, right), (leftGate.ownedByPlayer, rightGate.ownedByPlayer));
		foreach (HomebaseGateUnit gate in new[] { leftGate, rightGate })
		{
			// Both gates block both sides and are on.
			Assert.Equal((PlayerSide.None, ObstacleTypeCategory.HomebaseGate, true), (gate.homebaseObstacle.ignoredBySide, gate.homebaseObstacle.obstacleTypeCategory, gate.homebaseObstacle.TurnedOn));
		}
		Assert.Equal(ObstacleTypes.HomebaseGateLeft, leftGate.homebaseObstacle.obstacleType);

		// Left's base falls, so left loses.
		left.homeBase.Damage(0f, 5000f, false, null, null);
		// The loser's gate opens and the winner's stays shut.
		RunUntil(() => !leftGate.homebaseObstacle.TurnedOn);

		Assert.True(rightGate.homebaseObstacle.TurnedOn);
		Assert.Empty(EngineDriver.Errors);
	}
}
