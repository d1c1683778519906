/*
 * Base step for the intro tutorial chapter. It records the first two players from PlayerManager
 * and offers helpers to subclasses. The helpers lock or unlock the first player's unit buttons and
 * the two super weapon buttons, despawn every alive unit, or report whether any unit is alive. The
 * helpers read the fields set in Initialize, so they only work after it has run. OnHide unlocks
 * every button back to Ready before the base hide runs, so restrictions set by one step end with
 * that step.
 */
using UnityEngine;
using System.Collections.Generic;

public class CRIntroChapterTutorialStep : TutorialStep {

	//State
	protected Player _activePlayer;
	protected Player _enemyPlayer;
	
	protected List<SelectedUnit> _initialUnits;
	
	protected HudBottomButton _unitsMenuBarBottomButton;
	protected HudBottomButton _specialWeaponsMenuBarBottomButton;
	
	public override void Initialize(TutorialChapter tutorialChapter) {
		
		// Index 0 is treated as the player the tutorial drives and index 1 as the enemy, so
		// GetAllPlayers must return at least two players or this indexing throws.
		_activePlayer = PlayerManager.Current.GetAllPlayers()[0];
		_enemyPlayer = PlayerManager.Current.GetAllPlayers()[1];
		_initialUnits = _activePlayer.SelectedUnits;
		_unitsMenuBarBottomButton = _activePlayer.PlayerHudManager.unitMenuBar.hudBottomButton;
		_specialWeaponsMenuBarBottomButton = _activePlayer.PlayerHudManager.superWeaponMenuBar.hudBottomButton;

	}
	
	/// <summary>
	/// First locks every unit button as Disabled, then unlocks as Ready only the buttons whose
	/// buttonUnitType appears in units. Passing {A} leaves the one A button Ready and all others
	/// Disabled. An empty array disables all of them, and a duplicate type just unlocks the same
	/// button twice.
	/// </summary>
	protected void ChooseNotDisabledUnits(UnitType[] units) {
		HudActionButton[] allUnits = _activePlayer.PlayerHudManager.unitMenuBar.unitButtons;
		
		
		foreach(HudActionButton a in allUnits) {
			a.SetLocked(HudActionButtonState.Disabled);
			
			foreach(UnitType t in units) {
				if(t == a.buttonUnitType) {
					a.SetUnlocked(HudActionButtonState.Ready);	
				}
			}
			
		}
	}
	
	protected void ChooseNotDisabledUnit(UnitType unit) {
		UnitType[] singleArray = new UnitType[]{unit};
		ChooseNotDisabledUnits(singleArray);
	}
	
	/// <summary>
	/// Locks every unit button and both super weapon buttons as Disabled. ResetButtons is its exact
	/// inverse, unlocking the same set as Ready.
	/// </summary>
	protected void DisableAllButtons() {
		HudActionButton[] allUnits = _activePlayer.PlayerHudManager.unitMenuBar.unitButtons;
		
		foreach(HudActionButton a in allUnits) {
			a.SetLocked(HudActionButtonState.Disabled);
			
		}
		
		EnableFrostboltRainSuperWeapon(false);
		EnableMissileSuperWeapon(false);
	}
	
	protected void ResetButtons() {
		HudActionButton[] allUnits = _activePlayer.PlayerHudManager.unitMenuBar.unitButtons;
		
		foreach(HudActionButton a in allUnits) {
			a.SetUnlocked(HudActionButtonState.Ready);
			
		}	
		
		EnableFrostboltRainSuperWeapon(true);
		EnableMissileSuperWeapon(true);
	}
	
	protected void EnableFrostboltRainSuperWeapon(bool enable){
		if(enable){
			_activePlayer.PlayerHudManager.superWeaponMenuBar.magicTowerButton.SetUnlocked(HudActionButtonState.Ready);
		}else{
			_activePlayer.PlayerHudManager.superWeaponMenuBar.magicTowerButton.SetLocked(HudActionButtonState.Disabled);
		}	
	}
	
	protected void EnableMissileSuperWeapon(bool enable){
		if(enable){
			_activePlayer.PlayerHudManager.superWeaponMenuBar.missileTowerButton.SetUnlocked(HudActionButtonState.Ready);
		}else{
			_activePlayer.PlayerHudManager.superWeaponMenuBar.missileTowerButton.SetLocked(HudActionButtonState.Disabled);
		}	
	}
	
	protected void KillAllUnits() {
		// Get a list with all alive units.
        List<LivingUnit> allAliveUnits = UnitManager.Current.GetAllAliveUnits();
        // Check if we have units at all.
        if (allAliveUnits.Count > 0) {
            // Iterarate through each unit.
            foreach (LivingUnit unit in allAliveUnits) {
                // Despawn is called on each entry of the list UnitManager returned, so it is
                // emptied of living units for this step.
                unit.Despawn();
            }
        }
	}
	
	protected bool GetIfAnyUnitIsAlive() {
		// Get a list with all alive units.
        List<LivingUnit> allAliveUnits = UnitManager.Current.GetAllAliveUnits();
        // Check if we have units at all.
        if (allAliveUnits.Count > 0) {
            // Currently this method only checks the units, not the buildings
            return true;
        }
		
		return false;
	}
	
	/// <summary>
	/// Buttons are reset before the base hide, so the next step starts from a fully unlocked HUD
	/// whether this one finished or was cancelled.
	/// </summary>
	public override void OnHide(TutorialStep nextStep, bool cancelled) {
		ResetButtons();
		
		base.OnHide (nextStep, cancelled);
	}
}
