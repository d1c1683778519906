/*
 * Animates the wizard on a player's magic tower. When Messenger reports that this player fired
 * magic, it plays staff-up, then about 1.1 s of random lightning flicker with a spark sound, then
 * staff-down, and returns to idle. The wizard is hidden when this player's magic tower is
 * destroyed. Initialize must run before those events arrive, because both handlers read _player.
 */
using UnityEngine;
using System.Collections;

public class TowerWizard : MonoBehaviour {
	
	// Player
	
	private Player _player;
	
	// Outlets
	public PackedSprite towerMagician;
	public PackedSprite[] lightningSprites;
	
	private bool _initialized = false;
	
	// Interface
	public void Initialize(Player ownedByPlayer, BuildingUnit magicTower) {
		_player = ownedByPlayer;
		// Animation names are built by appending the player's colour to a base name.
		towerMagician.PlayAnim("WizardIdle" + ownedByPlayer.PlayerColor);
		
		// Mirroring happens only on the first call, so repeated calls don't flip the sprites back.
		if (!_initialized) {
			InvertHUDIfNeeded(magicTower.transform);
		}
		
		_initialized = true;
	}
	
	private void OnEnable() {
		Messenger<Player>.AddListener("NotifyPlayerFiredMagic", OnNotifyPlayerFiredMagic);
		Messenger<BuildingUnit>.AddListener("NotifyBuildingDestroyed", OnNotifyBuildingDestroyed);
	}
	
	private void OnDisable() {
		Messenger<Player>.RemoveListener("NotifyPlayerFiredMagic", OnNotifyPlayerFiredMagic);
		Messenger<BuildingUnit>.RemoveListener("NotifyBuildingDestroyed", OnNotifyBuildingDestroyed);
	}
	
	private void OnNotifyPlayerFiredMagic(Player playerThatFired) {
		if (_player == playerThatFired) {
			StartCoroutine(Fire());
		}
	}
	
	private void OnNotifyBuildingDestroyed(BuildingUnit buildingUnit) {
		if (_player.magicTower == buildingUnit) {
			towerMagician.Hide(true);
		}
	}
	
	private void Start() {
		foreach (PackedSprite ps in lightningSprites) {
			ps.Hide(true);
		}
	}
	
	/// <summary>
	/// The left player's wizard position and lightning sprites are mirrored around the tower; on
	/// the right, the wizard is flipped against its own transform.
	/// </summary>
	public void InvertHUDIfNeeded(Transform magicTowerTransform) {
		if (_player.PlayerSide == PlayerSide.Left) {
			PositionObjectUtility.InvertLocalPositionBasedOnORootObject (magicTowerTransform.transform, towerMagician.transform);
            foreach (PackedSprite ps in lightningSprites) {
                PositionObjectUtility.FlipObjectBasedOnORootObject(magicTowerTransform.transform, ps.transform);
            }
		} else {
			PositionObjectUtility.FlipObjectBasedOnORootObject (towerMagician.transform, towerMagician.transform);
		}
	}
	
	private IEnumerator Fire() {
		// Start the casting animation
		float animationLength = towerMagician.GetAnim("WizardStaffUp" + _player.PlayerColor).GetLength();
		towerMagician.PlayAnim("WizardStaffUp" + _player.PlayerColor);
		
		yield return new WaitForSeconds(animationLength);
		
		// The casting phase uses a fixed 1.1 s instead of an animation length.
		animationLength = 1.1f;
		towerMagician.PlayAnim("WizardCasting" + _player.PlayerColor);

		float startTime = Time.time;
		float elapsedTime = Time.time - startTime;
		int numberOfLightningSprites = lightningSprites.Length;
		
		SoundManager.Current.Play(GameSounds.ElectricSpark);
		// Each pass shows one random sprite, plus a second one with 20% chance, for 0.1–0.2 s. It
		// then hides both and pauses 10 ms; the two random indices may coincide.
		while (elapsedTime < animationLength) {
			elapsedTime = Time.time - startTime;
			
			int spriteNumberOne = Random.Range(0, numberOfLightningSprites);
			int spriteNumberTwo = Random.Range(0, numberOfLightningSprites);
			bool doSecond = false;
			
			if (Random.Range(0f, 1f) < 0.2f){
					doSecond = true;
					lightningSprites[spriteNumberTwo].Hide(false);
			}
			
			
			lightningSprites[spriteNumberOne].Hide(false);
			yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
			lightningSprites[spriteNumberOne].Hide(true);
			lightningSprites[spriteNumberTwo].Hide(true);
			yield return new WaitForSeconds(0.010f);
		}
		
		// All sprites are hidden again before staff-down, whatever the last pass left visible.
		foreach (PackedSprite ps in lightningSprites) {
			ps.Hide(true);
		}
		
		animationLength = towerMagician.GetAnim("WizardStaffDown" + _player.PlayerColor).GetLength();
		towerMagician.PlayAnim("WizardStaffDown" + _player.PlayerColor);
		yield return new WaitForSeconds(animationLength);
		towerMagician.PlayAnim("WizardIdle" + _player.PlayerColor);
	}
}
