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
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		return g.AddComponent<T>();
	}

	protected static Transform Point(string name, Transform parent)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		return t;
	}

	/// <summary>The level's managers: UnitManager (with its health bar prefab), PlayerManager and
	/// SuperWeaponManager with its four tower cooldowns.</summary>
	protected static void Level()
	{
		GameObject bar = EngineDriver.CreatePrefab("BuildingHealthBar");
		bar.AddComponent<UnitHealthBar>().additionalSprites = new PackedSprite[0];
		Add<PackedSprite>("HealthBarGreen", bar.transform);
		Add<PackedSprite>("HealthBarRed", bar.transform);
		UnitManager units = Add<UnitManager>("UnitManager");
		units.buildingHealthBarPrefab = bar;
		units.unitPrefabs = new UnitPrefab[0];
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

	static BuildingUnit Building(string name, UnitType type, Transform parent)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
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
		b.attackZones = new AttackZone[0];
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
		player.homeBase = Building("HomeBase", UnitType.HomeBase, player.transform);
		player.magicTower = Building("MagicTower", UnitType.MagicTower, player.transform);
		player.missileTower = Building("MissileTower", UnitType.MissileTower, player.transform);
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

	void Match()
	{
		Level();
		player = Player(PlayerSide.Right, PlayerColor.Blue, UnitType.Peasant, UnitType.Footman);
		Player(PlayerSide.Left, PlayerColor.Red, UnitType.Peasant);
		UnitManager.Current.Initialize();
	}

	[Fact]
	public void QueueingPaysTheBuildCostAndClearingRefundsIt()
	{
		Match();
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
		Match();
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
		Match();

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
	static Resource Tree(Vector3 position)
	{
		GameObject g = new GameObject("Tree");
		g.SetActive(false);
		g.transform.position = position;
		Resource tree = g.AddComponent<Resource>();
		tree.sprite = Add<PackedSprite>("Sprite", g.transform);
		tree.stumpSprite = Add<PackedSprite>("Stump", g.transform);
		tree.treeBody = tree.sprite.transform;
		tree.depthCalculationPoint = g.transform;
		g.SetActive(true);
		tree.Initialize(5f, ResourceSize.Small, false, PlayerSide.Both);
		return tree;
	}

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
