/*
 * Drives one AI-controlled player by turning a designer-built behaviour tree into runtime nodes
 * and ticking it on a timer. Initialize stores the settings and player and builds the tree,
 * resolving each design node by its custom action class into a condition or action that receives
 * this brain or the player. StartAIBrain must come after Initialize, since the tick loop uses the
 * tree built there. Ticking repeats until the game-ended message stops the coroutines and destroys
 * the tree. The created nodes share state through this brain: named cooldown timers, the relayed
 * UnitDied event, and tick action messages that are blanked after seven idle seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIBrain : MonoBehaviour
{
	public Player playerControlledByAI = null;
	
	LevelDifficultySetting _difficultySetting;
	AISetting _aiSetting;
	
	public DesignBTTree designBTTree;
	private BTTree btTree; // actual tree
	
	private float brainTickInterval = 0.2f;		
	
	/// <summary>
	/// Raised for each NotifyUnitDied message received while this component is enabled, passing the
	/// dead unit and its killer.
	/// </summary>
	public event Action<UnitBase, UnitBase> UnitDied;
	/// <summary>
	/// Last Time.time each second-slot message was set; Update compares against these to blank
	/// stale messages.
	/// </summary>
	private float _lastP2Time = 0.0f;
	private float _lastA2Time = 0.0f;
	private float _lastD2Time = 0.0f;
	private float _lastMA2Time = 0.0f;
	private float _lastMI2Time = 0.0f;
	private float _lastR2Time = 0.0f;

	/// <summary>
	/// Maps a cooldown name to the Time.time it last restarted; shared by every CooldownCondition
	/// built with this brain.
	/// </summary>
	Dictionary<string, float> cooldownStartTimes = new Dictionary<string, float>();
	
	public LevelDifficultySetting DifficultySetting
	{
		get 
		{
			return _difficultySetting; 
		}
	}

	public AISetting AISetting
	{
		get 
		{
			return _aiSetting; 
		}
	}
	
	public void Initialize(LevelDifficultySetting difficultySetting, AISetting aiSetting, Player playerControlledByAI)
	{
		_difficultySetting = difficultySetting;
		_aiSetting = aiSetting;		
		
		this.playerControlledByAI = playerControlledByAI;

        CalculateTree();
	}

	/// <summary>
	/// Splits the other player's spawn zone height into equal bands, one per active-zone entry, and
	/// draws a screen-wide rectangle for each entry equal to 1; the player at index 1 is taken as
	/// the other player. Example: four entries and a height of 8 give bands of 2.
	/// </summary>
	private void DebugDrawZones()
	{
		Player otherPlayer = PlayerManager.Current.GetAllPlayers()[1];

		float zoneHeight = otherPlayer.PlayerHudManager.unitMenuBar.spawnZone.GetHeight();
		Vector3 posZoneMenu= otherPlayer.PlayerHudManager.unitMenuBar.spawnZone.GetPosition();
		float screenWidth = IglooSceneManager.Current.GetScreenWorldWidth();
		int[] activeZones = _difficultySetting.GetActiveMapZones();
		
		float zoneH = zoneHeight / activeZones.Length;

		for (int i = 0; i < activeZones.Length; i++)
		{
			if (activeZones[i] == 1)
			{
				Vector3 zonepos = AIUtility.GetSpawnPointInZone(otherPlayer, i, 0.0f, activeZones.Length, false, false);
				zonepos.x = 0.0f;
				DebugDrawUtility.DrawRect(zonepos, screenWidth, zoneH, new Color(1.0f, 0.5f, 0.5f), "zone" + i);
			}
		}
	}
	
	void OnEnable()
	{		
		// Subscriptions follow the enable state, so a disabled brain neither relays unit deaths
		// nor reacts to game end.
		Messenger.AddListener("NotifyGameEnded", OnNotifyGameEnded);
		Messenger<UnitBase, UnitBase>.AddListener("NotifyUnitDied", OnUnitDied);
	}

    void OnDisable()
    {		
		Messenger.RemoveListener("NotifyGameEnded", OnNotifyGameEnded);
		Messenger<UnitBase, UnitBase>.RemoveListener("NotifyUnitDied", OnUnitDied);
    }

    public void StartAIBrain()
    {
		StartCoroutine(TickBTTree());
    }
	
	private void OnNotifyGameEnded()
	{
		// Stops the tick loop before destroying the tree, so no further Tick reaches it.
		StopAllCoroutines();
		btTree.Destroy();		
	}
	
    private void OnUnitDied(UnitBase unit, UnitBase killedBy)
    {
		if (UnitDied != null)
			UnitDied(unit, killedBy);
    }

    private void CalculateTree()
    {
        // Builds only once; a later Initialize keeps the first tree even if the settings differ.
        if (btTree == null) {
			btTree = designBTTree.GetTree((DesignBTNode designNode ) => {
				return DesignNodeResolver (designNode);
			});
		}
	}

	/// <summary>
	/// Tick the tree
	/// </summary>
	private IEnumerator TickBTTree() {
		while (true) {
			btTree.Tick();
			yield return new WaitForSeconds(brainTickInterval);
		}		
	}

	/// <summary>
	/// Maps a design node's custom action class to its runtime node. Numeric arguments go through
	/// float.Parse, which throws when the text is not a number and follows the current culture's
	/// decimal separator. Unknown classes log a warning and yield null.
	/// </summary>
	private BTNode DesignNodeResolver(DesignBTNode designNode)
	{
		switch (designNode.customActionClass)
		{
		case "CooldownCondition":
			{
				float cooldownTime = float.Parse(designNode.GetArgument("cooldownTime"));
				string cooldownName = designNode.GetArgument("cooldownName");
				return new CooldownCondition(cooldownTime, this, cooldownName);
			}
		case "ResourceCondition":
			{
				float minResources = float.Parse(designNode.GetArgument("minResources"));
				float maxResources = float.Parse(designNode.GetArgument("maxResources"));
				return new ResourceCondition(minResources, maxResources, playerControlledByAI);
			}
		case "AnalyzeAndSpawnPeasantAction":
			{
				return new AnalyzeAndSpawnPeasantAction(playerControlledByAI, this);
			}
		case "FireRainOfArrowsAction":
			{
				return new FireRainOfArrowsAction(playerControlledByAI, this);
			}
		case "FireMissileAction":
			{
				return new FireMissileAction(playerControlledByAI, this);
			}
		case "DefenceAction":
			{
				return new DefenceAction(playerControlledByAI, this);
			}
		case "AttackAction":
			{
				return new AttackAction(playerControlledByAI, this);
			}
		case "RandomBoostAction":
			{
				return new RandomBoostAction(playerControlledByAI, this);
			}
		}
		
		Debug.LogWarning("Didn't know how to resolve: " + designNode.customActionClass);
		return null;
	}
	
	void Update()
	{
		// Example: a P2 message set at 10 s is blanked on the first frame after 17 s; because
		// blanking goes through SetTickAction, the time is restamped and the blanking repeats
		// every seven seconds.
		var time = Time.time;

		var maxTick = 7.0f;
		if (time > _lastP2Time + maxTick)
			SetTickAction("P2", string.Empty);
		if (time > _lastA2Time + maxTick)
			SetTickAction("A2", string.Empty);
		if (time > _lastD2Time + maxTick)
			SetTickAction("D2", string.Empty);
		if (time > _lastMA2Time + maxTick)
			SetTickAction("MA2", string.Empty);
		if (time > _lastMI2Time + maxTick)
			SetTickAction("MI2", string.Empty);
		if (time > _lastR2Time + maxTick)
			SetTickAction("R2", string.Empty);
	}

	private string _lastPeasantAction = string.Empty;
	private string _lastPeasantAction2 = string.Empty;

	private string _lastAttackAction = string.Empty;
	private string _lastAttackAction2 = string.Empty;

	private string _lastDefenceAction = string.Empty;
	private string _lastDefenceAction2 = string.Empty;

	private string _lastMagicAction = string.Empty;
	private string _lastMagicAction2 = string.Empty;

	private string _lastMissileAction = string.Empty;
	private string _lastMissileAction2 = string.Empty;

	private string _lastRandomAction = string.Empty;
	private string _lastRandomAction2 = string.Empty;

	/// <summary>
	/// Keys ending in 1 only store the prefixed message; keys ending in 2 also record the time that
	/// Update uses to expire them. Any other key changes nothing.
	/// </summary>
	public void SetTickAction(string key, string msg)
	{
		if (key == "P1")
			_lastPeasantAction = "P: " + msg;
		if (key == "P2")
		{
			_lastPeasantAction2 = "P: " + msg;
			_lastP2Time = Time.time;
		}

		if (key == "A1")
			_lastAttackAction = "A: " + msg;
		if (key == "A2")
		{
			_lastAttackAction2 = "A: " + msg;
			_lastA2Time = Time.time;
		}

		if (key == "D1")
			_lastDefenceAction = "D: " + msg;
		if (key == "D2")
		{
			_lastDefenceAction2 = "D: " + msg;
			_lastD2Time = Time.time;
		}

		if (key == "MA1")
			_lastMagicAction = "MA: " + msg;
		if (key == "MA2")
		{
			_lastMagicAction2 = "MA: " + msg;
			_lastMA2Time = Time.time;
		}

		if (key == "MI1")
			_lastMissileAction = "MI: " + msg;
		if (key == "MI2")
		{
			_lastMissileAction2 = "MI: " + msg;
			_lastMI2Time = Time.time;
		}

		if (key == "R1")
			_lastRandomAction = "R: " + msg;
		if (key == "R2")
		{
			_lastRandomAction2 = "R: " + msg;
			_lastR2Time = Time.time;
		}
	}

	/// <summary>
	/// Resets a cooldown.
	/// </summary>
	/// <param name="cooldownName">The name of the cooldown we want to reset.</param>
	public void ResetCooldown(string cooldownName)
	{
		if (!cooldownStartTimes.ContainsKey(cooldownName))
		{
			cooldownStartTimes.Add(cooldownName, Time.time);
		}
		else
		{
			cooldownStartTimes[cooldownName] = Time.time;
		}
	}

	/// <summary>
	/// Returns the time since we called ResetCooldown for the cooldown
	/// </summary>
	public float GetTimeSinceCooldownStart(string cooldownName)
	{
		// should never have a cooldown until is used atleast once in behavior tree
		if (!cooldownStartTimes.ContainsKey(cooldownName))
		{
			// The first query of a name starts its cooldown, so it returns 0 instead of failing
			// the dictionary lookup.
			ResetCooldown(cooldownName);
		}

		// Example: reset at 10 s and queried at 12.5 s gives 2.5.
		return Time.time - cooldownStartTimes[cooldownName];
	}
}
