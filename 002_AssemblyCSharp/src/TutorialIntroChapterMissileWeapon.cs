/*
 * Runs the tutorial step that teaches firing the missile super weapon at four weakened enemy
 * footmen. OnShow makes the player's home base and towers indestructible, shows the HUD, places
 * the hint boxes and range indicators, shortens the super weapon cooldowns, spawns the targets and
 * enters SelectSuperWeaponBar. The Messenger handlers, subscribed only while the component is
 * enabled, move a private sub-step from SelectSuperWeaponBar to SelectSuperWeapon to
 * FireSuperWeapon, and back again when the player switches to the unit bar or aborts. PlaySubStep
 * sets that sub-step and fades the hints for it. After four deaths during FireSuperWeapon,
 * DefeatedEnemySoldiers undoes OnShow's changes, waits one second and calls NotifyStepFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialIntroChapterMissileWeapon : CRIntroChapterTutorialStep
{
	/// <summary>
	/// Hint objects, each read through GetComponent&lt;SpriteFader&gt;() and used directly, so each
	/// must carry a SpriteFader.
	/// </summary>
	public GameObject tapHereMenuBox;
	public GameObject tapAndHoldBox;
	public GameObject tapHereMissileBox;
	/// <summary>
	/// Moved in OnShow to the missile border zones reported by SuperWeaponManager, and faded in
	/// only for FireSuperWeapon.
	/// </summary>
	public GameObject rightRangeIndicator;
	public GameObject leftRangeIndicator;
	
	private Vector3	_tapHereBoxStartPos;
	private Vector3	_tapHereMenuBoxStartPos;
	private float 	__fadeTime = 0.5f;
	/// <summary>
	/// Every event handler checks this value, so an event moves the flow only from the sub-step
	/// that expects it.
	/// </summary>
	private UseMissileTowerSubSteps _currentSubStep;
	/// <summary>
	/// Deaths counted during FireSuperWeapon. OnShow resets it to 0, and reaching 4 ends the step.
	/// </summary>
	private int _enemiesKilled;
	public float	tapHereBoxDelay = 0.5f;
	public float	tapHereBoxdistance = 0.5f;
	private int		dir = 1;
	
	private enum UseMissileTowerSubSteps
	{
		SelectSuperWeaponBar,
		SelectSuperWeapon,
		FireSuperWeapon,
		DefeatedEnemySoldiers,
		Unknown
	}
	
	public override void Initialize(TutorialChapter tutorialChapter)
	{
		base.Initialize(tutorialChapter);
	}
	
	private LivingUnit[] _spawnedUnits = new LivingUnit[4];
	
	// Event Handling
	private void OnEnable()
	{
		// Each listener added here is removed in OnDisable under the same name and signature. A
		// listener added without a matching removal would stay registered after the step is
		// disabled.
		Messenger<Player>.AddListener("NotifyPlayerSwitchedToSuperWeaponsBar", OnNotifyPlayerSwitchedToSuperWeaponsBar);
		Messenger<Player>.AddListener("NotifyPlayerSwitchedToUnitBar", OnNotifyPlayerSwitchedToUnitBar);
		Messenger<Player, SuperWeaponType>.AddListener("NotifyPlayerSelectedSpecialWeapon", OnNotifyPlayerSelectedSpecialWeapon);
		Messenger<Player>.AddListener("NotifyPlayerAbortedSpecialWeapon", OnNotifyPlayerAbortedSpecialWeapon);
		Messenger<UnitBase, UnitBase>.AddListener("NotifyUnitDied", OnNotifyUnitDied);
		Messenger<Player>.AddListener("NotifyPlayerMissileDealtDamage", OnNotifyPlayerMissileDealtDamage);
		Messenger<Player>.AddListener("NotifyPlayerFiredMissile", OnNotifyPlayerFiredMissile);
	}
	
	private void OnDisable()
	{
		Messenger<Player>.RemoveListener("NotifyPlayerSwitchedToSuperWeaponsBar", OnNotifyPlayerSwitchedToSuperWeaponsBar);
		Messenger<Player>.RemoveListener("NotifyPlayerSwitchedToUnitBar", OnNotifyPlayerSwitchedToUnitBar);
		Messenger<Player, SuperWeaponType>.RemoveListener("NotifyPlayerSelectedSpecialWeapon", OnNotifyPlayerSelectedSpecialWeapon);
		Messenger<Player>.RemoveListener("NotifyPlayerAbortedSpecialWeapon", OnNotifyPlayerAbortedSpecialWeapon);
		Messenger<Player>.RemoveListener("NotifyPlayerMissileDealtDamage", OnNotifyPlayerMissileDealtDamage);
		Messenger<UnitBase, UnitBase>.RemoveListener("NotifyUnitDied", OnNotifyUnitDied);
		Messenger<Player>.RemoveListener("NotifyPlayerFiredMissile", OnNotifyPlayerFiredMissile);
	}
	
	private void OnNotifyPlayerMissileDealtDamage(Player player)
	{
		// Brings the tap-and-hold hint back after a missile hit, but only before the first death
		// is counted. After that, the hint stays faded out by OnNotifyPlayerFiredMissile.
		if (_currentSubStep == UseMissileTowerSubSteps.FireSuperWeapon && _enemiesKilled == 0)
		{
			tapAndHoldBox.GetComponent<SpriteFader>().FadeIn(0.5f);
		}
	}

	private void OnNotifyUnitDied(UnitBase unit, UnitBase killedBy)
	{
		if (_currentSubStep == UseMissileTowerSubSteps.FireSuperWeapon)
		{
			// Counts any reported death without checking unit or killedBy. On the fourth, the
			// sub-step becomes DefeatedEnemySoldiers, so later deaths no longer count.
			_enemiesKilled ++;
			if (_enemiesKilled >= 4)
			{
				PlaySubStep(UseMissileTowerSubSteps.DefeatedEnemySoldiers);
			}
		}
	}
	
	private void OnNotifyPlayerSelectedSpecialWeapon(Player player, SuperWeaponType superWeaponType)
	{
		// superWeaponType is not checked, so selecting any special weapon advances the flow.
		if (_currentSubStep == UseMissileTowerSubSteps.SelectSuperWeapon)
		{
			PlaySubStep(UseMissileTowerSubSteps.FireSuperWeapon);
		}
	}

	private void OnNotifyPlayerFiredMissile(Player player)
	{
		if (_currentSubStep == UseMissileTowerSubSteps.FireSuperWeapon)
		{
			// Hides the hint while a missile is in flight. A hit with zero kills fades it back in.
			tapAndHoldBox.GetComponent<SpriteFader>().FadeOut(0.5f);
		}
	}

	private void OnNotifyPlayerSwitchedToUnitBar(Player player)
	{
		// Leaving for the unit bar from either later sub-step restarts at SelectSuperWeaponBar,
		// which shows the menu hint again.
		if (_currentSubStep == UseMissileTowerSubSteps.SelectSuperWeapon ||
			_currentSubStep == UseMissileTowerSubSteps.FireSuperWeapon)
		{
			PlaySubStep(UseMissileTowerSubSteps.SelectSuperWeaponBar);
		}
	}
	
	private void OnNotifyPlayerAbortedSpecialWeapon(Player player)
	{
		if (_currentSubStep == UseMissileTowerSubSteps.FireSuperWeapon)
		{
			PlaySubStep(UseMissileTowerSubSteps.SelectSuperWeapon);
		}
	}
	
	private void OnNotifyPlayerSwitchedToSuperWeaponsBar(Player player)
	{
		if (_currentSubStep == UseMissileTowerSubSteps.SelectSuperWeaponBar)
		{
			PlaySubStep(UseMissileTowerSubSteps.SelectSuperWeapon);
		}
	}

	// Tutorial Chapter State Machine
	private void PlaySubStep(UseMissileTowerSubSteps newStep, object args = null) 
	{
		// Unity runs a coroutine synchronously up to its first yield. So _currentSubStep and the
		// fades are already updated when this returns, and only DefeatedEnemySoldiers delays
		// anything.
		StartCoroutine(PlaySubStepCR(newStep, args));
	}

	private IEnumerator PlaySubStepCR(UseMissileTowerSubSteps newStep, object args = null) 
	{
		// Set before the switch, so a handler raised by any of the calls below already sees the
		// new sub-step.
		_currentSubStep = newStep;

		switch (newStep)
		{
			case UseMissileTowerSubSteps.SelectSuperWeaponBar:
				
				EnableMissileSuperWeapon(true);

				tapHereMenuBox.GetComponent<SpriteFader>().FadeIn(0.5f);
				tapAndHoldBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				tapHereMissileBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				break;
			case UseMissileTowerSubSteps.SelectSuperWeapon:
				tapAndHoldBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				tapHereMenuBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				tapHereMissileBox.GetComponent<SpriteFader>().FadeIn(0.5f);
				rightRangeIndicator.GetComponent<SpriteFader>().FadeOut(0.5f);
				leftRangeIndicator.GetComponent<SpriteFader>().FadeOut(0.5f);

				// Unlocks the special weapons bar button, which DisableAllButtons in OnShow leaves
				// disabled until here.
				_specialWeaponsMenuBarBottomButton.SetUnlocked(HudBottomButtonStates.Normal);
				EnableMissileSuperWeapon(true);
				break;
			case UseMissileTowerSubSteps.FireSuperWeapon:
				tapHereMenuBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				tapHereMissileBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				tapAndHoldBox.GetComponent<SpriteFader>().FadeIn(0.5f);
				rightRangeIndicator.GetComponent<SpriteFader>().FadeIn(0.5f);
				leftRangeIndicator.GetComponent<SpriteFader>().FadeIn(0.5f);

				break;
			case UseMissileTowerSubSteps.DefeatedEnemySoldiers:
				tapAndHoldBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				tapHereMenuBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				tapHereMissileBox.GetComponent<SpriteFader>().FadeOut(0.5f);
				rightRangeIndicator.GetComponent<SpriteFader>().FadeOut(0.5f);
				leftRangeIndicator.GetComponent<SpriteFader>().FadeOut(0.5f);
				// Undoes the 1.0 cooldown override applied in OnShow.
				SuperWeaponManager.Current.ResetSuperWeaponsCooldownOverride();

				// Restores the destructibility that OnShow switched off for the tutorial.
				_activePlayer.homeBase.Indestructible = false;
				_activePlayer.magicTower.Indestructible = false;
				_activePlayer.missileTower.Indestructible = false;

				GameNoticeManager.Current.RemoveAllMessagesAndAnimateOut(0.5f);
				_activePlayer.PlayerHudManager.HideMenuBars();
				GameManager.Current.HidePauseButton(true, true);
				ResetButtons();
				// The one-second wait lets the 0.5 second fades and the message animation finish
				// before the chapter moves on.
				yield return new WaitForSeconds(1.0f);
				NotifyStepFinished();
				break;
		}

		yield return null;
	}
	
	public override void OnShow(TutorialStep previousStep)
	{
		base.OnShow(previousStep);
		_enemiesKilled = 0;
		// Keeps the player's buildings standing while the spawned footmen are on the field.
		_activePlayer.homeBase.Indestructible = true;
		_activePlayer.magicTower.Indestructible = true;
		_activePlayer.missileTower.Indestructible = true;
		_activePlayer.PlayerHudManager.GoToUnitMenuBar();
		_activePlayer.PlayerHudManager.ShowMenuBars();
		GameManager.Current.HidePauseButton(false, true);
		
		rightRangeIndicator.transform.position =  SuperWeaponManager.Current.rightBorderZoneMissile.position;
		leftRangeIndicator.transform.position =  SuperWeaponManager.Current.leftBorderZoneMissile.position;

		rightRangeIndicator.GetComponent<SpriteFader>().Hide();
		leftRangeIndicator.GetComponent<SpriteFader>().Hide();
		
		// These two right-side cooldowns are consumed before the override below shortens cooldowns
		// to 1.0.
		SuperWeaponManager.Current.GetSuperWeaponCooldown(SuperWeaponType.Missile, PlayerSide.Right).ConsumeCooldown();
		SuperWeaponManager.Current.GetSuperWeaponCooldown(SuperWeaponType.FrostboltRain, PlayerSide.Right).ConsumeCooldown();

		tapHereMenuBox.GetComponent<SpriteFader>().Hide();
		tapAndHoldBox.GetComponent<SpriteFader>().Hide();
		tapHereMissileBox.GetComponent<SpriteFader>().Hide();
		
		GameNoticeManager.Current.AddMessage("Look! Enemy troops are hiding. Take them out using your missile tower.", -1, GameNoticeManager.GameNoticePosition.Tutorial);

		// Make Cooldowns for both missile towers really quick
		SuperWeaponManager.Current.OverrideSuperWeaponCooldowns(1.0f);

		// Keeps the box's own x and y and copies only the z depth of the right player's missile
		// tower button. The next line does the same for the menu box and the unit bar's bottom
		// button.
		tapHereMissileBox.transform.position = new Vector3(tapHereMissileBox.transform.position.x,tapHereMissileBox.transform.position.y, PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right).PlayerHudManager.superWeaponMenuBar.missileTowerButton.gameObject.transform.position.z);
		tapHereMenuBox.transform.position = new Vector3(tapHereMenuBox.transform.position.x,tapHereMenuBox.transform.position.y, PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right).PlayerHudManager.unitMenuBar.hudBottomButton.transform.position.z);

		// Buttons are disabled first and the missile weapon is re-enabled afterwards. The first
		// sub-step starts last, so its fades override the Hide calls above.
		DisableAllButtons();
		EnableMissileSuperWeapon(true);
		SpawnEnemies();

		PlaySubStep(UseMissileTowerSubSteps.SelectSuperWeaponBar);
	}
	
	private void SpawnEnemies()
    {
		// The four footmen are written into slots 0 to 3 of the list returned for the enemy
		// player, and the loop then walks the whole list.
		List<LivingUnit> spawnedUnits = UnitManager.Current.GetSpawnedUnitsForPlayer(_enemyPlayer);

		spawnedUnits[0] = UnitManager.Current.SpawnUnit(UnitType.Footman, _enemyPlayer, _activePlayer, new Vector3(3.483458f, 0.05f, 3.674350f));
		spawnedUnits[1] =UnitManager.Current.SpawnUnit(UnitType.Footman, _enemyPlayer, _activePlayer, new Vector3(-2.5f, 0.05f, 1.674350f));
		spawnedUnits[2] = UnitManager.Current.SpawnUnit(UnitType.Footman, _enemyPlayer, _activePlayer, new Vector3(-2.885105f, 0.05f, -4.703562f));
		spawnedUnits[3] = UnitManager.Current.SpawnUnit(UnitType.Footman, _enemyPlayer, _activePlayer, new Vector3(2f, 0.05f, -4f));

		for (int i = 0; i < spawnedUnits.Count; i ++)
        {
			// Cuts every listed unit's max health to a fifth, so a unit with 100 max health gets
			// 20, making each footman quick to kill with missiles.
			spawnedUnits[i].SetMaxHealth(spawnedUnits[i].MaxHealth * 0.2f, true);
			spawnedUnits[i].MakeDummyTarget();
		}
	}
}
