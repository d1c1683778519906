/*
 * Drives one player's unit spawn bar: up to five unit buttons, a bottom button that either opens
 * the special menu or aborts, a super weapon count badge, and a spawn zone. Initialize builds and
 * lays out the buttons from the player's selected units, then starts a per-frame coroutine that
 * draws each button's cooldown. Tapping a unit button queues that unit. Once the queue reaches the
 * lower spawn limit, the spawn zone and the abort state turn on, and tapping the zone spawns the
 * queue and clears it. Messenger events refresh button states and the badge while the component is
 * enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitMenuBar : MenuBar
{
	public PlayerHUDManager			playerHudManager;

	public GameObject				unitActionButtonPrefab;
	public HudActionButton[]		unitButtons;
	
	public UIActionBtn				hudBarBg;
	public HudBottomButton			hudBottomButton;			// This button accesses the special menu from default menu bar
	public PackedSprite				availableSuperWeaponCountBadge;
	
	public bool						invertButtonPlacements = false;

	/// <summary>
	/// When false, ShowSuperWeaponCountBadge leaves the badge hidden, so switching between the back
	/// and abort states cannot bring it back.
	/// </summary>
	private bool					_availableSuperWeaponCountBadgeEnabled = true;
	
	// These are the spawn zone stuff.
	public SpawnZone				spawnZone;

	/// <summary>
	/// Stops a second UpdateUnitCooldowns coroutine from starting; only StopCooldownUpdate clears
	/// it.
	/// </summary>
	private bool					_cooldownUpdateRunning = false;
	/// <summary>
	/// Minimum total queue size at which the spawn zone turns on; Initialize sets it to 1.
	/// </summary>
	private int						_lowerUnitSpawnLimit;
	/// <summary>
	/// Set at the end of Initialize. Later calls skip creating buttons and subscribing handlers, so
	/// a click is not handled twice.
	/// </summary>
	private bool					_initialized = false;
	
	private void OnEnable()
	{
		// Every listener added here has a matching removal in OnDisable, so a disabled bar
		// receives no events.
		Messenger.AddListener("NotifyGameEnded", OnNotifyGameEnded);
		Messenger<UnitBase, UnitBase>.AddListener("NotifyUnitDied", OnNotifyUnitDied);
		Messenger<UnitBase>.AddListener("NotifyUnitDespawned", OnNotifyUnitDespawned);
		Messenger<SuperWeaponType, Player>.AddListener("NotifySuperWeaponReadyToFire", OnNotifySuperWeaponReadyToFire);
		Messenger<Player>.AddListener("NotifyPlayerFiredMissile", OnNotifyPlayerFiredMissile);
		Messenger<Player>.AddListener("NotifyPlayerFiredMagic", OnNotifyPlayerFiredMagic);
		Messenger<UnitType, Player>.AddListener("NotifyUnitAvailable", OnNotifyUnitAvailable);
		Messenger<BuildingUnit>.AddListener("NotifyBuildingDestroyed", OnNotifyBuildingDestroyed);
		Messenger<SuperWeaponType, Player>.AddListener("NotifySuperWeaponOnCooldown", OnNotifySuperWeaponOnCooldown);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("NotifyGameEnded", OnNotifyGameEnded);
		Messenger<UnitBase, UnitBase>.RemoveListener("NotifyUnitDied", OnNotifyUnitDied);
		Messenger<UnitBase>.RemoveListener("NotifyUnitDespawned", OnNotifyUnitDespawned);
		Messenger<SuperWeaponType, Player>.RemoveListener("NotifySuperWeaponReadyToFire", OnNotifySuperWeaponReadyToFire);
		Messenger<Player>.RemoveListener("NotifyPlayerFiredMissile", OnNotifyPlayerFiredMissile);
		Messenger<Player>.RemoveListener("NotifyPlayerFiredMagic", OnNotifyPlayerFiredMagic);
		Messenger<UnitType, Player>.RemoveListener("NotifyUnitAvailable", OnNotifyUnitAvailable);
		Messenger<BuildingUnit>.RemoveListener("NotifyBuildingDestroyed", OnNotifyBuildingDestroyed);
		Messenger<SuperWeaponType, Player>.RemoveListener("NotifySuperWeaponOnCooldown", OnNotifySuperWeaponOnCooldown);
	}

	private void OnNotifySuperWeaponOnCooldown(SuperWeaponType superWeaponType, Player player)
	{
		// Super weapon and tower events arrive for both players, so these handlers ignore any
		// player other than this bar's.
		if(player == playerHudManager.player)
		{
			UpdateSuperWeaponBadgeCount();
		}
	}
	
	private void OnNotifySuperWeaponReadyToFire(SuperWeaponType superWeaponType, Player player)
	{
		if (player == playerHudManager.player)
		{
			UpdateSuperWeaponBadgeCount();
		}
	}
	
	private void OnNotifyPlayerFiredMissile (Player player)
	{
		if (player == playerHudManager.player)
		{
			UpdateSuperWeaponBadgeCount();
		}
	}

	private void OnNotifyPlayerFiredMagic (Player player)
	{
		if (player == playerHudManager.player)
		{
			UpdateSuperWeaponBadgeCount();
		}
	}
	
	private void OnNotifyUnitAvailable(UnitType unitType, Player player)
	{
		if (player == playerHudManager.player)
		{
			UpdateButtonState(unitType);
		}
	}
	
	private void InvertHUDIfNeeded()
	{
		// Only the left-side player's bar is mirrored around its background, and the badge
		// position is inverted relative to the bottom button.
		if (playerHudManager.player.PlayerSide == PlayerSide.Left)
		{
			PositionObjectUtility.FlipObjectBasedOnORootObject(transform, hudBarBg.transform);
			PositionObjectUtility.InvertLocalPositionBasedOnORootObject(hudBottomButton.transform, availableSuperWeaponCountBadge.transform);
		}
	}

	public void TurnOffHUD()
	{
		spawnZone.TurnOff(false);
	}
	
	public void StartCooldownUpdate()
	{
		// Does nothing when the loop is already running or before a player is assigned.
		if (_cooldownUpdateRunning || playerHudManager.player == null)
		{
			return;
		}
			_cooldownUpdateRunning = true;
		StartCoroutine(UpdateUnitCooldowns());
	}
	
	public void SetLowerUnitSpawnLimit(int limit)
	{
		_lowerUnitSpawnLimit = limit;
	}

	public void DisableSuperWeaponBadgeCount()
	{
		_availableSuperWeaponCountBadgeEnabled = false;
		HideSuperWeaponCountBadge();
	}
	
	public void EnableSuperWeaponBadgeCount()
	{
		_availableSuperWeaponCountBadgeEnabled = true;
		ShowSuperWeaponCountBadge();
		UpdateSuperWeaponBadgeCount();
	}

	private void OnNotifyGameEnded()
	{
		// Clean-up any lingering HUD elements.
		// Anything that isn't normally re-initialized when switching scenes probably needs to be handled here.
		DisableBar();
	}

	public void DisableBar()
	{
		// Stops the cooldown loop, hides the spawn zone and count labels, then locks every unit
		// button and the bottom button; Initialize unlocks them again.
		StopCooldownUpdate();
		ResetUnitMenuBar();
		
		foreach (HudActionButton btn in unitButtons)
		{
			btn.SetLocked(HudActionButtonState.Disabled);
		}
		
		hudBottomButton.SetButtonState(HudBottomButtonStates.Disabled);
	}

	private void StopCooldownUpdate()
	{
		// StopAllCoroutines ends every coroutine started on this component, not only the cooldown
		// loop.
		StopAllCoroutines();
		_cooldownUpdateRunning = false;
	}
	
	private void OnNotifyBuildingDestroyed(BuildingUnit buildingUnit)
	{
		if (buildingUnit.ownedByPlayer == playerHudManager.player)
		{
			UpdateSuperWeaponBadgeCount();
		}
	}
	
	private void ResetUnitMenuBar()
	{
		spawnZone.TurnOff(false);

		foreach (HudActionButton btn in unitButtons)
		{
			btn.ClearCountText(false);
		}
	}

	private void OnNotifyUnitDied(UnitBase unit, UnitBase killedBy)
	{
		UpdateButtonState(unit.unitType);
	}

	private void OnNotifyUnitDespawned(UnitBase unit)
	{
		UpdateButtonState(unit.unitType);
	}

	public void GoToSpecialMenuBarClicked()
	{
		playerHudManager.GoToSpecialMenuBar();
	}
	
	public void Initialize()
	{
		if (!_initialized)
		{
			// Mirroring, event subscriptions and button creation happen only on the first call.
			// Spawn zone setup, button contents and layout are redone on every call.
			InvertHUDIfNeeded();
		}
		
		spawnZone.Initialize(playerHudManager.player.PlayerColor);
		spawnZone.TurnOff(false);
		
		if (!_initialized)
		{
			hudBottomButton.Clicked += GoToSpecialMenuBarClicked;
			hudBottomButton.AbortClicked += AbortUnitButtonPressed;
			spawnZone.Tapped += SpawnZoneTapped;
		}
		
		SetLowerUnitSpawnLimit(1);

		if (!_initialized)
		{
			// Five buttons are always created; those beyond the selected-unit count are hidden
			// below.
			unitButtons = new HudActionButton[5];
			for (int i = 0; i < unitButtons.Length; i++)
			{
				unitButtons[i] = InstantiateUtility.Instantiate<HudActionButton>(unitActionButtonPrefab, false);
				unitButtons[i].transform.localPosition = Vector3.zero;
			}
		}

		foreach (HudActionButton button in unitButtons)
		{
			button.SetUnlocked();
		}
		
		for (int i = 0; i < 5; i++)
		{
			// Button i stays active only when i is below the selected-unit count; for example,
			// three units activate buttons 0 to 2.
			if (i > playerHudManager.player.SelectedUnits.Count - 1)
			{
				unitButtons[i].gameObject.SetActive(false);
			}
			else
			{
				unitButtons[i].gameObject.SetActive(true);
			}
		}
				
		bool centerUnits = false;
				
		// Only a full set of five selected units asks for a centered layout.
		if (playerHudManager.player.SelectedUnits.Count >= 5)
		{
			centerUnits = true;
		}
		
		UpdateActionButtonPositionsAndScale(centerUnits);
		
		// Note that the units are arranged so that the LAST unit in the row has the highest priority and the right-most position.
		int buttonPosition = 4;
		// With three selected units, buttons 2, 1 and 0 are parented to positions 4, 3 and 2, so
		// the row fills from the right-most slot.
		int unitIndex = playerHudManager.player.SelectedUnits.Count - 1;
		foreach(SelectedUnit unit in playerHudManager.player.SelectedUnits)
		{
			unitButtons[unitIndex].transform.parent = buttonPositions[buttonPosition].transform;
			unitButtons[unitIndex].transform.localPosition = Vector3.zero;
			unitButtons[unitIndex].transform.localScale = Vector3.one;
			unitIndex--;
			buttonPosition--;
			
		}
		
		// Sorts a copy by build cost, leaving the player's list order untouched. Button 0, the
		// left-most filled slot, gets the cheapest unit, and the button at position 4 gets the
		// most expensive.
		List<SelectedUnit> playerUnits = new List<SelectedUnit>(playerHudManager.player.SelectedUnits);
		
		playerUnits.Sort((u1, u2) => 
		                			{
									int u1BuildCost = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(u1.unitType).buildCost;
									int u2BuildCost = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(u2.unitType).buildCost;
			              						return u1BuildCost.CompareTo(u2BuildCost);
									}
		            );
		
		int playerUnitsIndex = 0;
		foreach(SelectedUnit unit in playerUnits)
		{
			unitButtons[playerUnitsIndex].Initialize(playerHudManager.player, unit.unitType, this);
			playerUnitsIndex++;
		}

		foreach (HudActionButton btn in unitButtons)
		{
			// Set button colors.
			btn.SetCostText(UnitManager.Current.GetUnitBuildCost(btn.buttonUnitType));
			btn.SetButtonState(HudActionButtonState.Ready);
			// Subscribed only on the first call, so repeated Initialize calls do not queue several
			// units per click.
			if(!_initialized)
				btn.Clicked += UnitActionButtonClicked;
		}
		
		hudBottomButton.Initialize(playerHudManager.player.PlayerColor, playerHudManager.player.PlayerSide, this);

		TurnUnitBackButtonOn();
		
		// Turns the zone and labels off. ClearUnitQueue below then empties the player's queue and
		// recomputes buttons, zone and bottom button from that empty queue.
		ResetUnitMenuBar();

		// Enable the bar.
		EnableSuperWeaponBadgeCount();
		UpdateSuperWeaponBadgeCount();
		StartCooldownUpdate();
		ClearUnitQueue();

		_initialized = true;
	}

	private void SpawnZoneTapped(Vector3 clickPosition)
	{
		// Notify the GameManager to spawn the units.
		GameManager.Current.SpawnQueuedUnits(playerHudManager.player, clickPosition);
		// With the queue empty and the lower limit at 1, UpdateLabelsAndHitZone turns the zone off
		// and restores the normal bottom button.
		ClearUnitQueue();
	}

	//Unit Action Button click delegate from HUD bottom menu
	private void UnitActionButtonClicked(HudActionButton sender)
	{
		// Add the queued unit and update the button states. If we can't add it, just abort.
		if (!TryAddingUnitToQueue(sender.buttonUnitType))
		{
			// On success TryAddingUnitToQueue has already refreshed the buttons and the spawn
			// zone, so nothing is left to do either way.
			return;
		}
	}
	
	private void OnDestroy()
	{
		// Removes the delegates added in Initialize; the Messenger listeners are removed in
		// OnDisable.
		foreach (HudActionButton btn in unitButtons)
		{
			btn.Clicked -= UnitActionButtonClicked;
		}
		
		spawnZone.Tapped -= SpawnZoneTapped;
		hudBottomButton.Clicked -= GoToSpecialMenuBarClicked;
		hudBottomButton.AbortClicked -= AbortUnitButtonPressed;
	}

	public void UpdateSuperWeaponBadgeCount()
	{
		// Each of the missile and magic towers adds one if it is not destroyed and its cooldown
		// has no time left, giving 0, 1 or 2.
		int weaponCount = 0;

		if(!playerHudManager.player.missileTower.IsKilled)
		{
			if (SuperWeaponManager.Current.GetSuperWeaponCooldown(SuperWeaponType.Missile,
				                                                      playerHudManager.player.PlayerSide)
				.GetTimeRemaining() <= 0f)
			{
				weaponCount++;
			}
		}

		if (!playerHudManager.player.magicTower.IsKilled)
		{
			if (SuperWeaponManager.Current.GetSuperWeaponCooldown(SuperWeaponType.FrostboltRain,
				                                                      playerHudManager.player.PlayerSide)
				.GetTimeRemaining() <= 0f)
			{
				weaponCount++;
			}
		}

		// The count is used as the badge's animation index, and the animation is not restarted
		// when it already shows that count.
		if(availableSuperWeaponCountBadge.CurAnimIndex != weaponCount)
		{
			availableSuperWeaponCountBadge.PlayAnim(weaponCount);
		}
	}

	private IEnumerator UpdateUnitCooldowns()
	{
		while(true)
		{
			foreach (HudActionButton unitActionButton in unitButtons)
			{
				if (unitActionButton.gameObject.activeInHierarchy)
				{
					// We invert it to get the cooldown starting at '1' and going down to '0'
					float percentage = 1f - (UnitManager.Current.GetUnitCooldownForPlayer(playerHudManager.player, unitActionButton.buttonUnitType)
						/ CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitActionButton.buttonUnitType).buildCooldown);
					// With 3 s remaining of a 12 s build cooldown, the button gets 1 − 3/12 =
					// 0.75, and 1 once the cooldown has run out.
					unitActionButton.SetCooldown(percentage);
				}
			}
			
			// Yields once per pass, so active buttons refresh every frame until StopCooldownUpdate
			// ends the loop.
			yield return null;
		}
	}
	
	public void UpdateAllButtonStates()
	{
		foreach (HudActionButton btn in unitButtons)
		{
			// Hidden buttons are skipped because they carry no selected unit.
			if (btn.gameObject.activeInHierarchy)
			{
				UpdateButtonState(btn);
			}
		}
	}

	public void UpdateButtonState(UnitType unitType)
	{
		foreach (HudActionButton btn in unitButtons)
		{
			// Every button with a matching unit type is updated, not just the first.
			if (btn.buttonUnitType == unitType)
			{
				UpdateButtonState(btn);
			}
		}
	}

	private void UpdateButtonState(HudActionButton btn)
	{
		// The cap check comes first: a capped unit type shows MaxedOut whatever the player's
		// resources.
		if (UnitManager.Current.IsUnitCapReachedAddingSpawnQueueSize(playerHudManager.player, btn.buttonUnitType))
		{
			btn.SetButtonState(HudActionButtonState.MaxedOut);
		}
		else
		{
			UpdateButtonStateCooldownBased(btn);
		}
	}

	private void UpdateButtonStateCooldownBased(HudActionButton btnInfo)
	{
			// Only resources against build cost decide Ready or Disabled here; cooldown progress
			// is drawn by UpdateUnitCooldowns.
			if (playerHudManager.player.Resources >= UnitManager.Current.GetUnitBuildCost(btnInfo.buttonUnitType))
			{
				btnInfo.SetButtonState(HudActionButtonState.Ready);
			}
			else
			{
				btnInfo.SetButtonState(HudActionButtonState.Disabled);
			}
	}
	
	private bool TryAddingUnitToQueue(UnitType unitType)
	{
		// GameManager decides whether the unit may join the queue; if it refuses, nothing on the
		// bar changes.
		if(GameManager.Current.AddUnitToSpawnQueue(playerHudManager.player, unitType))
		{
			UpdateAllButtonStates();
			UpdateLabelsAndHitZone();
			return true;
		}
		
		return false;
	}

	public void AbortUnitButtonPressed()
	{
		// Just clear the queue.
		ClearUnitQueue();
		// Broadcast only after the queue has been cleared and the bar refreshed.
		Messenger<Player>.Invoke("NotifyPlayerAbortedUnit", playerHudManager.player);
	}

	public void ClearUnitQueue()
	{
		GameManager.Current.ClearQueuedUnits(playerHudManager.player);
		UpdateAllButtonStates();
		UpdateLabelsAndHitZone();
	}

	private void UpdateLabelsAndHitZone()
	{
		int totalSpawnQueueSize = UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(playerHudManager.player);
		// With the default limit of 1, queueing any unit turns the zone on and switches the bottom
		// button to abort, which also hides the badge. An empty queue reverses both.
		if(totalSpawnQueueSize >= _lowerUnitSpawnLimit)
		{
			spawnZone.TurnOn();
			TurnUnitAbortButtonOn();
		}
		else
		{
			spawnZone.TurnOff(true);
			TurnUnitBackButtonOn();
		}
		
		// Update the cost and count labels on the unit buttons.
		foreach (HudActionButton btn in unitButtons)
		{
			int spawnQueueSize = UnitManager.Current.GetUnitsSpawnQueueSizeForPlayer(playerHudManager.player, btn.buttonUnitType);
			// Buttons with nothing queued lose their count label instead of showing 0.
			if(spawnQueueSize > 0)
			{
				btn.SetCountText(spawnQueueSize);
			}
			else
			{
				btn.ClearCountText(true);
			}
		}
	}

	private void HideSuperWeaponCountBadge()
	{
		availableSuperWeaponCountBadge.Hide(true);
	}
	
	private void ShowSuperWeaponCountBadge()
	{
		if (_availableSuperWeaponCountBadgeEnabled)
		{
			availableSuperWeaponCountBadge.Hide(false);
		}
	}
	
	public void TurnUnitBackButtonOn()
	{
		hudBottomButton.SetButtonState(HudBottomButtonStates.Normal);
		ShowSuperWeaponCountBadge();
	}

	private void TurnUnitAbortButtonOn()
	{
		hudBottomButton.SetButtonState(HudBottomButtonStates.Abort);
		HideSuperWeaponCountBadge();
	}
}
