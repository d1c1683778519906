/*
 * HUD bar for one player's two super weapons, the missile and the frostbolt rain. Initialize
 * resets the buttons, spawn zone, cast bar and bottom button on every call, but attaches event
 * handlers only on the first call; OnDestroy detaches them. Selecting a ready weapon highlights
 * its button, turns the spawn zone on and switches the bottom button to Abort. A tap then fires
 * frostbolt rain at the tap point, while a press starts charging a missile whose power grows with
 * hold time until release or full charge fires it. Firing, aborting or losing the matching tower
 * all return the bar to no active weapon, and Messenger notifications for game end, building
 * destruction and readiness keep button states current.
 */
using UnityEngine;
using System.Collections;

public class SuperWeaponMenuBar : MenuBar {
	
	// outlets
	public PlayerHUDManager playerHudManager;
	
	public HudActionButton missileTowerButton;
	public HudActionButton magicTowerButton;
	
	public HudBottomButton hudBottomButton;
	
	public UIActionBtn hudBarBg;
	
	public CastBar castBar;
	
	// Missile properties
	private Vector3 _missileStartPosition;
	/// <summary>
	/// True from the press until the missile fires or aiming is aborted; the power coroutine keeps
	/// looping only while it holds.
	/// </summary>
	private bool _aimingMissile;
    private float _currentMissileFirePower;
    /// <summary>
    /// Power cap, reached after _aimMaxTime seconds of holding.
    /// </summary>
    private float _maximumFirePower = 1f;
	
	private float _aimMaxTime = 1.5f;
    /// <summary>
    /// Time.time when charging began; the power ramp is measured from it.
    /// </summary>
    private float _missileFireTime;
    
   
	// State
	private SuperWeaponType _activeSuperWeapon;
	
	// Spawn zone
	public SpawnZone spawnZone;
	
	// Most logic should only run once
	private bool _initialized = false;
	
	// Cooldowns read from the SuperWeaponManager.
	private Cooldown _missileTowerCooldown;
	private Cooldown _magicTowerCooldown;	
	
	/// <summary>
	/// Listeners exist only while the bar is enabled and are removed in OnDisable with the same
	/// names and handlers.
	/// </summary>
	private void OnEnable() {
		Messenger.AddListener("NotifyGameEnded", OnNotifyGameEnded);
		Messenger<BuildingUnit>.AddListener("NotifyBuildingDestroyed", OnNotifyBuildingDestroyed);		
		Messenger<SuperWeaponType, Player>.AddListener("NotifySuperWeaponReadyToFire", OnNotifySuperWeaponReadyToFire);
	}

	private void OnDisable() {
		Messenger.RemoveListener("NotifyGameEnded", OnNotifyGameEnded);
		Messenger<BuildingUnit>.RemoveListener("NotifyBuildingDestroyed", OnNotifyBuildingDestroyed);		
		Messenger<SuperWeaponType, Player>.RemoveListener("NotifySuperWeaponReadyToFire", OnNotifySuperWeaponReadyToFire);
	}
	
	/// <summary>
	/// Only the left player's bar is mirrored, relative to hudBarBg.
	/// </summary>
	public void InvertHUDIfNeeded() {
        if(playerHudManager.player.PlayerSide == PlayerSide.Left)
            PositionObjectUtility.FlipObjectBasedOnORootObject(transform, hudBarBg.transform);
	}
	
	public void TurnOffHUD(){
			
		spawnZone.TurnOff(false);
		
	}
	
	private bool _spawnZoneVisible;
	
	private void OnNotifyGameEnded() {
		DisableBar();
	}
	
	public void DisableBar() {
		// Stopping coroutines and clearing the aiming flag ends any missile charge, so it cannot fire after the game has ended.
		StopAllCoroutines();
		_aimingMissile = false;
		castBar.Hide();
		missileTowerButton.SetLocked(HudActionButtonState.Disabled);
		magicTowerButton.SetLocked(HudActionButtonState.Disabled);
		hudBottomButton.SetButtonState(HudBottomButtonStates.Disabled);
	}
	
