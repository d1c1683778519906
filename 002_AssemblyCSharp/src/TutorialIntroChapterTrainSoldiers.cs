/*
 * Runs one tutorial step in which the player queues soldiers and watches them fight spawned enemy
 * footmen. It has a one-soldier form and, when second is set, a three-unit form. OnShow places the
 * tap hint over the Footman button, posts the notice text and enters the first sub-step. After
 * that, global Messenger events for spawn-queue changes, spawns and deaths move _currentSubStep
 * forward. PlaySubStepCR applies each sub-step and sets the shared state before doing anything
 * else, so the handlers see the new state within the same call. The last sub-step kills all units
 * and reports the step finished, and OnHide restores the spawn limit.
 */
using UnityEngine;
using System.Collections;

public class TutorialIntroChapterTrainSoldiers : CRIntroChapterTutorialStep
{
	/// <summary>
	/// Sub-steps in the order they normally run. Unknown is the state before OnShow, and none of
	/// the event handlers react to it.
	/// </summary>
	private enum TrainSoldiersSubSteps
	{
		SelectOneSoldier,
		WaitForSoldiersToSpawn,
		SoldiersSpawnedWaitingForThemToKillEnemy,
		DefeatedEnemySoldiers,
		Unknown = 99
	}

	public GameObject tapHereBox;
	public GameObject tapAnywhereBox;
	private Vector3 _tapHereBoxStartPos;

	private SpawnZone _spawnZone;
	/// <summary>
	/// When true, the step needs three soldiers queued and spawned instead of one. It also raises
	/// the lower spawn limit to 3, spawns three full-health enemies and hides the menu bars at the
	/// end.
	/// </summary>
	public bool second = false;
	private float _fadeTime = 0.5f;

	private TrainSoldiersSubSteps _currentSubStep = TrainSoldiersSubSteps.Unknown;
	private int _playerUnitsSpawned = 0;
	/// <summary>
	/// Counts left-side non-peasant spawns seen during the fight and is lowered when they die.
	/// Reaching zero ends the fight.
	/// </summary>
	private int _enemyUnitsAlive = 0;
	/// <summary>
	/// Counts non-peasant units queued during SelectOneSoldier. A removal from the queue lowers it
	/// again.
	/// </summary>
	private int _soldiersInSpawnQueue = 0;

	public float tapHereBoxDelay = 0.5f;
	public float tapHereBoxdistance = 0.5f;
	private int dir = 1;

	private LivingUnit[] _spawnedUnits = new LivingUnit[2];

	public override void Initialize(TutorialChapter tutorialChapter)
	{
		base.Initialize(tutorialChapter);

	}

	private void CleanUp()
	{
		// Puts the lower spawn limit back to 1, undoing the 3 set in the three-unit form.
		if (_activePlayer != null)
		{
			_activePlayer.PlayerHudManager.unitMenuBar.SetLowerUnitSpawnLimit(1);
		}
	}

	private void OnEnable()
	{
		// Listens only while enabled. Each handler also filters on _currentSubStep, so events
		// outside the matching sub-step do nothing.
		Messenger<UnitType, Player>.AddListener("NotifyUnitAddedToSpawnQueue", OnNotifyUnitAddedToSpawnQueue);
		Messenger<UnitType, Player>.AddListener("NotifyUnitRemovedFromSpawnQueue", OnNotifyUnitRemovedFromSpawnQueue);
		Messenger<LivingUnit, Player>.AddListener("NotifyUnitSpawned", OnNotifyUnitSpawned);
		Messenger<UnitBase, UnitBase>.AddListener("NotifyUnitDied", OnNotifyUnitDied);
	}

	private void OnDisable()
	{
		Messenger<UnitType, Player>.RemoveListener("NotifyUnitAddedToSpawnQueue", OnNotifyUnitAddedToSpawnQueue);
		Messenger<UnitType, Player>.RemoveListener("NotifyUnitRemovedFromSpawnQueue", OnNotifyUnitRemovedFromSpawnQueue);
		Messenger<LivingUnit, Player>.RemoveListener("NotifyUnitSpawned", OnNotifyUnitSpawned);
		Messenger<UnitBase, UnitBase>.RemoveListener("NotifyUnitDied", OnNotifyUnitDied);
	}

	private void OnNotifyUnitSpawned(LivingUnit unit, Player player)
	{
		// Peasants never count. In the one-soldier form the first soldier spawn starts the fight;
		// in the three-unit form the third does.
		if (_currentSubStep == TrainSoldiersSubSteps.WaitForSoldiersToSpawn && unit.unitType != UnitType.Peasant)
		{
			_playerUnitsSpawned++;
			if (!second && _playerUnitsSpawned == 1)
			{
				PlaySubStep(TrainSoldiersSubSteps.SoldiersSpawnedWaitingForThemToKillEnemy, unit);
			}
			else if (second && _playerUnitsSpawned >= 3)
			{
				PlaySubStep(TrainSoldiersSubSteps.SoldiersSpawnedWaitingForThemToKillEnemy, unit);
			}
		}

		// Runs after the possible state change above, which PlaySubStepCR applies before
		// returning. The right-side unit that triggered that change is therefore not counted here,
		// while left-side non-peasant spawns count as enemies.
		if (_currentSubStep == TrainSoldiersSubSteps.SoldiersSpawnedWaitingForThemToKillEnemy &&
		    unit.unitType != UnitType.Peasant && unit.ownedByPlayer.PlayerSide == PlayerSide.Left)
		{
			_enemyUnitsAlive++;
		}
	}

