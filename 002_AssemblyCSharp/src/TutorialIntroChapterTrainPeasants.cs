/*
 * Runs the tutorial step that teaches training a peasant and waiting for it to come back. OnShow
 * hides the tap-anywhere hint, lines the tap-here hint up with the peasant button, shows the HUD,
 * posts one of two messages depending on secondStep, and enters SelectOnePeasant. Spawn-queue,
 * spawn and despawn events then move a private sub-step from SelectOnePeasant to
 * WaitForPeasantToSpawn, back again if the peasant is removed from the queue, then to
 * PeasantSpawnedWaitingForHimToReturn and PeasantReturned. PeasantReturned waits half a second and
 * calls StepDone. When secondStep is set, StepDoneCR also restores the HUD, buttons and unit cap
 * before it clears messages and finishes the step.
 */
using UnityEngine;
using System.Collections;

public class TutorialIntroChapterTrainPeasants : CRIntroChapterTutorialStep
{
	public GameObject tapAnywhereBox;
	public GameObject tapHereBox;
	/// <summary>
	/// Chooses the opening message, and whether StepDoneCR hands the game back to normal play.
	/// </summary>
	public bool secondStep;
	
	private Vector3	_tapHereBoxStartPos;
	private TrainPeasantsSubSteps _currentSubStep;
	private float 	_fadeTime = 0.5f;
	public float	tapHereBoxDelay = 0.5f;
	public float	tapHereBoxdistance = 0.5f;
	
	private enum TrainPeasantsSubSteps
	{
		SelectOnePeasant,
		WaitForPeasantToSpawn,
		PeasantSpawnedWaitingForHimToReturn,
		PeasantReturned,
		Unknown = 99
	}
	
	public override void Initialize(TutorialChapter tutorialChapter)
	{
		base.Initialize(tutorialChapter);
	}
	
	// Event Handling
	private void OnEnable()
	{
		// Every listener added here is removed in OnDisable, so events stop reaching the step
		// while it is disabled.
		Messenger<UnitType, Player>.AddListener("NotifyUnitAddedToSpawnQueue", OnNotifyUnitAddedToSpawnQueue);
		Messenger<UnitType, Player>.AddListener("NotifyUnitRemovedFromSpawnQueue", OnNotifyUnitRemovedFromSpawnQueue);
		Messenger<LivingUnit, Player>.AddListener("NotifyUnitSpawned", OnNotifyUnitSpawned);
		Messenger<UnitBase>.AddListener("NotifyUnitDespawned", OnNotifyUnitDespawned);
	}
	
	private void OnDisable()
	{
		Messenger<UnitType, Player>.RemoveListener("NotifyUnitAddedToSpawnQueue", OnNotifyUnitAddedToSpawnQueue);
		Messenger<UnitType, Player>.RemoveListener("NotifyUnitRemovedFromSpawnQueue", OnNotifyUnitRemovedFromSpawnQueue);
		Messenger<LivingUnit, Player>.RemoveListener("NotifyUnitSpawned", OnNotifyUnitSpawned);
		Messenger<UnitBase>.RemoveListener("NotifyUnitDespawned", OnNotifyUnitDespawned);
	}
	
	private void OnNotifyUnitSpawned(LivingUnit unit, Player player)
	{
		// Wenn wir warten bis ein Pleb spawnt
		if (_currentSubStep == TrainPeasantsSubSteps.WaitForPeasantToSpawn &&
			unit.unitType == UnitType.Peasant)
		{
			// The spawned unit is passed as args, and PlaySubStepCR reads it as a HarvestUnit to
			// speed it up.
			PlaySubStep(TrainPeasantsSubSteps.PeasantSpawnedWaitingForHimToReturn, unit);
		}
	}

	private void OnNotifyUnitDespawned(UnitBase unit)
	{
		// Despawned ein Pleb, nachdem er wiederkerht?
		if (_currentSubStep == TrainPeasantsSubSteps.PeasantSpawnedWaitingForHimToReturn &&
			unit.unitType == UnitType.Peasant)
		{
			// Only the unit type is checked, so any peasant that despawns in this sub-step
			// completes it.
			PlaySubStep(TrainPeasantsSubSteps.PeasantReturned);
		}
	}
	
	private void OnNotifyUnitAddedToSpawnQueue(UnitType unitType, Player player)
	{
		// Wurde der erste Pleb ausgewählt?
		if (_currentSubStep == TrainPeasantsSubSteps.SelectOnePeasant &&
			unitType == UnitType.Peasant)
		{
			PlaySubStep(TrainPeasantsSubSteps.WaitForPeasantToSpawn);
		}
	}
	
	private void OnNotifyUnitRemovedFromSpawnQueue(UnitType unitType, Player player)
	{
		// The Abort button is unlocked only while waiting, so cancelling the queued peasant sends
		// the player back to choosing one.
		if (_currentSubStep == TrainPeasantsSubSteps.WaitForPeasantToSpawn &&
			unitType == UnitType.Peasant)
		{
			PlaySubStep(TrainPeasantsSubSteps.SelectOnePeasant);
		}
	}