	private void OnNotifySuperWeaponReadyToFire(SuperWeaponType superWeaponType, Player player) {
		if (player == playerHudManager.player) {
			// The simple set might override a previous OutOfOrder, but
			// the previous method (checking the BuildingUnit's IsKilled)
			// was too prone to race conditions, take note of this
			if (superWeaponType == SuperWeaponType.Missile) {
				if (!player.missileTower.IsKilled)
					missileTowerButton.SetButtonState(HudActionButtonState.Ready);	
			} else if (superWeaponType == SuperWeaponType.FrostboltRain) {
				if (!player.magicTower.IsKilled)
					magicTowerButton.SetButtonState(HudActionButtonState.Ready);	
			}
		}
	}
	
	public SuperWeaponType GetActiveSuperWeapon() {
		return _activeSuperWeapon;
	}
	
	public void GoToUnitMenuBarClicked() {
		playerHudManager.GoToUnitMenuBar();
	}
	
	/// <summary>
	/// May be called repeatedly. Mirroring and every event subscription are guarded by _initialized
	/// so they happen once. Button states, the spawn zone, the cooldown references and the cast bar
	/// are reset on each call.
	/// </summary>
	public void Initialize() {
		if (!_initialized) {
			InvertHUDIfNeeded();
		}
		_activeSuperWeapon = SuperWeaponType.NA;
		
		// Normally this type of logic would only run once, but because of a bug
		// it currently can't.
		missileTowerButton.Initialize(playerHudManager.player, UnitType.MissileTower, this);
		magicTowerButton.Initialize(playerHudManager.player, UnitType.MagicTower, this);	
		missileTowerButton.UnhighlightButton();
		magicTowerButton.UnhighlightButton();
		spawnZone.Initialize(playerHudManager.player.PlayerColor);
		spawnZone.TurnOff(false);
		castBar.Hide();
		
		missileTowerButton.SetUnlocked();
		magicTowerButton.SetUnlocked();
		
		missileTowerButton.SetButtonState(HudActionButtonState.Ready);
		magicTowerButton.SetButtonState(HudActionButtonState.Ready);
		
		missileTowerButton.SetUnlocked();
		magicTowerButton.SetUnlocked();
		
		hudBottomButton.Initialize(playerHudManager.player.PlayerColor, playerHudManager.player.PlayerSide, this);
		
		if (!_initialized) {
			spawnZone.Pressed += SpawnZonePressed;
			spawnZone.Released += SpawnZoneReleased;
			spawnZone.Tapped += SpawnZoneTapped;
		}
		_missileTowerCooldown = SuperWeaponManager.Current.GetSuperWeaponCooldown(SuperWeaponType.Missile, playerHudManager.player.PlayerSide);
		_magicTowerCooldown = SuperWeaponManager.Current.GetSuperWeaponCooldown(SuperWeaponType.FrostboltRain, playerHudManager.player.PlayerSide);
		
		if (!_initialized) {
			_missileTowerCooldown.CooldownUpdated += SuperWeaponCooldownUpdated;
			_magicTowerCooldown.CooldownUpdated += SuperWeaponCooldownUpdated;
		}
		
		if (!_initialized) {
			_missileTowerCooldown.CooldownReady += SuperWeaponCooldownReady;
			_magicTowerCooldown.CooldownReady += SuperWeaponCooldownReady;
		}
		
		if (!_initialized) {
			hudBottomButton.Clicked += GoToUnitMenuBarClicked;
			hudBottomButton.AbortClicked += AbortSuperWeaponButtonClicked;
		}
		
		// The positioning call receives true when the player has five or more selected units: 5
		// gives true, 4 gives false.
		bool usePreviousPositions = false;
		if (playerHudManager.player.SelectedUnits.Count >= 5) {
			usePreviousPositions = true;	
		}
		
		UpdateActionButtonPositionsAndScale(usePreviousPositions);
		
		// Initialize leaves the bottom button in its Abort state even though no weapon is active
		// yet.
		TurnSpecialBottomToAbort();
		
		castBar.Initialize();
		
		_initialized = true;
	}
	
