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
public abstract class GameTest : EngineTest
{
	readonly GameServer server = new GameServer(Path.Combine(InitScene.ContentFolder, "GameServer", "config-patch.json"));
	readonly List<Action> unsubscribe = new List<Action>();

	protected GameTest()
	{
		server.Start();
		Boot(server);
	}

	public override void Dispose()
	{
		unsubscribe.ForEach(a => a());
		base.Dispose();
		server.Stop();
	}

	protected Player right, left;

	/// <summary>The level with both players (right blue, left red) on the same roster, and the
	/// unit manager's build cooldowns set up as PlayerManager.Initialize does.</summary>
	protected void Match(params UnitType[] roster)
	{
		if (roster.Length == 0)
		{
			roster = new[] { UnitType.Peasant, UnitType.Footman, UnitType.Archer };
		}
		Level();
		right = Player(PlayerSide.Right, PlayerColor.Blue, roster);
		left = Player(PlayerSide.Left, PlayerColor.Red, roster);
		UnitManager.Current.Initialize();
	}

	/// <summary>Pays for and queues the units, then deploys them at the position.</summary>
	protected static List<LivingUnit> Spawn(Player player, Vector3 at, params UnitType[] types)
	{
		player.AddRemovePlayerResources(player.MaxResources);
		foreach (UnitType type in types)
		{
			Assert.True(GameManager.Current.AddUnitToSpawnQueue(player, type));
		}
		int before = UnitManager.Current.GetAmountOfUnitsForPlayer(player);
		GameManager.Current.SpawnQueuedUnits(player, at);
		return UnitManager.Current.GetSpawnedUnitsForPlayer(player).GetRange(before, types.Length);
	}

	/// <summary>A tree as the resource manager spawns it: on the Resources layer with its
	/// collider.</summary>
	protected static Resource Tree(Vector3 position, float juice = 5f)
	{
		GameObject g = new GameObject("Tree");
		g.SetActive(false);
		g.transform.position = position;
		g.layer = LayerMask.NameToLayer("Resources");
		g.AddComponent<SphereCollider>().radius = 0.2f;
		Resource tree = g.AddComponent<Resource>();
		tree.sprite = Add<PackedSprite>("Sprite", g.transform);
		tree.stumpSprite = Add<PackedSprite>("Stump", g.transform);
		tree.treeBody = tree.sprite.transform;
		tree.depthCalculationPoint = g.transform;
		g.SetActive(true);
		tree.Initialize(juice, ResourceSize.Small, false, PlayerSide.Both);
		return tree;
	}

	protected List<T1> Listen<T1, T2>(string message)
	{
		var seen = new List<T1>();
		Callback<T1, T2> handler = (x, y) => seen.Add(x);
		Messenger<T1, T2>.AddListener(message, handler);
		unsubscribe.Add(() => Messenger<T1, T2>.RemoveListener(message, handler));
		return seen;
	}

	protected List<T> Listen<T>(string message)
	{
		var seen = new List<T>();
		Callback<T> handler = x => seen.Add(x);
		Messenger<T>.AddListener(message, handler);
		unsubscribe.Add(() => Messenger<T>.RemoveListener(message, handler));
		return seen;
	}

