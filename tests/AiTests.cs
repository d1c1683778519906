using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The computer player (brain, design tree, behaviour-tree engine, conditions, board analysis),
/// the unit state machine, threat, attack slots and obstacles. The AI actions that spawn or fire
/// (peasants, attacks, defence, missile, frostbolt rain) and the unit states need the whole game
/// scene (initialised players with their HUDs and buildings, unit prefabs); their deepest parts that
/// run on their own are tested here.
/// </summary>
public class AiTests : EngineTest
{
	const float Tick = 0.2f;

	/// <summary>An inactive player object: the brain reads its resources; the game scene's player
	/// would also carry its buildings and HUD.</summary>
	static Player CreatePlayer(float resources)
	{
		GameObject go = new GameObject("Player");
		go.SetActive(false);
		Player player = go.AddComponent<Player>();
		player.OverrideMaxResources(100);
		player.AddRemovePlayerResources(resources);
		return player;
	}

	static DesignBTNode AddNode(Transform parent, BTDesignNodeType type, int priority, string actionClass = "", params string[] args)
	{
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
		prefab.AddComponent<AIBrain>().designBTTree = prefab.AddComponent<DesignBTTree>();
		DesignBTNode root = AddNode(prefab.transform, BTDesignNodeType.Selector, 0);
		AddNode(root.transform, BTDesignNodeType.Action, 0, "RandomBoostAction");
		AddNode(root.transform, BTDesignNodeType.Action, 1, "CooldownCondition", "cooldownTime", "5", "cooldownName", "attackCooldown");

		// As GameManager.CreateAIBrain and StartGame do it.
		AIBrain brain = InstantiateUtility.Instantiate<AIBrain>(prefab, true);
		brain.Initialize(new LevelDifficultySetting(), new AISetting(), player);
		brain.StartAIBrain();
		int deaths = 0;
		brain.UnitDied += (unit, killedBy) => deaths++;

		EngineDriver.RunFrames(78);
		Assert.Empty(EngineDriver.Errors);
		// The boost action's first run (after its 1 s start cooldown) restarted its 120 s timer.
		Assert.True(brain.GetTimeSinceCooldownStart("randomBoostCooldown") < 0.5f);
		Assert.True(brain.GetTimeSinceCooldownStart("attackCooldown") > 0.8f);
		Messenger<UnitBase, UnitBase>.Invoke("NotifyUnitDied", null, null);
		Assert.Equal(1, deaths);

		Messenger.Invoke("NotifyGameEnded");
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
		DesignBTNode root = AddNode(brainObject.transform, BTDesignNodeType.Sequence, 0);
		// Made in the reverse of the order they run in: the boost only runs once resources allow.
		AddNode(root.transform, BTDesignNodeType.Action, 2, "RandomBoostAction");
		AddNode(root.transform, BTDesignNodeType.Action, 1, "ResourceCondition", "minResources", "10", "maxResources", "100.5");
		AddNode(root.transform, BTDesignNodeType.Action, 0, "NoSuchAction");
		AddNode(root.transform, BTDesignNodeType.Action, 3, "CooldownCondition", "cooldownTime", "1", "cooldownName", "skipped").gameObject.SetActive(false);

		brain.Initialize(new LevelDifficultySetting(), new AISetting(), player);
		brain.StartAIBrain();
		EngineDriver.RunFrames(120);
		Assert.True(brain.GetTimeSinceCooldownStart("randomBoostCooldown") > 1.9f);

		player.AddRemovePlayerResources(20);
		EngineDriver.RunFrames(30);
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
		sequence.AddChildren(new ResourceCondition(10, 100, player), new CooldownCondition(1, brain, "c"));
		BTSelector selector = new BTSelector();
		selector.AddChildren(new ResourceCondition(60, 100, player), sequence);
		BTTree tree = new BTTree(selector);

		tree.Tick();	// the first child fails; the selector goes on
		Assert.Null(selector.LastStatus);
		Assert.Equal(1, selector.currentIndex);
		tree.Tick();	// the sequence's resource check succeeds
		tree.Tick();	// its cooldown fails: the sequence and the selector fail, the root starts over
		Assert.Equal(0, selector.currentIndex);
		Assert.Null(sequence.LastStatus);

		EngineDriver.RunFrames(61);
		for (int i = 0; i < 3; i++)
		{
			selector.Tick();
		}
		Assert.Equal(BTNodeStatus.Succeeded, selector.LastStatus);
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
		CooldownCondition cooldown = new CooldownCondition(2, brain, "randomBoostCooldown");
		EngineDriver.RunFrames(150);
		Assert.Equal(ReturnStatus.Success, cooldown.Execute());
		// An action using the same name restarts the shared timer.
		new RandomBoostAction(player, brain);
		Assert.Equal(ReturnStatus.Failure, cooldown.Execute());

		Assert.Equal(ReturnStatus.Success, new ResourceCondition(10, 40, player).Execute());
		Assert.Equal(ReturnStatus.Failure, new ResourceCondition(41, 100, player).Execute());
	}