	/// <summary>
	/// The button fill is the elapsed fraction, 1 minus the percent remaining, so 0.25 remaining
	/// shows 0.75. Destroyed towers are skipped, so their OutOfOrder state is not overwritten.
	/// </summary>
	private void SuperWeaponCooldownUpdated(Cooldown cooldown) {
		if (cooldown == _magicTowerCooldown) {
			if (!playerHudManager.player.magicTower.IsKilled)
				magicTowerButton.SetCooldown(1f - cooldown.GetPercentRemaining(true));
		} else if (cooldown == _missileTowerCooldown) {
			if (!playerHudManager.player.missileTower.IsKilled)
				missileTowerButton.SetCooldown(1f - cooldown.GetPercentRemaining(true));
		}
	}
	
	public void SuperWeaponCooldownReady(Cooldown cooldown) {
		if (cooldown == _magicTowerCooldown) {
			if (!playerHudManager.player.magicTower.IsKilled)
				magicTowerButton.SetButtonState(HudActionButtonState.Ready);	
		} else if (cooldown == _missileTowerCooldown) {
			if (!playerHudManager.player.missileTower.IsKilled)
				missileTowerButton.SetButtonState(HudActionButtonState.Ready);	
		}
	}
	
	/// <summary>
	/// Frostbolt rain fires on a tap, while the missile uses the press and release pair instead.
	/// </summary>
	private void SpawnZoneTapped(Vector3 clickPosition) {
		if (_activeSuperWeapon == SuperWeaponType.FrostboltRain) {
			FireFrostboltRain(clickPosition);
		}
	}	
	
	private void SpawnZonePressed(Vector3 clickPosition) {
		if (_activeSuperWeapon == SuperWeaponType.Missile) {
			HandleMissileFiring(clickPosition);
		}
	}
	
	/// <summary>
	/// A release before full charge stops the coroutine by the same string it was started with,
	/// then fires at the power reached so far.
	/// </summary>
	private void SpawnZoneReleased() {
		if (_aimingMissile) {
			StopCoroutine("PowerUpMissileCR");
			FireMissile();
		}
	}
	
	/// <summary>
	/// Ignored while already aiming. The start point is the manager's border point for this
	/// player's side with its z replaced by the finger's z, so the missile launches from the screen
	/// edge at the touched depth.
	/// </summary>
	private void HandleMissileFiring(Vector3 clickPosition) {
		if (!_aimingMissile) {
            bool leftSide = false;
			
			if (playerHudManager.player.PlayerSide == PlayerSide.Right){
				_missileStartPosition = SuperWeaponManager.Current.rightBorderZoneMissile.position;
			} else {
				_missileStartPosition = SuperWeaponManager.Current.leftBorderZoneMissile.position;
                leftSide = true;
			}
			Vector3 fingerPosition = clickPosition;
			_missileStartPosition.z = fingerPosition.z;
			_currentMissileFirePower = 0f;
			
			_missileFireTime = Time.time;
			
			_aimingMissile = true;
			
            castBar.SetPosition( CalculateCastBarPosition( fingerPosition, leftSide ) );
            
            castBar.Show();
			StartCoroutine("PowerUpMissileCR");
			
		}
	}
	