	protected static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Point(name, parent).gameObject.AddComponent<T>();
	}

	protected static Transform Point(string name, Transform parent)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		t.localPosition = Vector3.zero;
		return t;
	}

	/// <summary>The level's managers: UnitManager (health bar, level symbol and unit prefabs),
	/// projectiles, blood, combat texts, obstacles, resources (with the chest prefab), PlayerManager
	/// and SuperWeaponManager with its four tower cooldowns.</summary>
	protected static void Level()
	{
		UnitManager units = Add<UnitManager>("UnitManager");
		units.buildingHealthBarPrefab = HealthBar();
		units.healthBarPrefab = HealthBar();
		units.levelSymbolPrefab = EngineDriver.CreatePrefab("LevelSymbol");
		units.levelSymbolPrefab.AddComponent<PackedSprite>();
		GameObject arrow = EngineDriver.CreatePrefab("Arrow");
		arrow.AddComponent<Projectile>().sprite = Add<PackedSprite>("Sprite", arrow.transform);
		var prefabs = new List<UnitPrefab>();
		foreach (UnitType type in new[] { UnitType.Peasant, UnitType.Footman, UnitType.Archer, UnitType.Demolition })
		{
			prefabs.Add(new UnitPrefab { unitType = type, prefab = UnitPrefab(type, arrow) });
		}
		units.unitPrefabs = prefabs.ToArray();
		Add<ProjectileManager>("ProjectileManager");
		Add<BloodManager>("BloodManager");
		CombatTextManager texts = Add<CombatTextManager>("CombatTextManager");
		texts.combatTextPrefab = EngineDriver.CreatePrefab("CombatText");
		texts.combatTextPrefab.AddComponent<SpriteText>();
		texts.combatTextPrefab.AddComponent<CombatText>();
		texts.damageWords = texts.critWords = texts.heroicWords = texts.harvestReturnWords = new List<string> { "Hit" };
		Add<ObstacleManager>("ObstacleManager");
		Add<ResourceManager>("ResourceManager").chestUnitPrefab = ChestPrefab();
		Add<PlayerManager>("PlayerManager");
		SuperWeaponManager weapons = Add<SuperWeaponManager>("SuperWeaponManager");
		weapons.leftMissileTowerCooldown = Add<Cooldown>("LeftMissile", weapons.transform);
		weapons.rightMissileTowerCooldown = Add<Cooldown>("RightMissile", weapons.transform);
		weapons.leftMagicTowerCooldown = Add<Cooldown>("LeftMagic", weapons.transform);
		weapons.rightMagicTowerCooldown = Add<Cooldown>("RightMagic", weapons.transform);
		weapons.Initialize();
		// The scene's GameManager, awake but kept from its match set-up (Start), which needs the
		// whole level.
		GameObject game = new GameObject("GameManager");
		game.SetActive(false);
		game.AddComponent<GameManager>().pauseManager = Point("Pause", null);
		game.SetActive(true);
		GameManager.Current.enabled = false;
	}

	static GameObject HealthBar()
	{
		GameObject bar = EngineDriver.CreatePrefab("HealthBar");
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
		GameObject g = EngineDriver.CreatePrefab(type.ToString());
		g.AddComponent<NavMeshAgent>();
		g.AddComponent<ExtNavMeshAgent>();
		LivingUnit unit = type == UnitType.Peasant ? g.AddComponent<HarvestUnit>() : g.AddComponent<LivingUnit>();
		unit.unitType = type;
		unit.unitTypeCategory = UnitTypeCategory.LivingUnit;
		unit.centerPosition = Point("Center", g.transform);
		GameObject body = unit.centerPosition.gameObject;
		body.layer = LayerMask.NameToLayer("Units");
		body.tag = "Unit";
		body.AddComponent<SphereCollider>();
		body.AddComponent<UnitReference>().unit = unit;
		unit.attackZones = new[] { body.AddComponent<AttackZone>() };
		unit.healthBarPosition = Point("HealthBarPosition", g.transform);
		unit.levelSymbolPosition = Point("LevelSymbolPosition", g.transform);
		unit.unitSpritesPivot = unit.unitBody = Point("Sprites", g.transform);
		unit.depthCalculationPoint = g.transform;
		unit.blueUnitSprite = Add<PackedSprite>("Blue", unit.unitSpritesPivot);
		unit.redUnitSprite = Add<PackedSprite>("Red", unit.unitSpritesPivot);
		unit.attackPriority = new UnitPriorityTable { unitPriorities = new UnitPriority[0] };
		if (type == UnitType.Archer)
		{
			unit.isRanged = true;
			unit.fireProjectile = arrow;
			unit.fireProjectileFromPosition = Point("FireFrom", g.transform);
		}
		return g;
	}

	/// <summary>The level's chest prefab: sprites, particles, effect and fader, with its collider
	/// on the Chests layer and one attack zone.</summary>
	static GameObject ChestPrefab()
	{
		GameObject g = EngineDriver.CreatePrefab("Chest");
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
		chest.spriteFader = g.AddComponent<SpriteFader>();
		chest.spriteFader.fadeObject = g;
		chest.spriteFader.includeChildSprites = true;
		chest.chestTypeColors = chest.chestCombatTextTypeColors = new ChestTypeColor[0];
		chest.centerPosition = chest.depthCalculationPoint = chest.healthBarPosition = g.transform;
		chest.attackZones = new[] { Add<AttackZone>("AttackZone", g.transform) };
		return g;
	}

	static BuildingUnit Building(string name, UnitType type, Transform parent, float z)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(0f, 0f, z);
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
		b.attackZones = b.rangedAttackZones = new[] { Add<AttackZone>("AttackZone", g.transform) };
		b.attackZones[0].zoneRadius = 0.5f;
		b.buildingBodies = new Transform[0];
		return b;
	}

	/// <summary>A player with its three buildings, tower wizard and HUD prefab, initialised as
	/// PlayerManager does and registered with it.</summary>
	protected static Player Player(PlayerSide side, PlayerColor color, params UnitType[] roster)
	{
		GameObject hud = EngineDriver.CreatePrefab("PlayerHUD");
		PlayerHUDManager hudManager = hud.AddComponent<PlayerHUDManager>();
		hudManager.unitMenuBar = Add<UnitMenuBar>("UnitMenuBar", hud.transform);
		hudManager.unitMenuBar.playerHudManager = hudManager;
		hudManager.unitMenuBar.availableSuperWeaponCountBadge = Add<PackedSprite>("Badge", hud.transform);
		hudManager.unitMenuBar.unitButtons = new HudActionButton[0];
		hudManager.resourceBar = Add<ResourceBar>("ResourceBar", hud.transform);
		hudManager.resourceBar.resourceLabel = Add<SpriteText>("Label", hud.transform);

		Player player = Add<Player>("Player " + side);
		player.transform.position = new Vector3(side == PlayerSide.Right ? 6f : -6f, 0f, 0f);
		player.homeBase = Building("HomeBase", UnitType.HomeBase, player.transform, 0f);
		player.magicTower = Building("MagicTower", UnitType.MagicTower, player.transform, 2f);
		player.missileTower = Building("MissileTower", UnitType.MissileTower, player.transform, -2f);
		player.allPlayerBuildings = new[] { player.homeBase, player.magicTower, player.missileTower };
		player.towerWizard = Add<TowerWizard>("TowerWizard", player.magicTower.transform);
		player.towerWizard.towerMagician = Add<PackedSprite>("Magician", player.towerWizard.transform);
		player.towerWizard.lightningSprites = new PackedSprite[0];
		player.playerHudManagerPrefab = hud;
		var selected = new List<SelectedUnit>();
		foreach (UnitType type in roster)
		{
			selected.Add(new SelectedUnit { unitType = type, unitUpgradeSettings = new UnitUpgradeSettings() });
		}
		player.Initialize(side, color, selected, new LevelSetting());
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
		Assert.True(GameManager.Current.AddUnitToSpawnQueue(right, UnitType.Footman));
		Assert.True(GameManager.Current.AddUnitToSpawnQueue(right, UnitType.Footman));
		List<LivingUnit> spawned = Listen<LivingUnit, Player>("NotifyUnitSpawned");

		GameManager.Current.SpawnQueuedUnits(right, new Vector3(3f, 0f, 1f));
		List<LivingUnit> units = UnitManager.Current.GetSpawnedUnitsForPlayer(right);
		Assert.Equal(units, spawned);
		Assert.Equal(2, units.Count);
		Assert.Equal(0, UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(right));
		Assert.All(units, u => Assert.InRange(Vector3.Distance(u.transform.position, new Vector3(3f, 0f, 1f)), 0f, 0.5f));
		Assert.True(Vector3.Distance(units[0].transform.position, units[1].transform.position) > 0.3f);
		EngineDriver.RunFrames(120);

		Assert.All(units, u => Assert.True(u.stateManager.IsInState<LookingForPOI>()));
		Assert.All(units, u => Assert.InRange(u.transform.position.x, 0.5f, 2.2f));
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void FootmenFightUntilOneDiesAndIsGivenBackToItsPool()
	{
		Match();
		LivingUnit blue = Spawn(right, new Vector3(1f, 0f, 0f), UnitType.Footman)[0];
		LivingUnit red = Spawn(left, new Vector3(-1f, 0f, 0f), UnitType.Footman)[0];
		List<UnitBase> died = Listen<UnitBase, UnitBase>("NotifyUnitDied");
		EngineDriver.RunFrames(120);
		Assert.True(blue.stateManager.IsInState<AttackingEnemy>());
		Assert.Same(red, blue.targetUnit);
		Assert.True(red.CurrentHealth < red.MaxHealth || blue.CurrentHealth < blue.MaxHealth);

		RunUntil(() => died.Count > 0 && !died[0].gameObject.activeSelf);

		LivingUnit dead = (LivingUnit)died[0];
		Assert.Equal(0f, dead.CurrentHealth);
		Assert.Empty(UnitManager.Current.GetSpawnedUnitsForPlayer(dead.ownedByPlayer));
		Assert.True(dead.IsDespawned);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void PeasantHarvestsATreeAndBringsTheLoadHome()
	{
		Match();
		Resource tree = Tree(new Vector3(2f, 0f, 0f), 100f);
		tree.Show();
		LivingUnit peasant = Spawn(right, new Vector3(3f, 0f, 0f), UnitType.Peasant)[0];
		var returned = new List<float>();
		Callback<HarvestUnit> onReturned = unit => returned.Add(unit.ResourceCurrentCarryAmount);
		Messenger<HarvestUnit>.AddListener("NotifyHarvestUnitReturnedToBase", onReturned);

		RunUntil(() => returned.Count > 0);
		Messenger<HarvestUnit>.RemoveListener("NotifyHarvestUnitReturnedToBase", onReturned);

		// The settings' carry cap (3), chopped from the tree and carried to the home base.
		Assert.Equal(new[] { 3f }, returned);
		Assert.Equal(97f, tree.availableJuice);
		Assert.InRange(peasant.transform.position.x, 5f, 6f);
		RunUntil(() => !peasant.gameObject.activeSelf);
		Assert.Empty(UnitManager.Current.GetSpawnedUnitsForPlayer(right));
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void ArcherShootsArrowsThatHurtItsTarget()
	{
		Match();
		LivingUnit archer = Spawn(right, new Vector3(2f, 0f, 0f), UnitType.Archer)[0];
		LivingUnit footman = Spawn(left, new Vector3(-0.5f, 0f, 0f), UnitType.Footman)[0];
		footman.stateManager.GoToState<Idle>();

		RunUntil(() => ProjectileManager.Current.GetComponentInChildren<Projectile>() != null);
		Assert.Equal(footman.MaxHealth, footman.CurrentHealth);
		Assert.True(archer.stateManager.IsInState<AttackingEnemy>());
		RunUntil(() => footman.CurrentHealth < footman.MaxHealth);

		Assert.InRange(footman.MaxHealth - footman.CurrentHealth, 3f, 6f);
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
		FrostballAttack frostball = Add<FrostballAttack>("Frostball");

		frostball.Damage(null, footman, 0f, 1f, false, footman.attackZones[0]);
		Assert.Equal(speed / 2f, agent.speed);
		Assert.Equal(footman.MaxHealth - 1f, footman.CurrentHealth);
		EngineDriver.RunFrames(240);
		Assert.Equal(speed / 2f, agent.speed);
		EngineDriver.RunFrames(180);

		Assert.Equal(speed, agent.speed);
	}
}

/// <summary>Chests: dropped from the sky as ResourceManager does, opened and put away.</summary>
public class ChestTests : GameTest
{
	static ChestUnit DropChest(Vector3 at)
	{
		// The falling sound's clip, as loading the level scene loads it (the data has no clip).
		foreach (SoundCategory category in SoundManager.Current.soundCategories)
		{
			foreach (SoundFile sound in category.sounds)
			{
				if (sound.soundName == GameSounds.ChestFalling)
				{
					sound.soundFile = new AudioClip { length = 1f };
				}
			}
		}
		ChestUnit chest = InstantiateUtility.Instantiate<ChestUnit>(ResourceManager.Current.chestUnitPrefab, true);
		chest.InitializeChestUnit(ChestType.Gold, at);
		return chest;
	}

	[Fact]
	public void FootmanPicksUpALandedChestWhichIsThenPutAway()
	{
		Match();
		ChestUnit chest = DropChest(new Vector3(1f, 0f, 1f));
		LivingUnit footman = Spawn(right, new Vector3(2.5f, 0f, 1f), UnitType.Footman)[0];
		footman.stateManager.GoToState<Idle>();
		List<ChestUnit> got = Listen<ChestUnit, UnitBase>("NotifyPlayerGotChest");
		EngineDriver.RunFrames(100);
		Assert.True(chest.IsFalling);
		EngineDriver.RunFrames(100);
		Assert.False(chest.IsFalling);

		footman.stateManager.GoToState<LookingForPOI>();
		RunUntil(() => got.Count > 0);
		Assert.True(footman.stateManager.IsInState<GoToChest>() || footman.stateManager.IsInState<LookingForPOI>());
		Assert.True(Vector3.Distance(footman.transform.position, new Vector3(1f, 0f, 1f)) < 0.5f);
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
		LivingUnit footman = Spawn(right, new Vector3(4f, 0f, 1f), UnitType.Footman)[0];
		footman.stateManager.GoToState<Idle>();
		EngineDriver.RunFrames(200);

		// No game code reaches this today: chests ignore Damage, so nothing kills one.
		chest.Kill(footman);
		Assert.True(chest.IsKilled);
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
		Level();
		Player player = Player(PlayerSide.Right, PlayerColor.Blue, UnitType.Peasant);
		List<BuildingUnit> destroyed = Listen<BuildingUnit>("NotifyBuildingDestroyed");
		BuildingUnit home = player.homeBase;
		Assert.Equal(CRGameSettingsManager.Current.GetActiveGameSettings().GetPlayerMaxBaseHealth(), home.CurrentHealth);

		home.Damage(300f, 50f, false, null, null);
		Assert.Equal(home.MaxHealth - 350f, home.CurrentHealth);
		Assert.False(home.IsKilled);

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

		player.magicTower.Damage(0f, 10000f, false, null, null);

		Assert.False(player.magicTower.IsKilled);
		Assert.Equal(player.magicTower.MaxHealth, player.magicTower.CurrentHealth);
	}

	[Fact]
	public void CritScalesBaseAndPiercingDamage()
	{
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
		float end = settings.GetSuddenDeathEndPercentage();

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
		int cost = UnitManager.Current.GetUnitBuildCost(UnitType.Peasant);

		Assert.True(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Peasant));
		Assert.True(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Peasant));
		Messenger<UnitType, Player>.RemoveListener("NotifyUnitAddedToSpawnQueue", onQueued);
		Assert.Equal(start - 2 * cost, player.Resources);
		Assert.Equal(2, UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(player, UnitType.Peasant));
		Assert.Equal(new[] { UnitType.Peasant, UnitType.Peasant }, queued);

		GameManager.Current.ClearQueuedUnits(player);
		Assert.Equal(start, player.Resources);
		Assert.Equal(0, UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(player));
	}

	[Fact]
	public void QueueRefusesAtTheCapOrWithoutMoneyOrForAnUnselectedType()
	{
		Setup();
		UnitManager.Current.OverrideUnitCap(1);
		Assert.True(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Peasant));
		float afterOne = player.Resources;

		Assert.False(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Peasant));
		UnitManager.Current.ResetOverrideUnitCap();
		player.AddRemovePlayerResources(-player.Resources);
		Assert.False(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Footman));
		player.AddRemovePlayerResources(100f);
		Assert.False(GameManager.Current.AddUnitToSpawnQueue(player, UnitType.Archer));

		Assert.Equal(1, UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(player));
		Assert.True(afterOne < player.Resources);
	}

	[Fact]
	public void DestroyAllUnitsWorksBeforeAnyUnitWasSpawned()
	{
		// RestartGame early in a match ends with StopGame(true) → DestroyAllUnits.
		Setup();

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
		EngineDriver.RunFrames(10, weapons.GetSuperWeaponMaxCooldown(SuperWeaponType.Missile) / 10f + 0.01f);
		Messenger<SuperWeaponType, Player>.RemoveListener("NotifySuperWeaponReadyToFire", onReady);

		Assert.True(weapons.IsSuperWeaponReady(SuperWeaponType.Missile, PlayerSide.Left));
		Assert.False(weapons.IsSuperWeaponReady(SuperWeaponType.FrostboltRain, PlayerSide.Left));
		Assert.Equal(new[] { (SuperWeaponType.Missile, left), (SuperWeaponType.Missile, right) }, ready.ToArray());
	}

	[Fact]
	public void CannonTurnsToTheTargetFiresAndSwingsBack()
	{
		Level();
		Player player = Player(PlayerSide.Right, PlayerColor.Blue, UnitType.Peasant);
		CannonTurret cannon = Add<CannonTurret>("Cannon", player.missileTower.transform);
		cannon.player = player;
		cannon.turretCannonRotationTransform = cannon.transform;
		EngineDriver.Frame();
		int fired = 0;

		cannon.AlignCannonTurret(cannon.transform.position + new Vector3(5f, 0f, 5f), 0f, () => fired++);
		EngineDriver.RunFrames(20);
		Assert.Equal(0, fired);
		EngineDriver.RunFrames(60);
		Assert.Equal(1, fired);
		Assert.Equal(315f, cannon.transform.localRotation.eulerAngles.y, 1);
		EngineDriver.RunFrames(240);

		Assert.Equal(1, fired);
		Assert.Equal(0f, cannon.transform.localRotation.eulerAngles.y, 1);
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
		manager = Add<ProjectileManager>("ProjectileManager");
		prefab = EngineDriver.CreatePrefab("Arrow");
		prefab.AddComponent<Projectile>().sprite = Add<PackedSprite>("Sprite", prefab.transform);
		target = new GameObject("Target").transform;
		target.position = new Vector3(4f, 0f, 1f);
	}

	[Fact]
	public void ProjectileFliesToItsTargetAndIsPutAway()
	{
		Setup();
		manager.SpawnProjectileWithTrajectory(prefab, Vector3.zero, target, 1f, 0.5f);
		Projectile arrow = manager.GetComponentInChildren<Projectile>();
		EngineDriver.RunFrames(15);
		Assert.True(arrow.gameObject.activeSelf);
		Assert.InRange(arrow.transform.position.x, 0.5f, 3.5f);

		EngineDriver.RunFrames(30);

		Assert.False(arrow.gameObject.activeSelf);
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

		manager.CleanupAllProjectiles();

		Assert.False(arrow.gameObject.activeSelf);
	}
}

