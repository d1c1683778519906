/*
 * AI action that fires a FrostboltRain super weapon at an enemy unit standing in this player's
 * super-weapon spawn zone. Each time the brain timer passes the current cooldown, Execute rolls a
 * smartness level from the AI settings. That level sets both the next cooldown and how far the
 * shot may land from its target, and the timer restarts whether or not it fires. It fires only
 * while the player's magic tower stands and the FrostboltRain cooldown for its side has run out.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireRainOfArrowsAction : CRBTAction {			
		/// <summary>
		/// Smarter settings retry sooner: 10, 5 and 1 seconds.
		/// </summary>
		private const float LOW_COOLDOWN = 10f;
		private const float MEDIUM_COOLDOWN = 5f;
		private const float HIGH_COOLDOWN = 1f;
	
		private const string COOLDOWN_NAME = "rainOfArrowsInterval";
	
		/// <summary>
		/// Maximum random offset from the target's center; smarter settings miss by less.
		/// </summary>
		private const float LOW_MAX_MISS_OFFSET = 0.4f;
		private const float MEDIUM_MAX_MISS_OFFSET = 0.3f;
		private const float HIGH_MAX_MISS_OFFSET = 0.1f;

		public FireRainOfArrowsAction(Player player, AIBrain brain) {
				this._player = player;
				this._brain = brain;
				// The timer starts at construction, so the first check waits out the current
				// cooldown from then.
				this._brain.ResetCooldown(COOLDOWN_NAME);
		}
	
		public void SetCooldown(AISmartness smartness) {
				switch (smartness) {
					case AISmartness.Low:
						this._cooldown = LOW_COOLDOWN;
						break;
					case AISmartness.Medium:
						this._cooldown = MEDIUM_COOLDOWN;
						break;
					case AISmartness.High:
						this._cooldown = HIGH_COOLDOWN;
						break;						
				}
				this._brain.ResetCooldown(COOLDOWN_NAME);
		}
		
		public override ReturnStatus Execute() {
				float timeSinceCooldownStart = this._brain.GetTimeSinceCooldownStart(COOLDOWN_NAME);
				if (timeSinceCooldownStart >= this._cooldown) {
					AISmartness smartness = AIUtility.GetSmartnessRandomized(_brain.AISetting.GetSuperweaponSmartness());
					// Resetting here means a failed attempt also waits a full new cooldown.
					SetCooldown(smartness);
					
					if (!_player.magicTower.IsKilled &&
						SuperWeaponManager.Current.GetSuperWeaponCooldown(SuperWeaponType.FrostboltRain, _player.PlayerSide).GetTimeRemaining() <= 0) {

						// A smartness value outside these three falls through to Failure.
						switch (smartness) {
							case AISmartness.Low:
								return this.FireRainOfArrows(LOW_MAX_MISS_OFFSET);
							case AISmartness.Medium:
								return this.FireRainOfArrows(MEDIUM_MAX_MISS_OFFSET);
							case AISmartness.High:
								return this.FireRainOfArrows(HIGH_MAX_MISS_OFFSET);
						}						
					}				
				}
			
				return ReturnStatus.Failure;
		}

		private ReturnStatus FireRainOfArrows(float maxOffset) {
			// The zone uses the spawn zone's width as x and its height as z, and its y size of 1
			// is widened to y extents of 1. Example: width 6 and height 4 give extents 3, 1, 2.
			Bounds spawnZone = new Bounds(this._player.PlayerHudManager.superWeaponMenuBar.spawnZone.GetPosition(),
									    new Vector3(this._player.PlayerHudManager.superWeaponMenuBar.spawnZone.GetWidth(), 1,
									    this._player.PlayerHudManager.superWeaponMenuBar.spawnZone.GetHeight()));
			spawnZone.extents = new Vector3(spawnZone.extents.x, 1, spawnZone.extents.z);
			
			IEnumerable<LivingUnit> spawnedEnemyUnits = UnitManager.Current.GetSpawnedUnitsForPlayer(PlayerManager.Current.GetEnemyPlayer(this._player));
			// Targets the first enemy found inside the zone, in the order UnitManager returns
			// them.
			foreach (LivingUnit enemyUnitInSpawnRange in spawnedEnemyUnits) {
				if (spawnZone.Contains(enemyUnitInSpawnRange.GetCenterPosition())) {
					GameManager.Current.FireFrostboltRain(this._player, AIUtility.RandomizeAroundPoint(enemyUnitInSpawnRange.GetCenterPosition(), maxOffset));
					SendDebug("MI2", "Fire!");
					return ReturnStatus.Success;
				}
			}
			
			return ReturnStatus.Failure;
		}
}
