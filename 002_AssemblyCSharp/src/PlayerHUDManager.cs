/*
 * Runs one player's match HUD. It slides the unit and super weapon menu bars between two anchor
 * transforms, keeps the resource bar parented to whichever bar is active, and updates the resource
 * label and unit buttons from messenger events. Listeners are added on enable and removed on
 * disable. Initialize must run before use; it mirrors the anchors once for the left side player.
 * Switching bars runs a coroutine that moves the old bar out, clears queued units, waits 0.1
 * seconds, reparents the resource bar, moves the new bar in, records the active type and
 * broadcasts the switch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerHUDManager : MonoBehaviour {
	public Player player;
	public UnitMenuBar unitMenuBar;
	public SuperWeaponMenuBar superWeaponMenuBar;
	public Transform menuBarMoveInPosition;
	public Transform menuBarMoveOutPosition;
	public ResourceBar resourceBar;
	private bool _hudOffseted = false;
	private bool _lockSpecialWeaponsBar = false;
	/// <summary>
	/// Tells ShowMenuBars and HideMenuBars which bar to move. It is set only after a bar has been
	/// moved in.
	/// </summary>
	public MenuBarType _activeMenuBarType = MenuBarType.Unit;
	public SpawnZone spawnZone;
	/// <summary>
	/// -1 marks that no resource update has been handled yet, so the first update refreshes every
	/// selected unit's button.
	/// </summary>
	private float _lastPlayerResource = -1.0f;
	public bool debugLockSpecialWeaponsBar;
	/// <summary>
	/// A gain larger than 3 resources pulses the label, at most once every 2 seconds, and each
	/// pulse lasts 0.5 seconds in total.
	/// </summary>
	private const float MONEY_GAINED_ANIMATION_THRESHOLD = 3.0f;
	private float _lastResourceGainAnimationTime = 0.0f;
	private const float MONEY_GAINED_ANIMATION_COOLDOWN = 2.0f;
	private const float MONEY_GAINED_ANIMATION_DURATION = 0.5f;
	private bool _initialized = false;

	void OnEnable () {
		Messenger<Player>.AddListener("NotifyPlayerResourcesUpdated", OnNotifyPlayerResourcesUpdated);
		Messenger<Player, float>.AddListener("NotifyPlayerBaseHpUpdated", OnNotifyPlayerBaseHpUpdated);
		Messenger<SuperWeaponType, Player>.AddListener("NotifySuperWeaponReadyToFire", OnSuperWeaponReady);
	}

	void OnDisable () {
		Messenger<Player>.RemoveListener("NotifyPlayerResourcesUpdated", OnNotifyPlayerResourcesUpdated);
		Messenger<Player, float>.RemoveListener("NotifyPlayerBaseHpUpdated", OnNotifyPlayerBaseHpUpdated);
		Messenger<SuperWeaponType, Player>.RemoveListener("NotifySuperWeaponReadyToFire", OnSuperWeaponReady);
	}

	void Awake () {
	}

	public void Initialize () {
		// The guard lets repeated calls set up the bars again without mirroring the anchors a
		// second time.
		if (!_initialized) {
			InvertHUDIfNeeded(player.transform);
		}
		SceneDepths.SetSceneDepth(menuBarMoveInPosition, SceneDepth.UnitAndSpecialWeaponMenuBars);
		SceneDepths.SetSceneDepth(menuBarMoveOutPosition, SceneDepth.UnitAndSpecialWeaponMenuBars);

		superWeaponMenuBar.Initialize();
		unitMenuBar.Initialize();
		resourceBar.Initialize(player.PlayerSide);
		_initialized = true;
		// Starting the cooldown here means no pulse plays during the first 2 seconds after setup.
		_lastResourceGainAnimationTime = Time.time;
	}

	public MenuBarType GetActiveMenuBarType () {
		return _activeMenuBarType;
	}

	public void InvertHUDIfNeeded (Transform playerTransform) {
		// Only the left side is mirrored relative to this HUD's transform, together with the spawn
		// zone. The bars are then snapped to the out position at once.
		if (player.PlayerSide == PlayerSide.Left) {
			PositionObjectUtility.InvertLocalPositionBasedOnORootObject(transform, menuBarMoveInPosition);
			PositionObjectUtility.InvertLocalPositionBasedOnORootObject(transform, menuBarMoveOutPosition);
			PositionObjectUtility.FlipObjectBasedOnORootObject(transform, spawnZone.transform);
			BringOutHud();
		}
	}

	public void TurnOffHUD () {
		unitMenuBar.TurnOffHUD();
		superWeaponMenuBar.TurnOffHUD();
	}

	public void SetupMenubarForHumanOrAI () {
		// For a human player, the resource bar is attached to the unit bar and the unit bar slides
		// in after 0.5 seconds. An AI player's bars are snapped out and stay there.
		if (player.playerController == PlayerController.Human) {
			MoveResourceBar(unitMenuBar.transform);
			StartCoroutine(BringInHud());
		} else {
			MoveMenuBarOut(unitMenuBar.gameObject, 0.0f);
			MoveMenuBarOut(superWeaponMenuBar.gameObject, 0.0f);
		}
	}

	private void OnSuperWeaponReady (SuperWeaponType type, Player player) {
		// Only this HUD's human player is notified, and never during the tutorial. A notice needs
		// an unlocked button and a tower that is still alive, and it appears on that player's side
		// for 3 seconds.
		if (!GameManager.Current.IsTutorialActive && player == this.player && this.player.playerController == PlayerController.Human) {
			if (type == SuperWeaponType.Missile && !superWeaponMenuBar.missileTowerButton.IsLocked && !player.missileTower.IsKilled) {
				if (player.PlayerSide == PlayerSide.Left) {
					GameNoticeManager.Current.AddMessage("Missile ready", 3.0f, GameNoticeManager.GameNoticePosition.LeftPlayer);
				}
				else if (player.PlayerSide == PlayerSide.Right) {
					GameNoticeManager.Current.AddMessage("Missile ready", 3.0f, GameNoticeManager.GameNoticePosition.RightPlayer);
				}
			}
			else if (type == SuperWeaponType.FrostboltRain && !superWeaponMenuBar.magicTowerButton.IsLocked && !player.magicTower.IsKilled) {
				if (player.PlayerSide == PlayerSide.Left) {
					GameNoticeManager.Current.AddMessage("Ice Blast ready", 3.0f, GameNoticeManager.GameNoticePosition.LeftPlayer);
				}
				else if (player.PlayerSide == PlayerSide.Right) {
					GameNoticeManager.Current.AddMessage("Ice Blast ready", 3.0f, GameNoticeManager.GameNoticePosition.RightPlayer);
				}
			}
		}
	}

	private IEnumerator BringInHud () {
		yield return new WaitForSeconds(0.5f);
		MoveMenuBarIn(unitMenuBar.gameObject, 0.15f);
		_activeMenuBarType = MenuBarType.Unit;
	}

	public void GameEnded () {
		unitMenuBar.DisableBar();
		superWeaponMenuBar.DisableBar();
		BringOutHud(0.5f);
		superWeaponMenuBar.AbortSuperWeaponAction();
		unitMenuBar.ClearUnitQueue();
		// Stops pending coroutines such as BringInHud or a bar switch, so none of them brings a
		// bar back in after the match has ended.
		StopAllCoroutines();
	}

	private void BringOutHud () {
		BringOutHud(0.0f);
	}

	private void BringOutHud (float time) {
		MoveMenuBarOut(unitMenuBar.gameObject, time);
		MoveMenuBarOut(superWeaponMenuBar.gameObject, time);
	}

	private void OnNotifyPlayerResourcesUpdated (Player player) {
		if (this.player == player) {
			// The label shows the whole part of the resources, for example 12.7 shows as "12".
			resourceBar.resourceLabel.Text = ((int)player.Resources).ToString();
			if (_lastPlayerResource != player.Resources) {
				foreach (SelectedUnit selectedUnit in player.SelectedUnits) {
					// UpdateButtonStateOnlyIfSignificantChange reads _lastPlayerResource, which
					// still holds the old value here because it is updated only after this loop.
					UpdateButtonStateOnlyIfSignificantChange(player.Resources, _lastPlayerResource, selectedUnit.unitType);
				}
				// Example: going from 10 to 14 is a gain of 4, which is above the threshold, so
				// the pulse is requested.
				if (player.Resources - _lastPlayerResource > MONEY_GAINED_ANIMATION_THRESHOLD) {
					PlayResourceBarAnimation();
				}
				_lastPlayerResource = player.Resources;
			}
		}
	}

	private void PlayResourceBarAnimation () {
		if (Time.time - _lastResourceGainAnimationTime > MONEY_GAINED_ANIMATION_COOLDOWN) {
			// The coroutine is started by name so that StopCoroutine can find it by the same name.
			StartCoroutine("ResourceBarAnimationCR");
			_lastResourceGainAnimationTime = Time.time;
		}
	}

	private IEnumerator ResourceBarAnimationCR () {
		// The label grows from scale 1 to 1.5 over 0.25 seconds, then shrinks back over the next
		// 0.25 seconds.
		AnimateScale.Do(resourceBar.resourceLabel.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one, Vector3.one * 1.5f, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ElasticInOut), MONEY_GAINED_ANIMATION_DURATION / 2, 0, null, null);
		yield return new WaitForSeconds(MONEY_GAINED_ANIMATION_DURATION / 2);
		AnimateScale.Do(resourceBar.resourceLabel.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one * 1.5f, Vector3.one, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ElasticInOut), MONEY_GAINED_ANIMATION_DURATION / 2, 0, null, null);
		StopCoroutine("ResourceBarAnimationCR");
	}

	private void UpdateButtonStateOnlyIfSignificantChange (float newResources, float oldResources, UnitType unitType) {
		// A button refreshes on the first update or when the resources rise past the unit's build
		// cost. With a cost of 50, going from 48 to 52 refreshes, but going from 52 to 48 does
		// not.
		if (_lastPlayerResource == -1 || 
		    (newResources >= CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitType).buildCost && 
		    oldResources < CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitType).buildCost)) {
			unitMenuBar.UpdateButtonState(unitType);
		}
	}

	private void OnNotifyPlayerBaseHpUpdated (Player player, float newBaseHp) {
	}

	private void MoveMenuBarIn (GameObject menuBar, float duration) {
		MoveMenuBarIn(menuBar, duration, 0.0f);
	}

	private void MoveMenuBarIn (GameObject menuBar, float duration, float zOffset) {
		// The world position of the anchor is turned into the player's local space, and that value
		// is used as the bar's local position or animation target. A duration of 0 or less snaps
		// the bar there without animating.
		Vector3 moveToPosition = new Vector3(menuBarMoveInPosition.position.x, menuBarMoveInPosition.position.y, menuBarMoveInPosition.position.z + zOffset);
		moveToPosition = player.transform.InverseTransformPoint(moveToPosition);
		if (duration > 0.0f) {
			AnimatePosition.Do(menuBar, EZAnimation.ANIM_MODE.To, moveToPosition, new EZAnimation.Interpolator(EZAnimation.linear), duration, 0.0f, null, (EZAnimation anim) => {}); 
		}
		else {
			menuBar.transform.localPosition = moveToPosition;
		}
	}

	private void MoveMenuBarOut (GameObject menuBar, float duration) {
		MoveMenuBarOut(menuBar, duration, 0.0f);
	}

	public void HideMenuBars () {
		// Only the active bar moves, over 0.1 seconds.
		if (_activeMenuBarType == MenuBarType.Unit) {
			MoveMenuBarOut(unitMenuBar.gameObject, 0.1f);
		}
		else if (_activeMenuBarType == MenuBarType.SuperWeapon) {
			MoveMenuBarOut(superWeaponMenuBar.gameObject, 0.1f);
		}
	}

	public void PlayMoneyGainedAnimation () {
	}
	
	public void ShowMenuBars () {
		if (_activeMenuBarType == MenuBarType.Unit) {
			MoveMenuBarIn(unitMenuBar.gameObject, 0.1f);
		}
		else if (_activeMenuBarType == MenuBarType.SuperWeapon) {
			MoveMenuBarIn(superWeaponMenuBar.gameObject, 0.1f);
		}
	}

	private void MoveMenuBarOut (GameObject menuBar, float duration, float zOffset) {
		// Works like MoveMenuBarIn, but aims at the out anchor.
		Vector3 moveToPosition = new Vector3(menuBarMoveOutPosition.position.x, menuBarMoveOutPosition.position.y, menuBarMoveOutPosition.position.z + zOffset);
		moveToPosition = player.transform.InverseTransformPoint(moveToPosition);
		if (duration > 0.0f) {
			AnimatePosition.Do(menuBar, EZAnimation.ANIM_MODE.To, moveToPosition, new EZAnimation.Interpolator(EZAnimation.linear), duration, 0.0f, (EZAnimation anim) => {}, 
			                   null); 
		}
		else {
			menuBar.transform.localPosition = moveToPosition;
		}
	}


	public void GoToUnitMenuBar () {
		unitMenuBar.TurnUnitBackButtonOn();
		StartCoroutine(GoToUnitMenuBarCR());
	}

	private void MoveResourceBar (Transform moveToTransform) {
		// Setting the parent keeps the world position, so the old local offset is applied again to
		// place the bar at the same offset on its new parent.
		Vector3 pos = resourceBar.transform.localPosition;
		resourceBar.transform.parent = moveToTransform;
		resourceBar.transform.localPosition = pos;
	}

	private IEnumerator GoToUnitMenuBarCR () {
		// The old bar's 0.1 second slide finishes before the resource bar is moved and the unit
		// bar slides in.
		MoveMenuBarOut(superWeaponMenuBar.gameObject, 0.1f);
		GameManager.Current.ClearQueuedUnits(player);
		yield return new WaitForSeconds(0.1f);
		MoveResourceBar(unitMenuBar.transform);
		MoveMenuBarIn(unitMenuBar.gameObject, 0.1f);
		_activeMenuBarType = MenuBarType.Unit;
		Messenger<Player>.Invoke("NotifyPlayerSwitchedToUnitBar", player);
	}

	public void GoToSpecialMenuBar () {
		// debugLockSpecialWeaponsBar blocks the switch completely.
		if (!debugLockSpecialWeaponsBar) {
			superWeaponMenuBar.TurnSpecialBottomToNormal();
			StartCoroutine(GoToSpecialMenuBarCR());
		}
	}

	/// <summary>
	/// Mirrors GoToUnitMenuBarCR, moving from the unit bar to the super weapon bar.
	/// </summary>
	private IEnumerator GoToSpecialMenuBarCR () {
		MoveMenuBarOut(unitMenuBar.gameObject, 0.1f);
		GameManager.Current.ClearQueuedUnits(player);
		yield return new WaitForSeconds(0.1f);
		MoveResourceBar(superWeaponMenuBar.transform);
		MoveMenuBarIn(superWeaponMenuBar.gameObject, 0.1f);
		_activeMenuBarType = MenuBarType.SuperWeapon;
		Messenger<Player>.Invoke("NotifyPlayerSwitchedToSuperWeaponsBar", player);
	}

	public void _DEPRECATED_MOVED_TO_INITIALIZE_ResetPlayerHUD () {
	}
}