	/// <summary>
	/// Power rises linearly as Lerp(0, 1, elapsed / 1.5), so after 0.75 s it is 0.5. Lerp clamps
	/// its factor, so from 1.5 s the power is exactly 1 and the missile fires by itself.
	/// FireMissile clears _aimingMissile, which ends the loop after that frame.
	/// </summary>
	private IEnumerator PowerUpMissileCR() {
		while (_aimingMissile) {
			_currentMissileFirePower = Mathf.Lerp(0f, _maximumFirePower, (Time.time - _missileFireTime) / _aimMaxTime);
			if (_currentMissileFirePower >= _maximumFirePower) {
				_currentMissileFirePower = Mathf.Clamp01(_currentMissileFirePower);	
				FireMissile();
			} else {
                castBar.UpdateCastBar(_currentMissileFirePower);
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Handlers are removed only if Initialize ran, since the cooldown references are unset before
	/// that.
	/// </summary>
	private void OnDestroy() {
		if (_initialized) {
			hudBottomButton.Clicked -= GoToUnitMenuBarClicked;
			hudBottomButton.AbortClicked -= AbortSuperWeaponButtonClicked;
			
			_missileTowerCooldown.CooldownUpdated -= SuperWeaponCooldownUpdated;
			_magicTowerCooldown.CooldownUpdated -= SuperWeaponCooldownUpdated;
			
			_missileTowerCooldown.CooldownReady -= SuperWeaponCooldownReady;
			_magicTowerCooldown.CooldownReady -= SuperWeaponCooldownReady;
			
			spawnZone.Pressed -= SpawnZonePressed;
			spawnZone.Released -= SpawnZoneReleased;
			spawnZone.Tapped -= SpawnZoneTapped;
		}
	}
	
	/// <summary>
	/// Reacts only to this player's towers. It aborts the active weapon if it depends on the lost
	/// tower, marks that button OutOfOrder and removes the matching ready notice for the player's
	/// side.
	/// </summary>
	private void OnNotifyBuildingDestroyed(BuildingUnit buildingUnit) {
		if(buildingUnit.ownedByPlayer == playerHudManager.player) {
			if(buildingUnit.unitType == UnitType.MissileTower) {
				if(_activeSuperWeapon == SuperWeaponType.Missile) {
					AbortSuperWeaponAction();
				}
				missileTowerButton.SetButtonState(HudActionButtonState.OutOfOrder);
				
				if (buildingUnit.ownedByPlayer.PlayerSide == PlayerSide.Left)
					GameNoticeManager.Current.RemoveMessage("Missile ready", GameNoticeManager.GameNoticePosition.LeftPlayer);
				else if (buildingUnit.ownedByPlayer.PlayerSide == PlayerSide.Right)
					GameNoticeManager.Current.RemoveMessage("Missile ready", GameNoticeManager.GameNoticePosition.RightPlayer);
				
			} else if(buildingUnit.unitType == UnitType.MagicTower) {
				if(_activeSuperWeapon == SuperWeaponType.FrostboltRain) {
					AbortSuperWeaponAction();
				}
				magicTowerButton.SetButtonState(HudActionButtonState.OutOfOrder);
				if (buildingUnit.ownedByPlayer.PlayerSide == PlayerSide.Left)
					GameNoticeManager.Current.RemoveMessage("Ice Blast ready", GameNoticeManager.GameNoticePosition.LeftPlayer);
				else if (buildingUnit.ownedByPlayer.PlayerSide == PlayerSide.Right)
					GameNoticeManager.Current.RemoveMessage("Ice Blast ready", GameNoticeManager.GameNoticePosition.RightPlayer);
			}
		}
	}
	
	 
	/// <summary>
	/// The threshold on z is 5.5 on iPad and 3.5 otherwise. Below it, the bar moves up along z by 1
	/// on iPad or 2 elsewhere; at or above it, the bar shifts by its width along x, mirrored for
	/// the left side. For example, off iPad with z 4 and width 2, the bar lands at x-2 for the
	/// right player and x+2 for the left.
	/// </summary>
	private Vector3 CalculateCastBarPosition(  Vector3 fingerPosition, bool leftSide ) {
		float castbarWidth = castBar.GetComponent<PackedSprite>().width;
		
		float offsetX = 0;
		float offsetZ = 0;
		if(MelneVelManager.GetUsedVirtualScreenType() == VirtualScreenType.iPad) {
			if(fingerPosition.z < 5.5f) {
				offsetZ = 1;
			} else {
				offsetZ = 0;
				offsetX = -castbarWidth;
			}
		} else {
		
			if(fingerPosition.z < 3.5f) {
				offsetZ = 2;
			} else {
				offsetZ = 0;
				offsetX = -castbarWidth;
			}	
		}
		
        if(leftSide) {
            offsetX = -offsetX;
        }
        return new Vector3( fingerPosition.x + offsetX, fingerPosition.y, fingerPosition.z + offsetZ );
	}
	
	/// <summary>
	/// Fires with the current power, then clears aiming and resets the bar through
	/// AbortSuperWeaponAction.
	/// </summary>
	private void FireMissile() {
		GameManager.Current.FireMissile(playerHudManager.player, _missileStartPosition, _currentMissileFirePower);
		castBar.Hide();
		
		_aimingMissile = false;
		AbortSuperWeaponAction();
	}
	
	private void FireFrostboltRain(Vector3 firePosition) {
		GameManager.Current.FireFrostboltRain(playerHudManager.player, firePosition);
		AbortSuperWeaponAction();
	}
	
	public void _DEPRECATED_MOVED_TO_INITIALIZE_Reset() {
	}
	
	/// <summary>
	/// Deactivating first lets a new selection replace any active weapon. If the missile is not
	/// ready, nothing stays active and the bottom button is Normal.
	/// </summary>
	private void SelectMissileTower() {
		DeactivateAllSuperWeapons();
		if (SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.Missile, playerHudManager.player.PlayerSide)) {
			missileTowerButton.HighlightButton();
			_activeSuperWeapon = SuperWeaponType.Missile;
			TurnSpecialBottomToAbort();
			spawnZone.TurnOn();
			Messenger<Player, SuperWeaponType>.Invoke("NotifyPlayerSelectedSpecialWeapon", playerHudManager.player, SuperWeaponType.Missile);
		}
	}
	
	private void SelectMagicTower() {
		DeactivateAllSuperWeapons();
		if (SuperWeaponManager.Current.IsSuperWeaponReady(SuperWeaponType.FrostboltRain, playerHudManager.player.PlayerSide)) {
			magicTowerButton.HighlightButton();
			_activeSuperWeapon = SuperWeaponType.FrostboltRain;
			TurnSpecialBottomToAbort();
			spawnZone.TurnOn();
			Messenger<Player, SuperWeaponType>.Invoke("NotifyPlayerSelectedSpecialWeapon", playerHudManager.player, SuperWeaponType.FrostboltRain);
		}
	}
	
	/// <summary>
	/// Only the button-driven abort announces itself through Messenger; the reset after firing or
	/// tower loss sends no message.
	/// </summary>
	public void AbortSuperWeaponButtonClicked() {
		AbortSuperWeaponAction();
		Messenger<Player>.Invoke("NotifyPlayerAbortedSpecialWeapon", playerHudManager.player);
	}
	
	/// <summary>
	/// Shared reset used after firing, aborting and tower loss: it ends charging, hides the cast
	/// bar, clears selection and turns the spawn zone off.
	/// </summary>
	public void AbortSuperWeaponAction() {
		_aimingMissile = false;
		castBar.Hide();
		DeactivateAllSuperWeapons();
		spawnZone.TurnOff(true);
	}
	
	private void DeactivateAllSuperWeapons() {
		missileTowerButton.UnhighlightButton();
		magicTowerButton.UnhighlightButton();
		_activeSuperWeapon = SuperWeaponType.NA;
		TurnSpecialBottomToNormal();
		
	}
	
	private void TurnSpecialBottomToAbort() {
		hudBottomButton.SetButtonState(HudBottomButtonStates.Abort);
	}
	
	public void TurnSpecialBottomToNormal() {
		hudBottomButton.SetButtonState(HudBottomButtonStates.Normal);
	}
}