	// Tutorial Chapter State Machine
	private void PlaySubStep(TrainPeasantsSubSteps newStep, object args = null) 
	{
		// The coroutine body runs synchronously until its first yield, so _currentSubStep is
		// updated before this returns.
		StartCoroutine(PlaySubStepCR(newStep, args));
	}

	private IEnumerator PlaySubStepCR(TrainPeasantsSubSteps newStep, object args = null) 
	{
		_currentSubStep = newStep;

		switch (newStep)
		{
			case TrainPeasantsSubSteps.SelectOnePeasant:
				// The bottom button is locked while a unit is chosen. ChooseNotDisabledUnit is
				// called with Peasant.
				_unitsMenuBarBottomButton.SetLocked(HudBottomButtonStates.Disabled);
				ChooseNotDisabledUnit(UnitType.Peasant);
				tapHereBox.GetComponent<SpriteFader>().FadeIn(0.5f);
				tapAnywhereBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				break;
			case TrainPeasantsSubSteps.WaitForPeasantToSpawn:
				DisableAllButtons();
				// DisableAllButtons runs first, so the Abort state set here is the only
				// bottom-button action while waiting.
				_unitsMenuBarBottomButton.SetUnlocked(HudBottomButtonStates.Abort);
				tapAnywhereBox.GetComponent<SpriteFader>().FadeIn(0.5f);
				tapHereBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				break;
			case TrainPeasantsSubSteps.PeasantSpawnedWaitingForHimToReturn:
				_unitsMenuBarBottomButton.SetLocked(HudBottomButtonStates.Disabled);
				HarvestUnit spawnedUnit = args as HarvestUnit;
				// A 6x move-speed multiplier and a carry limit of 6 shorten the peasant's round
				// trip.
				spawnedUnit.AddMoveSpeedMultiplier("MULTIPLIER_MOVE_SPEED_TUTORIAL_SPEED_UP", 6,	true);
				spawnedUnit.OverrideMaxCarryAmountTutorial(6);
				tapAnywhereBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				break;
			case TrainPeasantsSubSteps.PeasantReturned:
				// _currentSubStep is already PeasantReturned, so further peasant despawns are
				// ignored during this wait.
				yield return new WaitForSeconds(0.5f);
				StepDone();
				break;
		}
	}
	
	// Tutorial Step Control
	public override void OnShow(TutorialStep previousStep)
	{
		base.OnShow(previousStep);
		tapAnywhereBox.GetComponent<SpriteFader>().Hide();

		_tapHereBoxStartPos = tapHereBox.transform.position;

		UnitType[] unitTypes = new UnitType[4] {	
			UnitType.Peasant, 
			UnitType.Footman, 
			UnitType.Archer, 
			UnitType.Knight
		};

		HudActionButton[] arrHudBottomButtons = PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right).PlayerHudManager.unitMenuBar.unitButtons;
			
		//traverse the array to find the index in the menu bar button array to point to with tutorial
		for(int z = 0; z < arrHudBottomButtons.Length; z++)
		{
			// Takes the first button whose type is Peasant and copies only its z depth. If no
			// button matches, the box keeps its position.
			if(arrHudBottomButtons[z].buttonUnitType == UnitType.Peasant)
			{
				tapHereBox.transform.position = new  Vector3(tapHereBox.gameObject.transform.position.x, tapHereBox.gameObject.transform.position.y, arrHudBottomButtons[z].transform.position.z);
				break;
			}
		}
			
		_activePlayer.PlayerHudManager.ShowMenuBars();
		GameManager.Current.HidePauseButton(false, true);
		
		// Also hides the opposing player's menu bars, so only the trainee's HUD is shown.
		PlayerManager.Current.GetEnemyPlayer(_activePlayer).PlayerHudManager.HideMenuBars();

		if(!secondStep)
		{
			GameNoticeManager.Current.AddMessage("Try building a peasant. They gather resources for you!", -1, GameNoticeManager.GameNoticePosition.Tutorial);
		}
		else
		{
			GameNoticeManager.Current.AddMessage("Your peasants gather resources only once, so keep training them!", -1, GameNoticeManager.GameNoticePosition.Tutorial);
		}
		
		PlaySubStep(TrainPeasantsSubSteps.SelectOnePeasant);
	}
	
	public void StepDone()
	{
		StartCoroutine("StepDoneCR");
	}

	public override void OnHide(TutorialStep nextStep, bool cancelled)
	{
		base.OnHide(nextStep, cancelled);
	}
	
	private System.Collections.IEnumerator StepDoneCR()
	{
		//if this is step 2, prepare the game for play
		if(secondStep)
		{
			_activePlayer.PlayerHudManager.HideMenuBars();
			_unitsMenuBarBottomButton.SetUnlocked(HudBottomButtonStates.Normal);
			ResetButtons();
			UnitManager.Current.ResetOverrideUnitCap();
			GameManager.Current.HidePauseButton(true, true);
		}
		
		GameNoticeManager.Current.RemoveAllMessagesAndAnimateOut(0.5f);
		// Waits one second so the 0.5 second message animation finishes before NotifyStepFinished.
		yield return new WaitForSeconds(1.0f);
		NotifyStepFinished();
	}
}