	private void OnNotifyUnitDied(UnitBase unit, UnitBase killedBy)
	{
		if (_currentSubStep == TrainSoldiersSubSteps.SoldiersSpawnedWaitingForThemToKillEnemy)
		{
			if (unit.unitType != UnitType.Peasant && unit.ownedByPlayer.PlayerSide == PlayerSide.Left)
			{
				_enemyUnitsAlive--;
			}
			else if (unit.unitType != UnitType.Peasant && unit.ownedByPlayer.PlayerSide == PlayerSide.Right)
			{
				_playerUnitsSpawned--;
			}
			// Checked after any death during the fight. For example, one enemy spawn raises the
			// count to 1 and its death lowers it back to 0, which ends the step.
			if (_enemyUnitsAlive == 0)
			{
				PlaySubStep(TrainSoldiersSubSteps.DefeatedEnemySoldiers);
			}
		}
	}

	private void OnNotifyUnitAddedToSpawnQueue(UnitType unitType, Player player)
	{
		// Peasants are ignored. For example, in the three-unit form, queuing footman, footman,
		// peasant, footman advances only on the last footman.
		if (_currentSubStep == TrainSoldiersSubSteps.SelectOneSoldier && unitType != UnitType.Peasant)
		{
			_soldiersInSpawnQueue++;
			if (!second && _soldiersInSpawnQueue == 1)
			{
				PlaySubStep(TrainSoldiersSubSteps.WaitForSoldiersToSpawn);
			}
			else if(second && _soldiersInSpawnQueue >= 3)
			{
				PlaySubStep(TrainSoldiersSubSteps.WaitForSoldiersToSpawn);
			}
		}
	}

	private void OnNotifyUnitRemovedFromSpawnQueue(UnitType unitType, Player player)
	{
		// A soldier leaving the queue before it spawns sends the tutorial back to selection. The
		// state is already SelectOneSoldier when the next check runs, so that same removal also
		// lowers the queue count.
		if (_currentSubStep == TrainSoldiersSubSteps.WaitForSoldiersToSpawn && unitType != UnitType.Peasant)
		{
			PlaySubStep(TrainSoldiersSubSteps.SelectOneSoldier);
		}

		if (_currentSubStep == TrainSoldiersSubSteps.SelectOneSoldier && unitType != UnitType.Peasant)
		{
			_soldiersInSpawnQueue--;
		}
	}

	private void PlaySubStep(TrainSoldiersSubSteps newStep, object args = null)
	{
		// The coroutine runs at once up to its first yield, and only DefeatedEnemySoldiers yields
		// before the end. Every other sub-step therefore takes full effect before this call
		// returns.
		StartCoroutine(PlaySubStepCR(newStep, args));
	}