/// <summary>Trees: juice drawn by harvesters and lock zones closing trees to a side.</summary>
public class TreeTests : GameTest
{
	[Fact]
	public void HarvestDrawsJuiceFromTheTree()
	{
		Resource tree = Tree(Vector3.zero);
		tree.Show();

		Assert.Equal(3f, tree.TryConsume(3f));
		Assert.Equal(2f, tree.availableJuice);
		Assert.False(tree.IsConsumed);
		Assert.True(tree.CanPlayerSideUseResources(PlayerSide.Left));
	}

	[Fact]
	public void OneSidedLockZoneClosesTreesOnlyForThatSide()
	{
		GameObject zone = new GameObject("LockZone");
		zone.layer = LayerMask.NameToLayer("LockZones");
		zone.transform.position = new Vector3(0f, 0.5f, 0f);
		zone.AddComponent<BoxCollider>().size = new Vector3(4f, 0.2f, 4f);
		LockZone lockZone = zone.AddComponent<LockZone>();
		lockZone.lockedBy = new UnitBase[0];
		lockZone.lockedForSide = PlayerSide.Left;
		Resource tree = Tree(new Vector3(0f, 0.5f, 0f));
		EngineDriver.RunFrames(70);

		Assert.False(tree.CanPlayerSideUseResources(PlayerSide.Left));
		Assert.True(tree.CanPlayerSideUseResources(PlayerSide.Right));
		Assert.False(tree.CanPlayerSideUseResources(PlayerSide.Left));
	}
}