	[Fact]
	public void BoardAnalysisPicksZonesCombosAndSmartness()
	{
		// A barred zone gives the nearest usable one; on a tie the lower index wins.
		Assert.Equal(1, AIUtility.GetClosestAvailableZoneFromZone(null, 2, new[] { 1, 1, -1, 1 }));
		Assert.Equal(3, AIUtility.GetClosestAvailableZoneFromZone(null, 3, new[] { -1, -1, 1, 1 }));
		Assert.Equal(-1, AIUtility.GetClosestAvailableZoneFromZone(null, -1, new[] { 1 }));

		List<UnitCombo> combos = new List<UnitCombo>
		{
			new UnitCombo { comboCost = 4 }, new UnitCombo { comboCost = 7 }, new UnitCombo { comboCost = 9 }
		};
		Assert.Equal(7, AIUtility.GetMatchingComboBasedOnUnitBuildCostPoints(5, 20, combos).comboCost);
		Assert.Equal(4, AIUtility.GetMatchingComboBasedOnUnitBuildCostPoints(5, 7, combos).comboCost);
		Assert.Null(AIUtility.GetMatchingComboBasedOnUnitBuildCostPoints(5, 4, combos));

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
		StateManager manager = StateManager.Create(unit.AddComponent<UnitReference>(), true, despawn, dead);
		List<State> changes = new List<State>();
		manager.StateChanged += changes.Add;
		Assert.Same(unit.transform, manager.transform.parent);
		Assert.True(manager.IsInState<Despawn>());

		manager.GoToState<Dead>(0.5f);
		manager.GoToState(despawn);	// already current: nothing happens, the pending switch stays
		EngineDriver.RunFrames(40);
		Assert.True(manager.IsInState<Dead>());
		manager.GoToState<Despawn>(0.5f);
		manager.GoToState<Despawn>();
		manager.GoToState<Dead>();
		EngineDriver.RunFrames(40);
		Assert.True(manager.IsInState<Dead>());
		Assert.Equal(new State[] { dead, despawn, dead }, changes);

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
		threat.AddThreat(10, first);
		threat.AddThreat(11, second);
		Assert.Same(first, threat.GetHighestThreat());
		threat.AddThreat(0.5f, second);
		Assert.Same(second, threat.GetHighestThreat());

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
			zones[i].transform.position = new Vector3(i, 0, 0);
			zones[i].zoneRadius = 0.5f;
		}
		TurretUnit attacker = new GameObject("Attacker").AddComponent<TurretUnit>();
		attacker.centerPosition = attacker.transform;
		attacker.transform.position = new Vector3(3, 0, 0);
		zones[2].RegisterAttacker(attacker);

		Assert.Same(zones[1], AttackZoneUtility.GetFreeOrClosestAttackZone(attacker, zones));
		Assert.True(zones[2].IsInRange(new Vector3(3.4f, 5, 0), 1));
		Assert.False(zones[0].IsInRange(attacker.GetCenterPosition(), 1));
		zones[2].UnregisterAttacker(attacker);
		Assert.Same(zones[2], AttackZoneUtility.GetFreeOrClosestAttackZone(attacker, zones));
	}

	[Fact]
	public void ObstacleRegistersOnceAndTellsOnlyRealOnOffChanges()
	{
		new GameObject("ObstacleManager").AddComponent<ObstacleManager>();
		Obstacle gate = new GameObject("Gate").AddComponent<Obstacle>();
		gate.obstacleType = ObstacleTypes.Barricade1;
		int told = 0;
		Callback<Obstacle> listener = obstacle => told++;
		Messenger<Obstacle>.AddListener("NotifyObstacleTurnedOnOff", listener);
		try
		{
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

/// <summary>The AI's board analysis and actions with players of the level (GameTest's set-up).</summary>
public class AiPlayerTests : GameTest
{
	[Fact]
	public void RandomCombatUnitIsPeasantWhenOnlyPeasantAndDemolitionAreSelected()
	{
		Match(UnitType.Peasant, UnitType.Demolition);

		var draw = System.Threading.Tasks.Task.Run(() => AIUtility.GetRandomCombatUnitForPlayer(right, true));

		Assert.True(draw.Wait(2000), "the draw never ends");
		Assert.Equal(UnitType.Peasant, draw.Result);
		Assert.Equal(UnitType.Demolition, AIUtility.GetRandomCombatUnitForPlayer(right, false));
	}

	[Fact]
	public void BrainBoostsItsPlayerWhenTheEnemyArmyIsFarBigger()
	{
		Match();
		GameObject brainObject = new GameObject("AIBrain");
		AIBrain brain = brainObject.AddComponent<AIBrain>();
		brain.designBTTree = brainObject.AddComponent<DesignBTTree>();
		DesignBTNode root = new GameObject("Root").AddComponent<DesignBTNode>();
		root.transform.parent = brainObject.transform;
		root.nodeType = BTDesignNodeType.Selector;
		DesignBTNode boost = new GameObject("Boost").AddComponent<DesignBTNode>();
		boost.transform.parent = root.transform;
		boost.nodeType = BTDesignNodeType.Action;
		boost.customActionClass = "RandomBoostAction";
		boost.args = new BTNodeArg[0];
		Spawn(right, new Vector3(2f, 0f, 0f), UnitType.Footman, UnitType.Footman, UnitType.Footman);
		Spawn(left, new Vector3(-2f, 0f, 0f), UnitType.Footman);
		left.AddRemovePlayerResources(-50f);
		float resources = left.Resources;

		brain.Initialize(new LevelDifficultySetting { boostAmount = 15 }, new AISetting(), left);
		brain.StartAIBrain();
		EngineDriver.RunFrames(90);

		Assert.Equal(resources + 15f, left.Resources);
		Assert.Empty(EngineDriver.Errors);
	}
}