	private IEnumerator PlaySubStepCR(TrainSoldiersSubSteps newStep, object args = null)
	{
		// Set first so that handlers reacting to events raised while this sub-step runs already
		// see the new state.
		_currentSubStep = newStep;

		switch (newStep)
		{
			case TrainSoldiersSubSteps.SelectOneSoldier:
				
				tapAnywhereBox.GetComponent<SpriteFader>().FadeOut(.5f);
				tapHereBox.GetComponent<SpriteFader>().FadeIn(.5f, null, 1);

				_activePlayer.PlayerHudManager.unitMenuBar.
					hudBottomButton.SetLocked(HudBottomButtonStates.Disabled);

				if (!second)
				{
					ChooseNotDisabledUnit(UnitType.Footman);
				}
				else
				{
					// The three-unit form raises the lower spawn limit to 3; CleanUp restores it
					// to 1.
					_activePlayer.PlayerHudManager.unitMenuBar.SetLowerUnitSpawnLimit(3);
					ChooseNotDisabledUnit(UnitType.Footman);
				}

				// Tops resources up to the maximum; for example, 40 of 100 adds 60.
				if (_activePlayer.Resources < _activePlayer.MaxResources)
				{
					GameManager.Current.AddRemovePlayerResources(_activePlayer,
						_activePlayer.MaxResources - _activePlayer.Resources);
				}
				break;
			case TrainSoldiersSubSteps.WaitForSoldiersToSpawn:
				
				tapHereBox.GetComponent<SpriteFader>().FadeOut(.5f);

				// Once soldiers are queued, the bottom button becomes an abort button and the
				// other buttons are disabled.
				_unitsMenuBarBottomButton.SetUnlocked(HudBottomButtonStates.Abort);
				DisableAllButtons();
				tapAnywhereBox.GetComponent<SpriteFader>().FadeIn(.5f, null, 1);
				break;
			case TrainSoldiersSubSteps.SoldiersSpawnedWaitingForThemToKillEnemy:

				_unitsMenuBarBottomButton.SetLocked(HudBottomButtonStates.Disabled);

				float height = 0;
				tapAnywhereBox.GetComponent<SpriteFader>().FadeOut(.5f);

				// Enemies spawn at x = -5 on the z of the first spawned player unit, so this needs
				// at least one spawned player unit.
				var playerUnits = UnitManager.Current.GetSpawnedUnitsForPlayer(_activePlayer);

				height = playerUnits[0].GetCenterPosition().z;

				foreach (var unit in playerUnits)
				{
					// Player units get 1000 max health, while enemies keep normal max health or a
					// quarter of it.
					unit.SetMaxHealth(1000, true);
				}

				if (!second)
				{
					_spawnedUnits = new LivingUnit[1];
					_spawnedUnits[0] =
						UnitManager.Current.SpawnUnit(UnitType.Footman, _enemyPlayer, _activePlayer,
							new Vector3(-5, .05f, height));

					// The single enemy's max health becomes a quarter; for example, 200 becomes
					// 50.
					_spawnedUnits[0].SetMaxHealth(_spawnedUnits[0].MaxHealth * 0.25f, true);
				}
				else
				{
					_spawnedUnits = new LivingUnit[3];
					for (int i = 0; i < _spawnedUnits.Length; i++)
					{
						_spawnedUnits[i] =
							UnitManager.Current.SpawnUnit(UnitType.Footman, _enemyPlayer, _activePlayer,
								new Vector3(-5, 0.05f, height));
					}
				}

				_unitsMenuBarBottomButton.SetLocked(HudBottomButtonStates.Disabled);

				var allAliveUnits = UnitManager.Current.GetAllAliveUnits();

				foreach (var unit in allAliveUnits)
				{
					// Every alive unit, on both sides, gets a move-speed multiplier of 6 under
					// this key.
					unit.AddMoveSpeedMultiplier("MULTIPLIER_MOVE_SPEED_TUTORIAL_SPEED_UP", 6, true);
				}

				break;
			case TrainSoldiersSubSteps.DefeatedEnemySoldiers:
				// Waits one second after the last tracked enemy dies before clearing units, the
				// cap override and notices.
				yield return new WaitForSeconds(1f);
				KillAllUnits();
				UnitManager.Current.ResetOverrideUnitCap();
				GameNoticeManager.Current.RemoveAllMessagesAndAnimateOut(0);
				_unitsMenuBarBottomButton.SetLocked(HudBottomButtonStates.Normal);

				if (second)
				{
					_activePlayer.PlayerHudManager.HideMenuBars();
					_unitsMenuBarBottomButton.SetUnlocked(HudBottomButtonStates.Normal);
					ResetButtons();
				}
				GameManager.Current.HidePauseButton(true);

				yield return new WaitForSeconds(1);
				
				// Reported only after a further second, once the pause button is hidden.
				NotifyStepFinished();
				break;
		}
		yield return null;
	}

	public override void OnHide(TutorialStep nextStep, bool cancelled)
	{
		// Runs before the base hide, so the spawn limit is restored whether or not the step was
		// cancelled.
		CleanUp();

		base.OnHide(nextStep, cancelled);
	}

	public override void OnShow(TutorialStep previousStep)
	{
		base.OnShow(previousStep);
		// The start position is recorded before the box is moved below.
		_tapHereBoxStartPos = tapHereBox.transform.position;

		_activePlayer.PlayerHudManager.ShowMenuBars();
		GameManager.Current.HidePauseButton(true);

		// Keeps the box's x and y but takes the z of the right-side player's Footman button. If no
		// Footman button exists, the box stays put.
		for (int i = 0;
			i < PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right)
				.PlayerHudManager.unitMenuBar.unitButtons.Length; i++)
		{
			if (PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right).
					PlayerHudManager.unitMenuBar.unitButtons[i].buttonUnitType == UnitType.Footman)
			{
				tapHereBox.transform.position = new Vector3(tapHereBox.gameObject.transform.position.x,
					tapHereBox.gameObject.transform.position.y,
					PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right).PlayerHudManager.unitMenuBar.unitButtons[i]
						.transform.position.z);
				break;
			}
		}
		tapAnywhereBox.GetComponent<SpriteFader>().Hide();
		
		
		_spawnZone = _activePlayer.PlayerHudManager.unitMenuBar.spawnZone;

		GameManager.Current.HidePauseButton(false);

		if (!second)
		{
			GameNoticeManager.Current.AddMessage("Let's try training a soldier.",
				-1, GameNoticeManager.GameNoticePosition.Tutorial);
		}
		else
		{
			GameNoticeManager.Current.AddMessage("Train three units of the same type!",
				-1, GameNoticeManager.GameNoticePosition.Tutorial);
			GameNoticeManager.Current.AddMessage("One of them will level up and become stronger.",
				-1, GameNoticeManager.GameNoticePosition.Tutorial);
		}
		// Entered last, after the HUD and notices are set up.
		PlaySubStep(TrainSoldiersSubSteps.SelectOneSoldier);
	}
}
