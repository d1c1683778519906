/*
 * Exercises the computer player and unit logic by building scene objects by hand, advancing the
 * engine with EngineDriver.RunFrames or RunUntil, then asserting on brain cooldown timers, player
 * resources, unit states, positions and Messenger notifications. AiTests works on bare objects,
 * with trees built either from DesignBTNode children under a brain or from BT node classes wired
 * directly. AiFieldTest adds to GameTest's match the spawn zones, missile borders, super-weapon
 * prefab and cannons the AI reads. AiDecisionTests and UnitBehaviourTests call Field first, since
 * their zone checks are measured in the screen height it records.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The computer player (brain, design tree, behaviour-tree engine, conditions, board analysis),
/// the unit state machine, threat, attack slots and obstacles, on their own. The AI actions and the
/// unit behaviours on a level are in AiDecisionTests and UnitBehaviourTests below.
/// </summary>
public class AiTests : EngineTest
{
	const float Tick = 0.2f;

	/// <summary>An inactive player object: the brain reads its resources; the game scene's player
	/// would also carry its buildings and HUD.</summary>
	static Player CreatePlayer(float resources)
	{
		// Under Unity's rules a component on an inactive object gets no Awake or Update, so only
		// the resource calls below shape this player.
		GameObject go = new GameObject("Player");
		go.SetActive(false);
		Player player = go.AddComponent<Player>();
		// The cap of 100 is set before the starting resources are added, and every amount these
		// tests give (0, 40 or 50, plus 20 later) stays within it.
		player.OverrideMaxResources(100);
		player.AddRemovePlayerResources(resources);
		return player;
	}

	/// <summary>
	/// The design tree reads a parent's child objects as its children, ordered by priority, as the
	/// second test shows. args are flat key/value pairs: ("cooldownTime", "5", "cooldownName",
	/// "attackCooldown") gives two BTNodeArg entries, and an odd count makes args[i + 1] read past
	/// the end and throw.
	/// </summary>
	static DesignBTNode AddNode(Transform parent, BTDesignNodeType type, int priority, string actionClass = "", params string[] args)
	{
		// Named after the action class so the hierarchy shows what each node asks for; group nodes
		// pass an empty name.
		GameObject go = new GameObject(actionClass);
		go.transform.parent = parent;
		DesignBTNode node = go.AddComponent<DesignBTNode>();
		node.nodeType = type;
		node.priority = priority;
		node.customActionClass = actionClass;
		List<BTNodeArg> list = new List<BTNodeArg>();
		for (int i = 0; i < args.Length; i += 2)
		{
			list.Add(new BTNodeArg { key = args[i], value = args[i + 1] });
		}
		node.args = list.ToArray();
		return node;
	}

	/// <summary>The managers the AI actions reach while no match is running.</summary>
	static void CreateManagers()
	{
		GameObject managers = new GameObject("Managers");
		managers.AddComponent<UnitManager>();
		managers.AddComponent<PlayerManager>();
	}

	[Fact]
	public void BrainClonedFromItsPrefabBuildsTheDesignTreeTicksItAndStopsWhenTheGameEnds()
	{
		CreateManagers();
		Player player = CreatePlayer(50);
		GameObject prefab = EngineDriver.CreatePrefab("AIBrain");
		// The tree component and the nodes below sit on the prefab itself, so the cloned brain has
		// to carry both over for its tree to be built.
		prefab.AddComponent<AIBrain>().designBTTree = prefab.AddComponent<DesignBTTree>();
		DesignBTNode root = AddNode(prefab.transform, BTDesignNodeType.Selector, 0);
		AddNode(root.transform, BTDesignNodeType.Action, 0, "RandomBoostAction");
		// In this selector priority 0 is tried before priority 1, so the boost action comes first
		// and the cooldown condition only when the boost does not succeed.
		AddNode(root.transform, BTDesignNodeType.Action, 1, "CooldownCondition", "cooldownTime", "5", "cooldownName", "attackCooldown");

		// As GameManager.CreateAIBrain and StartGame do it.
		AIBrain brain = InstantiateUtility.Instantiate<AIBrain>(prefab, true);
		// Initialize comes before StartAIBrain; it hands over the difficulty, the AI settings and
		// the player whose resources the actions read.
		brain.Initialize(new LevelDifficultySetting(), new AISetting(), player);
		brain.StartAIBrain();
		int deaths = 0;
		// The count can only rise through the brain forwarding NotifyUnitDied, which is sent below
		// with null units.
		brain.UnitDied += (unit, killedBy) => deaths++;

		EngineDriver.RunFrames(78);
		Assert.Empty(EngineDriver.Errors);
		// The boost action's first run (after its 1 s start cooldown) restarted its 120 s timer.
		Assert.True(brain.GetTimeSinceCooldownStart("randomBoostCooldown") < 0.5f);
		// The attack cooldown timer was made when the condition node was built and never
		// restarted, so it has counted since tree setup; a name never seen would read 0 instead
		// (see the second test).
		Assert.True(brain.GetTimeSinceCooldownStart("attackCooldown") > 0.8f);
		// Both the killed unit and the killer are null here; the brain still raises UnitDied
		// exactly once.
		Messenger<UnitBase, UnitBase>.Invoke("NotifyUnitDied", null, null);
		Assert.Equal(1, deaths);

		Messenger.Invoke("NotifyGameEnded");
		// 130 frames of 1 s each carry the clock past the boost's 120 s cooldown; the timer
		// reading over 120 s afterwards shows no boost ran once the game ended, since a run would
		// have restarted it.
		EngineDriver.RunFrames(130, 1f);
		Assert.True(brain.GetTimeSinceCooldownStart("randomBoostCooldown") > 120f);
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void DesignTreeOrdersActiveChildrenByPriorityAndDropsUnknownClasses()
	{
		CreateManagers();
		Player player = CreatePlayer(0);
		GameObject brainObject = new GameObject("AIBrain");
		AIBrain brain = brainObject.AddComponent<AIBrain>();
		brain.designBTTree = brainObject.AddComponent<DesignBTTree>();
		// A sequence runs its children in priority order and stops at the first that fails, so the
		// boost below only runs once ResourceCondition succeeds.
		DesignBTNode root = AddNode(brainObject.transform, BTDesignNodeType.Sequence, 0);
		// Made in the reverse of the order they run in: the boost only runs once resources allow.
		AddNode(root.transform, BTDesignNodeType.Action, 2, "RandomBoostAction");
		// With 0 resources the minimum of 10 is not met; after 20 are added below, the player sits
		// inside 10 to 100.5.
		AddNode(root.transform, BTDesignNodeType.Action, 1, "ResourceCondition", "minResources", "10", "maxResources", "100.5");
		// Priority 0 would put this first; an unknown class is dropped from the tree, so it
		// neither runs nor fails the sequence, and the boost still runs later.
		AddNode(root.transform, BTDesignNodeType.Action, 0, "NoSuchAction");
		// Priority 3 would place it last in the sequence; being inactive, it is left out.
		AddNode(root.transform, BTDesignNodeType.Action, 3, "CooldownCondition", "cooldownTime", "1", "cooldownName", "skipped").gameObject.SetActive(false);

		brain.Initialize(new LevelDifficultySetting(), new AISetting(), player);
		brain.StartAIBrain();
		EngineDriver.RunFrames(120);
		// The boost timer started when the tree was built and was never restarted, since the
		// resource check kept failing.
		Assert.True(brain.GetTimeSinceCooldownStart("randomBoostCooldown") > 1.9f);

		player.AddRemovePlayerResources(20);
		EngineDriver.RunFrames(30);
		// With 20 resources the condition passes, the boost runs and its timer restarts.
		Assert.True(brain.GetTimeSinceCooldownStart("randomBoostCooldown") < 0.5f);
		// The inactive node never made its timer: asked now, it starts now.
		Assert.Equal(0f, brain.GetTimeSinceCooldownStart("skipped"));
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void GroupNodesTickOneChildPerTickAndAFinishedRootStartsOver()
	{
		AIBrain brain = new GameObject("AIBrain").AddComponent<AIBrain>();
		Player player = CreatePlayer(50);
		BTSequencer sequence = new BTSequencer();
		// With 50 resources the sequence's 10 to 100 check passes, while a fresh 1 s cooldown
		// named c fails until that second has gone by.
		sequence.AddChildren(new ResourceCondition(10, 100, player), new CooldownCondition(1, brain, "c"));
		BTSelector selector = new BTSelector();
		// The selector's first child needs at least 60, which 50 does not reach.
		selector.AddChildren(new ResourceCondition(60, 100, player), sequence);
		BTTree tree = new BTTree(selector);

		tree.Tick();	// the first child fails; the selector goes on
		// No status yet: a group node that moves on to its next child reports nothing until it
		// finishes.
		Assert.Null(selector.LastStatus);
		Assert.Equal(1, selector.currentIndex);
		tree.Tick();	// the sequence's resource check succeeds
		tree.Tick();	// its cooldown fails: the sequence and the selector fail, the root starts over
		Assert.Equal(0, selector.currentIndex);
		// Starting the root over also cleared the nested sequence's last status.
		Assert.Null(sequence.LastStatus);

		// Enough frames for the 1 s cooldown c to run out, so the next pass ends differently.
		EngineDriver.RunFrames(61);
		// Ticked on the selector directly: the first child fails, then the sequence's resource
		// check passes, then its cooldown, now passing, completes the sequence and with it the
		// selector as Succeeded.
		for (int i = 0; i < 3; i++)
		{
			selector.Tick();
		}
		Assert.Equal(BTNodeStatus.Succeeded, selector.LastStatus);
		// A sequence with no children fails on its first tick rather than succeeding.
		BTSequencer empty = new BTSequencer();
		empty.AddChildren();
		empty.Tick();
		Assert.Equal(BTNodeStatus.Failed, empty.LastStatus);
	}

	[Fact]
	public void ConditionsShareNamedBrainTimersAndTestResourcesInclusively()
	{
		AIBrain brain = new GameObject("AIBrain").AddComponent<AIBrain>();
		Player player = CreatePlayer(40);
		// A 2 s cooldown on the brain's shared timer named randomBoostCooldown; the 150 frames
		// below let it pass.
		CooldownCondition cooldown = new CooldownCondition(2, brain, "randomBoostCooldown");
		EngineDriver.RunFrames(150);
		Assert.Equal(ReturnStatus.Success, cooldown.Execute());
		// An action using the same name restarts the shared timer.
		new RandomBoostAction(player, brain);
		Assert.Equal(ReturnStatus.Failure, cooldown.Execute());

		// Both bounds are inclusive: 40 resources meet 10 to 40, while 41 to 100 misses by one.
		Assert.Equal(ReturnStatus.Success, new ResourceCondition(10, 40, player).Execute());
		Assert.Equal(ReturnStatus.Failure, new ResourceCondition(41, 100, player).Execute());
	}

	[Fact]
	public void BoardAnalysisPicksZonesCombosAndSmartness()
	{
		// A barred zone gives the nearest usable one; on a tie the lower index wins.
		Assert.Equal(1, AIUtility.GetClosestAvailableZoneFromZone(null, 2, new[] { 1, 1, -1, 1 }));
		// A usable zone is its own answer: zone 3 holds 1, not -1.
		Assert.Equal(3, AIUtility.GetClosestAvailableZoneFromZone(null, 3, new[] { -1, -1, 1, 1 }));
		// A starting zone of -1 gives -1 back.
		Assert.Equal(-1, AIUtility.GetClosestAvailableZoneFromZone(null, -1, new[] { 1 }));

		List<UnitCombo> combos = new List<UnitCombo>
		{
			new UnitCombo { comboCost = 4 }, new UnitCombo { comboCost = 7 }, new UnitCombo { comboCost = 9 }
		};
		// Traced over costs 4, 7 and 9: with 5 and 20 the 7 combo is picked, with 5 and 7 the 4
		// combo, with 5 and 4 none. A combo costing as much as the second argument is never
		// chosen, and with 20 the 9 combo, though under it, loses to 7.
		Assert.Equal(7, AIUtility.GetMatchingComboBasedOnUnitBuildCostPoints(5, 20, combos).comboCost);
		Assert.Equal(4, AIUtility.GetMatchingComboBasedOnUnitBuildCostPoints(5, 7, combos).comboCost);
		Assert.Null(AIUtility.GetMatchingComboBasedOnUnitBuildCostPoints(5, 4, combos));

		// The second and third weights stand for Medium and High; with a single nonzero weight the
		// randomized pick always lands on it, which keeps these assertions fixed.
		AISetting setting = new AISetting { attackSmartness = "0,0,1", defenceSmartness = "0,3,0" };
		Assert.Equal(AISmartness.High, AIUtility.GetSmartnessRandomized(setting.GetAttackSmartness()));
		Assert.Equal(AISmartness.Medium, AIUtility.GetSmartnessRandomized(setting.GetDefenceSmartness()));
	}

	[Fact]
	public void StateMachineLivesUnderItsOwnerAndASwitchCancelsAPendingDelayedOne()
	{
		GameObject unit = new GameObject("Unit");
		Dead dead = new Dead(null);
		Despawn despawn = new Despawn(null);
		// The manager starts in Despawn, as the assertion below shows, and is made as its own
		// object under the unit's transform.
		StateManager manager = StateManager.Create(unit.AddComponent<UnitReference>(), true, despawn, dead);
		List<State> changes = new List<State>();
		manager.StateChanged += changes.Add;
		Assert.Same(unit.transform, manager.transform.parent);
		Assert.True(manager.IsInState<Despawn>());

		// A switch to Dead queued 0.5 s ahead.
		manager.GoToState<Dead>(0.5f);
		manager.GoToState(despawn);	// already current: nothing happens, the pending switch stays
		// The frames let the 0.5 s delay run out.
		EngineDriver.RunFrames(40);
		Assert.True(manager.IsInState<Dead>());
		// A delayed switch is queued and then two immediate switches follow; an immediate switch
		// cancels the pending one, so after the frames below the state is still Dead.
		manager.GoToState<Despawn>(0.5f);
		manager.GoToState<Despawn>();
		manager.GoToState<Dead>();
		EngineDriver.RunFrames(40);
		Assert.True(manager.IsInState<Dead>());
		// Exactly three changes: the cancelled delayed Despawn never fired, and the ignored switch
		// to the current state raised nothing.
		Assert.Equal(new State[] { dead, despawn, dead }, changes);

		// Destroying the unit takes its child manager with it; a frame is run because Unity's
		// Object.Destroy acts at the end of the frame, after which the destroyed component
		// compares equal to null.
		Object.Destroy(unit);
		EngineDriver.Frame();
		Assert.True(manager == null);
	}

	[Fact]
	public void ThreatSwitchesOnlyPastTenPercentAndFallsBackWhenTheTopAttackerGoes()
	{
		ThreatManager threat = new ThreatManager(null);
		TurretUnit first = new GameObject("A").AddComponent<TurretUnit>();
		TurretUnit second = new GameObject("B").AddComponent<TurretUnit>();
		// 11 against 10 is exactly 10% above the current top, which is not enough to switch.
		threat.AddThreat(10, first);
		threat.AddThreat(11, second);
		Assert.Same(first, threat.GetHighestThreat());
		// 11.5 is more than 110% of 10, so the second attacker becomes the highest threat.
		threat.AddThreat(0.5f, second);
		Assert.Same(second, threat.GetHighestThreat());

		// With the top attacker removed, the next highest takes over.
		threat.RemoveUnit(second);
		Assert.Same(first, threat.GetHighestThreat());
		threat.ClearThreats();
		Assert.Null(threat.GetHighestThreat());
	}

	[Fact]
	public void AttackSlotGoesToTheFewestAttackersThenTheClosest()
	{
		AttackZone[] zones = new AttackZone[3];
		for (int i = 0; i < zones.Length; i++)
		{
			zones[i] = new GameObject("Zone" + i).AddComponent<AttackZone>();
			// Zones at x = 0, 1 and 2, each with a radius of 0.5.
			zones[i].transform.position = new Vector3(i, 0, 0);
			zones[i].zoneRadius = 0.5f;
		}
		TurretUnit attacker = new GameObject("Attacker").AddComponent<TurretUnit>();
		attacker.centerPosition = attacker.transform;
		attacker.transform.position = new Vector3(3, 0, 0);
		// Zone 2, the closest to the attacker at x = 3, already has one attacker.
		zones[2].RegisterAttacker(attacker);

		// Fewest attackers first: zones 0 and 1 have none, and of those zone 1, 2 units away,
		// beats zone 0, 3 away.
		Assert.Same(zones[1], AttackZoneUtility.GetFreeOrClosestAttackZone(attacker, zones));
		// 1.4 units across from zone 2's centre is within its 0.5 radius plus the range of 1; the
		// height of 5 plays no part in the expected result.
		Assert.True(zones[2].IsInRange(new Vector3(3.4f, 5, 0), 1));
		// Zone 0 lies 3 units from the attacker's centre, more than 0.5 + 1.
		Assert.False(zones[0].IsInRange(attacker.GetCenterPosition(), 1));
		zones[2].UnregisterAttacker(attacker);
		// Once zone 2 is free, all zones tie on attackers and the closest, zone 2, wins.
		Assert.Same(zones[2], AttackZoneUtility.GetFreeOrClosestAttackZone(attacker, zones));
	}

	[Fact]
	public void ObstacleRegistersOnceAndTellsOnlyRealOnOffChanges()
	{
		// The manager exists before the obstacle initializes, so the obstacle can register with
		// ObstacleManager.Current.
		new GameObject("ObstacleManager").AddComponent<ObstacleManager>();
		Obstacle gate = new GameObject("Gate").AddComponent<Obstacle>();
		gate.obstacleType = ObstacleTypes.Barricade1;
		int told = 0;
		Callback<Obstacle> listener = obstacle => told++;
		// Messenger listeners are static and would outlive this test, so the finally block removes
		// this one.
		Messenger<Obstacle>.AddListener("NotifyObstacleTurnedOnOff", listener);
		try
		{
			// Two Initialize and two TurnOff calls, yet only two notifications are expected: the
			// repeated TurnOff is silent, and the second Initialize leaves a single entry in the
			// manager's list.
			gate.Initialize();
			gate.TurnOff();
			gate.TurnOff();
			gate.Initialize();
			Assert.Equal(2, told);
			Assert.True(gate.TurnedOn);
			Assert.Equal(new[] { gate }, ObstacleManager.Current.obstacles);
			Assert.Equal(4, gate.GetNavMeshLayerIndex());
		}
		finally
		{
			Messenger<Obstacle>.RemoveListener("NotifyObstacleTurnedOnOff", listener);
		}
	}
}

/// <summary>The AI's board analysis and actions with players of the level (GameTest's match, AiFieldTest's brain).</summary>
public class AiPlayerTests : AiFieldTest
{
	[Fact]
	public void RandomCombatUnitIsPeasantWhenOnlyPeasantAndDemolitionAreSelected()
	{
		// Only these two unit types make up the match roster.
		Match(UnitType.Peasant, UnitType.Demolition);

		// Run on a worker task with a 2 s wait, so a draw that never ends fails the test instead
		// of hanging it.
		var draw = System.Threading.Tasks.Task.Run(() => AIUtility.GetRandomCombatUnitForPlayer(right, true));

		Assert.True(draw.Wait(2000), "the draw never ends");
		Assert.Equal(UnitType.Peasant, draw.Result);
		// With false as the second argument, the same roster yields Demolition.
		Assert.Equal(UnitType.Demolition, AIUtility.GetRandomCombatUnitForPlayer(right, false));
	}

	[Fact]
	public void BrainBoostsItsPlayerWhenTheEnemyArmyIsFarBigger()
	{
		Match();
		AIBrain brain = SelectorBrain("RandomBoostAction");
		// Right fields three footmen to left's one.
		Spawn(right, new Vector3(2f, 0f, 0f), UnitType.Footman, UnitType.Footman, UnitType.Footman);
		Spawn(left, new Vector3(-2f, 0f, 0f), UnitType.Footman);
		// Resources are lowered before the brain starts, and exactly 15 more are expected
		// afterwards: one boost in 90 frames, since its 120 s cooldown blocks a second.
		left.AddRemovePlayerResources(-50f);
		float resources = left.Resources;

		brain.Initialize(new LevelDifficultySetting { boostAmount = 15 }, new AISetting(), left);
		brain.StartAIBrain();
		EngineDriver.RunFrames(90);

		Assert.Equal(resources + 15f, left.Resources);
		Assert.Empty(EngineDriver.Errors);
	}
}

/// <summary>
/// The level as the AI and the unit behaviours meet it: GameTest's match plus the scene manager
/// with its camera (the AI's zone bands), each player's HUD spawn zones (unit bar and super-weapon
/// bar), the missile borders and frostbolt-rain prefab, the player's cannon and the spline drawer.
/// </summary>
public abstract class AiFieldTest : GameTest
{
	/// <summary>
	/// World height the screen covers, read once Field has run a frame; spawn zones are made this
	/// tall, and the zone-band assertions are measured in it.
	/// </summary>
	protected float screenHeight;

	protected void Field(params UnitType[] roster)
	{
		Match(roster);
		EngineDriver.Frame();
		screenHeight = IglooSceneManager.Current.GetScreenWorldHeight();
		SuperWeaponManager weapons = SuperWeaponManager.Current;
		// Missile borders at x = -5 and x = 5; the missile test's enemy at x = -1 lies between
		// them.
		weapons.leftBorderZoneMissile = Point("LeftBorder", null);
		weapons.leftBorderZoneMissile.position = new Vector3(-5f, 0f, 0f);
		weapons.rightBorderZoneMissile = Point("RightBorder", null);
		weapons.rightBorderZoneMissile.position = new Vector3(5f, 0f, 0f);
		// The rain-of-arrows prefab carries MagicSuperWeapon, the weapon the frostbolt-rain test
		// fires.
		weapons.rainOfArrowsPrefab = EngineDriver.CreatePrefab("RainOfArrows");
		weapons.rainOfArrowsPrefab.AddComponent<MagicSuperWeapon>();
		Add<DrawDottedSplineManager>("DrawDottedSplineManager");
		GameAchievementsManager.Current.InitializeForNewGame();
		foreach (Player player in new[] { right, left })
		{
			// +1 for the right player and -1 for the left, so each side's bars mirror across x =
			// 0.
			float side = player == right ? 1f : -1f;
			// The unit bar is centred at x = 4 on the right (-4 on the left) and is 4 wide; the
			// super-weapon bar is centred at 2.5 and is 5 wide.
			Place(player.PlayerHudManager.unitMenuBar.spawnZone, 4f * side, 4f);
			Place(player.PlayerHudManager.superWeaponMenuBar.spawnZone, 2.5f * side, 5f);
			// The cannon hangs under the player's missile tower and turns its own transform.
			player.cannonTurret = Add<CannonTurret>("Cannon", player.missileTower.transform);
			player.cannonTurret.player = player;
			player.cannonTurret.turretCannonRotationTransform = player.cannonTurret.transform;
		}
	}

	/// <summary>A HUD spawn zone over the field: as high as the screen.</summary>
	void Place(SpawnZone zone, float x, float width)
	{
		zone.transform.position = new Vector3(x, 0f, 0f);
		zone.uiButton.width = width;
		// Full screen height, so the zone covers every band the AI may choose.
		zone.uiButton.height = screenHeight;
	}

	/// <summary>A brain whose design tree is a selector over the one action, run until its first
	/// decision (actions start with a 1 s cooldown).</summary>
	protected static AIBrain Brain(Player player, string action, AISetting ai, string zones)
	{
		AIBrain brain = SelectorBrain(action);
		brain.Initialize(new LevelDifficultySetting { activeMapZones = zones }, ai, player);
		brain.StartAIBrain();
		EngineDriver.RunFrames(70);
		return brain;
	}

	/// <summary>A brain whose design tree is a selector over the one action.</summary>
	protected static AIBrain SelectorBrain(string action)
	{
		AIBrain brain = Add<AIBrain>("AIBrain");
		// The brain object holds both the AIBrain and the design tree; Root and the single action
		// node are its children, with no priority set.
		brain.designBTTree = brain.gameObject.AddComponent<DesignBTTree>();
		DesignBTNode root = Add<DesignBTNode>("Root", brain.transform);
		root.nodeType = BTDesignNodeType.Selector;
		DesignBTNode node = Add<DesignBTNode>(action, root.transform);
		node.nodeType = BTDesignNodeType.Action;
		node.customActionClass = action;
		node.args = new BTNodeArg[0];
		return brain;
	}

	protected static List<LivingUnit> Units(Player player, UnitType type)
	{
		// Only the player's spawned units, filtered by type.
		return UnitManager.Current.GetSpawnedUnitsForPlayer(player).FindAll(u => u.unitType == type);
	}

	protected static GameObject Prefab(UnitType type)
	{
		return UnitManager.Current.GetPrefabForUnitType(type);
	}
}

/// <summary>The computer player's decisions (A5–A9) and its board analysis (A11) on a level.</summary>
public class AiDecisionTests : AiFieldTest
{
	[Fact]
	public void PeasantsAreQueuedAndSentIntoTheOnlyUsableZone()
	{
		Field();
		float resources = right.Resources;

		// Zone string -1,1,-1 leaves only zone 1, the middle band, usable; peasantSmartness 1,0,0
		// puts all the weight on the first level.
		Brain(right, "AnalyzeAndSpawnPeasantAction", new AISetting { peasantSmartness = "1,0,0" }, "-1,1,-1");

		List<LivingUnit> peasants = Units(right, UnitType.Peasant);
		// Between one and three peasants, each paid for at the peasant's build cost, with nothing
		// left waiting in the spawn queue.
		Assert.InRange(peasants.Count, 1, 3);
		Assert.Equal(resources - peasants.Count * UnitManager.Current.GetUnitBuildCost(UnitType.Peasant), right.Resources);
		// Zone 1 covers z from -H/6 to H/6 of the screen height H, with 1 unit of slack for where
		// the unit is placed.
		Assert.All(peasants, p => Assert.InRange(p.transform.position.z, -screenHeight / 6f - 1f, screenHeight / 6f + 1f));
		Assert.All(peasants, p => Assert.InRange(p.transform.position.x, 1f, 3.4f));
		Assert.Equal(0, UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(right));
	}

	[Fact]
	public void AttackWaveOfRandomCombatUnitsSpendsTheWalletInAUsableZone()
	{
		Field();
		right.AddRemovePlayerResources(50f);

		// Only zone 0 is usable, so the wave lands in the lowest band, z from -H/2 to -H/6.
		Brain(right, "AttackAction", new AISetting { attackSmartness = "1,0,0" }, "1,-1,-1");

		List<LivingUnit> wave = UnitManager.Current.GetSpawnedUnitsForPlayer(right);
		Assert.True(wave.Count >= 2);
		Assert.All(wave, u => Assert.NotEqual(UnitType.Peasant, u.unitType));
		// The wallet, raised by 50 first, is spent until less than an archer's cost is left.
		Assert.True(right.Resources < UnitManager.Current.GetUnitBuildCost(UnitType.Archer));
		Assert.All(wave, u => Assert.InRange(u.transform.position.z, -screenHeight / 2f - 1f, -screenHeight / 6f + 1f));
	}

	[Fact]
	public void DefenceMeetsAWalkingDemolitionUnitOnItsLane()
	{
		// Demolition is in the roster so the left player can field one.
		Field(UnitType.Peasant, UnitType.Footman, UnitType.Demolition);
		// A left demolition unit at z = 1.5, given 30 frames to pick its walk target; lane is the
		// z of that target.
		LivingUnit demo = Spawn(left, new Vector3(-3f, 0f, 1.5f), UnitType.Demolition)[0];
		EngineDriver.RunFrames(30);
		float lane = demo.GetNavmeshAgentTargetPosition().z;

		// defendDemoChance 1 makes the brain always answer the demolition unit; all three zones
		// are usable.
		Brain(right, "DefenceAction", new AISetting { defenceSmartness = "1,0,0", defendDemoChance = 1f }, "1,1,1");

		List<LivingUnit> defenders = Units(right, UnitType.Footman);
		Assert.Equal(2, defenders.Count);
		// Two footmen within 0.6 of the lane, placed at x 1.8 to 3 on the right's side.
		Assert.All(defenders, u => Assert.InRange(u.transform.position.z, lane - 0.6f, lane + 0.6f));
		Assert.All(defenders, u => Assert.InRange(u.transform.position.x, 1.8f, 3f));
	}

	[Fact]
	public void DefenceMeetsADemolitionUnitThatHasStoppedWhereItStands()
	{
		// A demolition unit that stopped (to fight, or idle) has no nav target any more.
		Field(UnitType.Peasant, UnitType.Footman, UnitType.Demolition);
		LivingUnit demo = Spawn(left, new Vector3(-3f, 0f, 1.5f), UnitType.Demolition)[0];
		EngineDriver.RunFrames(30);
		// Idle leaves the unit with no nav target, so the defence must aim at where it stands.
		demo.stateManager.GoToState<Idle>();

		Brain(right, "DefenceAction", new AISetting { defenceSmartness = "1,0,0", defendDemoChance = 1f }, "1,1,1");

		List<LivingUnit> defenders = Units(right, UnitType.Footman);
		Assert.Equal(2, defenders.Count);
		Assert.All(defenders, u => Assert.InRange(u.transform.position.z, demo.GetCenterPosition().z - 0.6f, demo.GetCenterPosition().z + 0.6f));
	}

	[Fact]
	public void MissileIsFiredAtAnEnemyInsideTheMissileZone()
	{
		Field();
		// A left footman at x = -1, between the missile borders at x = ±5.
		Spawn(left, new Vector3(-1f, 0f, 0f), UnitType.Footman);
		List<Player> fired = Listen<Player>("NotifyPlayerFiredMissile");

		Brain(right, "FireMissileAction", new AISetting { superweaponSmartness = "1,0,0" }, "1,1,1");

		Assert.Equal(new[] { right }, fired);
		// Firing used up the right side's missile.
		Assert.False(SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.Missile, PlayerSide.Right));
	}

	[Fact]
	public void FrostboltRainWaitsForAnEnemyToWalkIntoItsZone()
	{
		Field();
		LivingUnit footman = Spawn(left, new Vector3(-3f, 0f, 0f), UnitType.Footman)[0];
		List<Player> fired = Listen<Player>("NotifyPlayerFiredMagic");
		// NaN until the listener runs; NaN fails the range check below, so a missing notification
		// cannot pass.
		float x = float.NaN;
		// Records where the footman is at the moment the magic fires.
		Callback<Player> onFired = p => x = footman.GetCenterPosition().x;
		Messenger<Player>.AddListener("NotifyPlayerFiredMagic", onFired);

		// All weight on the last smartness level; the footman starts at x = -3, so at the first
		// decision it is not yet in the zone and nothing fires.
		Brain(right, "FireRainOfArrowsAction", new AISetting { superweaponSmartness = "0,0,1" }, "1,1,1");
		Assert.Empty(fired);
		RunUntil(() => fired.Count > 0);
		Messenger<Player>.RemoveListener("NotifyPlayerFiredMagic", onFired);

		// The rain fired once the footman had walked to an x between 0 and 1.3.
		Assert.InRange(x, 0f, 1.3f);
		Assert.False(SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.FrostboltRain, PlayerSide.Right));
	}

	[Fact]
	public void ZonesSumCombatCostsAndFindAdvantageAndThreat()
	{
		Field();
		// Two right footmen in the lowest band (z = -H/3), one peasant in the middle, and a left
		// footman and archer in the top band (z = H/3).
		Spawn(right, new Vector3(2f, 0f, -screenHeight / 3f), UnitType.Footman, UnitType.Footman);
		Spawn(right, new Vector3(2f, 0f, 0f), UnitType.Peasant);
		Spawn(left, new Vector3(-2f, 0f, screenHeight / 3f), UnitType.Footman, UnitType.Archer);

		// Combat costs per band for right: 20 in zone 0 from the two footmen; the peasant is not a
		// combat unit, so zone 1 stays 0.
		Assert.Equal(new[] { 20, 0, 0 }, AIUtility.GetZonesCombatUnitBuildCostPointsForPlayer(right, 3));
		// Zone 0 has right's largest lead and zone 2, held only by the enemy, its smallest.
		Assert.Equal(0, AIUtility.GetZoneWithMostUnitBuildCostPointsAdvantageForPlayer(right, 3));
		Assert.Equal(2, AIUtility.GetZoneWithLeastUnitBuildCostPointsAdvantageForPlayer(right, 3));
		// Only zone 2 is reported, with a positive value; the other zones give -1.
		Assert.Equal(new[] { -1, -1, 22 }, AIUtility.GetZonesUnderAttackAndWithoutEnoughUnitBuildPointsForPlayer(right, 0.3f, 3));
		// The spawn point in zone 2 lands in the band's middle, z = H/3, at x = 2.4, and maps back
		// to zone 2.
		Vector3 spawnPoint = AIUtility.GetSpawnPointInZone(right, 2, 0f, 3, false, true);
		Assert.Equal(screenHeight / 3f, spawnPoint.z, 3);
		Assert.Equal(2.4f, spawnPoint.x, 3);
		Assert.Equal(2, AIUtility.GetZoneFromVectorPosition(spawnPoint, 3));
	}
}

/// <summary>Unit behaviours on the level: taunt (B6), guard zones (B8), the demolition blast (B11),
/// unsticking (C1), the level's slow, narrow and stop zones (C3) and the area search (B4).</summary>
public class UnitBehaviourTests : AiFieldTest
{
	/// <summary>Footmen given the Tank's taunt settings and the Taunt component on their prefab.</summary>
	static void TauntingFootmen()
	{
		// Changes the active settings in place, so each footman spawned afterwards in this test
		// reads the Tank's taunt values.
		CRGameSettings settings = CRGameSettingsManager.Current.GetActiveGameSettings();
		UnitTypeInfo tank = settings.GetUnitSettingsForUnit(UnitType.Tank);
		UnitTypeInfo footman = settings.GetUnitSettingsForUnit(UnitType.Footman);
		footman.tauntThreatPerTaunt = tank.tauntThreatPerTaunt;
		footman.tauntMinCooldown = tank.tauntMinCooldown;
		footman.tauntMaxCooldown = tank.tauntMaxCooldown;
		footman.tauntRadius = tank.tauntRadius;
		GameObject prefab = Prefab(UnitType.Footman);
		// The Taunt component goes on the prefab, so each spawned footman carries one.
		prefab.AddComponent<Taunt>().unit = prefab.GetComponent<LivingUnit>();
	}

	static bool TauntShown()
	{
		// Looks for the floating TAUNT!! text among every SpriteText in the scene.
		foreach (SpriteText text in (SpriteText[])Object.FindObjectsOfType(typeof(SpriteText)))
		{
			if (text.Text == "TAUNT!!")
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>A taunting blue footman walking up to an idle red footman, with an idle red
	/// peasant behind it.</summary>
	LivingUnit TauntFight(out LivingUnit peasant)
	{
		Field();
		TauntingFootmen();
		// A red footman at the origin and a red peasant just behind it, both made idle so they
		// stand still; the blue footman starts at x = 3.
		LivingUnit red = Spawn(left, new Vector3(0f, 0f, 0f), UnitType.Footman)[0];
		peasant = Spawn(left, new Vector3(-0.3f, 0f, 0.7f), UnitType.Peasant)[0];
		red.stateManager.GoToState<Idle>();
		peasant.stateManager.GoToState<Idle>();
		return Spawn(right, new Vector3(3f, 0f, 0f), UnitType.Footman)[0];
	}

	[Fact]
	public void TauntDrawsTheThreatOfEnemiesAroundTheAttacker()
	{
		LivingUnit peasant;
		LivingUnit blue = TauntFight(out peasant);
		// The fight alone puts no threat on the peasant, which blue never attacks.
		RunUntil(() => blue.stateManager.IsInState<AttackingEnemy>());
		Assert.Null(peasant.GetHighestThreat());

		RunUntil(TauntShown);

		// The taunt reached the peasant near the fight and made blue its highest threat.
		Assert.Same(blue, peasant.GetHighestThreat());
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void FirstTauntWaitsItsRandomDelay()
	{
		LivingUnit peasant;
		LivingUnit blue = TauntFight(out peasant);
		// Spawn time, from which the first taunt's delay is measured.
		float spawned = Time.time;
		RunUntil(() => blue.stateManager.IsInState<AttackingEnemy>());
		// Blue is already attacking, yet the first taunt has not come.
		Assert.False(TauntShown());

		RunUntil(TauntShown);

		// The Tank's settings: the first taunt comes 5 to 10 s after the unit was set up.
		Assert.InRange(Time.time - spawned, 5f, 10.1f);
	}

	[Fact]
	public void ArcherGuardsTheZoneAheadUntilItsOwnerReleasesIt()
	{
		Field();
		GameObject g = new GameObject("GuardZone");
		// Kept inactive while its components and fields are set, then activated once complete.
		g.SetActive(false);
		g.transform.position = new Vector3(1f, 0f, 1f);
		// On the GuardZones layer: a tall, thin box at x = 1, z = 1.
		g.layer = LayerMask.NameToLayer("GuardZones");
		g.AddComponent<BoxCollider>().size = new Vector3(0.5f, 10f, 0.5f);
		GuardZone zone = g.AddComponent<GuardZone>();
		zone.guardSettings = g.AddComponent<GuardSettings>();
		zone.guardSettings.ownedByPlayerSide = PlayerSide.Right;
		zone.guardZoneSprite = Add<PackedSprite>("Sprite", g.transform);
		zone.guardZonePulsateSprite = zone.guardZoneSprite.gameObject.AddComponent<PulsateSprite>();
		zone.releaseButton = Add<UIButton>("Release", g.transform);
		g.SetActive(true);
		zone.Initialize();
		// An archer on the zone's z at x = 4; right units walk toward negative x, so the zone lies
		// ahead of it.
		LivingUnit archer = Spawn(right, new Vector3(4f, 0f, 1f), UnitType.Archer)[0];

		RunUntil(() => zone.IsGuarded);
		Assert.Same(archer, zone.reservedBy);
		Assert.True(archer.IsGuarding);
		// The guarding archer stands at the zone's x.
		Assert.InRange(archer.transform.position.x, 0.9f, 1.1f);
		// A tap on the release button frees the zone.
		POINTER_INFO tap = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		zone.releaseButton.OnInput(ref tap);

		Assert.False(zone.IsReserved);
		Assert.False(archer.IsGuarding);
		// After the release, the archer does not take a guard zone again.
		Assert.False(archer.CanGuard());
		Assert.Empty(EngineDriver.Errors);
	}

	[Fact]
	public void DemolitionBlastKillsItsUnitHurtsUnitsAroundAndOnlyTheNearestBuilding()
	{
		Field(UnitType.Peasant, UnitType.Footman, UnitType.Demolition);
		// The level's buildings sit on the Buildings layer with a UnitReference, as units do.
		foreach (BuildingUnit building in right.allPlayerBuildings)
		{
			building.gameObject.layer = LayerMask.NameToLayer("Buildings");
			building.gameObject.AddComponent<UnitReference>().unit = building;
		}
		GameObject prefab = Prefab(UnitType.Demolition);
		// The blast goes on the demolition prefab, and CustomAttackOnly makes it the unit's only
		// attack.
		SuicideAttack blast = prefab.AddComponent<SuicideAttack>();
		blast.explosionPrefab = ExplosionPrefab();
		LivingUnit unit = prefab.GetComponent<LivingUnit>();
		unit.customAttack = blast;
		unit.customAttackMode = CustomAttackMode.CustomAttackOnly;
		// An idle right footman at x = 4.6, z = 0.3; the demolition unit starts at x = 3.
		LivingUnit footman = Spawn(right, new Vector3(4.6f, 0f, 0.3f), UnitType.Footman)[0];
		footman.stateManager.GoToState<Idle>();
		LivingUnit demo = Spawn(left, new Vector3(3f, 0f, 0f), UnitType.Demolition)[0];
		List<UnitBase> died = Listen<UnitBase, UnitBase>("NotifyUnitDied");

		RunUntil(() => demo.IsKilled);

		Assert.Contains(demo, died);
		// The footman, caught in the blast, loses some health but less than the home base does;
		// the missile and magic towers lose none.
		float homeLoss = right.homeBase.MaxHealth - right.homeBase.CurrentHealth;
		Assert.InRange(footman.MaxHealth - footman.CurrentHealth, 0.1f, homeLoss - 0.1f);
		Assert.Equal(right.missileTower.MaxHealth, right.missileTower.CurrentHealth);
		Assert.Equal(right.magicTower.MaxHealth, right.magicTower.CurrentHealth);
	}

	[Fact]
	public void StuckUnitLetsGoOfItsAgentForAWhileThenWalksOn()
	{
		Field();
		LivingUnit footman = Spawn(right, new Vector3(3f, 0f, 0f), UnitType.Footman)[0];
		NavMeshAgent agent = footman.GetComponent<NavMeshAgent>();
		EngineDriver.RunFrames(60);
		// A speed multiplier of 0 named STUCK holds the footman in place.
		footman.AddMoveSpeedMultiplier("STUCK", 0f, true);

		RunUntil(() => !agent.enabled);
		float stuckAt = Time.time;
		// The multiplier is removed as soon as the agent lets go, so only the unsticking delay
		// keeps the agent off.
		footman.RemoveMoveSpeedMultiplier("STUCK");
		float x = footman.transform.position.x;
		RunUntil(() => agent.enabled);

		// The agent comes back 0.9 to 2.1 s after it was let go, and the footman then walks on
		// toward negative x.
		Assert.InRange(Time.time - stuckAt, 0.9f, 2.1f);
		EngineDriver.RunFrames(30);
		Assert.True(footman.transform.position.x < x - 0.1f);
	}

	static T Trigger<T>(float x) where T : MonoBehaviour
	{
		GameObject g = new GameObject(typeof(T).Name);
		g.transform.position = new Vector3(x, 0f, 0f);
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// 1 wide in x, so a zone centred at x = 1 spans x 0.5 to 1.5; 4 deep in z.
		box.size = new Vector3(1f, 3f, 4f);
		return g.AddComponent<T>();
	}

	[Fact]
	public void SlowAndNarrowZonesChangeAUnitOnlyWhileItIsInside()
	{
		Field();
		Trigger<SlowZone>(1f);
		Trigger<NarrowZone>(1f);
		LivingUnit footman = Spawn(right, new Vector3(3f, 0f, 0f), UnitType.Footman)[0];
		NavMeshAgent agent = footman.GetComponent<NavMeshAgent>();
		// Waits until the footman is looking for targets and moving, to read its normal speed.
		RunUntil(() => footman.stateManager.IsInState<LookingForPOI>() && agent.speed > 0f);
		float speed = agent.speed;

		RunUntil(() => footman.transform.position.x < 1f);
		// Inside: a quarter of the speed and no obstacle avoidance.
		Assert.Equal(speed * 0.25f, agent.speed, 3);
		Assert.Equal(ObstacleAvoidanceType.NoObstacleAvoidance, agent.obstacleAvoidanceType);
		// Past x = 0 the footman has left the box, and both values are back.
		RunUntil(() => footman.transform.position.x < 0f);

		Assert.Equal(speed, agent.speed, 3);
		Assert.Equal(ObstacleAvoidanceType.MedQualityObstacleAvoidance, agent.obstacleAvoidanceType);
	}

	[Fact]
	public void StopZoneHoldsEnteringUnitsUntilItIsDisabled()
	{
		Field();
		StopZone stop = Trigger<StopZone>(1f);
		LivingUnit footman = Spawn(right, new Vector3(3f, 0f, 0f), UnitType.Footman)[0];
		LivingUnit peasant = Spawn(right, new Vector3(3f, 0f, 1f), UnitType.Peasant)[0];
		// The units get moving before the zone is enabled.
		EngineDriver.RunFrames(10);
		stop.Enable();

		// Both units walk in and are held; 60 more frames check that they stay idle.
		RunUntil(() => stop.stoppedUnits.Count == 2);
		EngineDriver.RunFrames(60);
		Assert.True(footman.stateManager.IsInState<Idle>());
		Assert.True(peasant.stateManager.IsInState<Idle>());
		// Disable sends each unit back at once, with no frame run: the footman to LookingForPOI
		// and the peasant to LookingForResources, and it empties the list.
		stop.Disable();

		Assert.True(footman.stateManager.IsInState<LookingForPOI>());
		Assert.True(peasant.stateManager.IsInState<LookingForResources>());
		Assert.Empty(stop.stoppedUnits);
	}

	[Fact]
	public void AreaSearchFindsOnlyLivingEnemies()
	{
		Field();
		List<LivingUnit> red = Spawn(left, new Vector3(0f, 0f, 0f), UnitType.Footman, UnitType.Footman);
		// A right footman in the area is on the searcher's own side and is not counted.
		Spawn(right, new Vector3(0.5f, 0f, 0f), UnitType.Footman);
		// The killed red footman is left out, so only red[0] is found.
		red[1].Kill(null);

		List<LivingUnit> found = FindPOIUtility.FindAliveEnemyUnitsInArea(right, Vector3.zero, 2f);

		Assert.Equal(new[] { red[0] }, found);
	}
}
