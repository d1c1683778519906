/*
 * AI action that grants this player a resource boost when it falls behind. Every 120 seconds,
 * whatever smartness is rolled, Execute sums the build cost of both sides' spawned units. It adds
 * the difficulty's boostAmount only when the enemy total is above 20 and this player's total is
 * under 70% of it.
 */
using UnityEngine;

public class RandomBoostAction : CRBTAction {
		private const float LOW_COOLDOWN = 120f;
		private const float MEDIUM_COOLDOWN = 120f;
		private const float HIGH_COOLDOWN = 120f;
		
		private const string COOLDOWN_NAME = "randomBoostCooldown";
		
		public RandomBoostAction(Player player, AIBrain brain) {
				this._player = player;
				this._brain = brain;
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
				// SetCooldown resets the timer as soon as the cooldown has passed, so a check that
				// grants nothing still waits another 120 seconds.
				float timeSinceCooldownStart = this._brain.GetTimeSinceCooldownStart(COOLDOWN_NAME);
				
				if (timeSinceCooldownStart >= this._cooldown) {
					AISmartness smartness = AIUtility.GetSmartnessRandomized(_brain.AISetting.GetBoostSmartness());					
					SetCooldown(smartness);
					
					// Calculate the build cost of my spawned units
					int myBuildAmount = 0;
					foreach (LivingUnit spawnedUnit in UnitManager.Current.GetSpawnedUnitsForPlayer(_player) ) {
						myBuildAmount += UnitManager.Current.GetUnitBuildCost(spawnedUnit.unitType); 
					}

					// Get enemy build amount
					Player enemyPlayer = PlayerManager.Current.GetEnemyPlayer(_player);
					int enemyBuildAmount = 0;
					foreach (LivingUnit spawnedUnit in UnitManager.Current.GetSpawnedUnitsForPlayer(enemyPlayer) ) {
						enemyBuildAmount += UnitManager.Current.GetUnitBuildCost(spawnedUnit.unitType);
					}
					
					// All three smartness levels share this branch; any other value skips to
					// Failure.
					switch (smartness) {
							case AISmartness.Low:
							case AISmartness.Medium:
							case AISmartness.High:
							int amount = _brain.DifficultySetting.boostAmount;
							// Example: an enemy total of 40 and an own total of 27 give a boost,
							// since 27 is under 28; an own total of 28, or an enemy total of 20 or
							// less, does not.
							if ( enemyBuildAmount > 20 && myBuildAmount < 0.7f * enemyBuildAmount) {
										GameManager.Current.AddRemovePlayerResources(_player, amount);
			                            SendDebug("R2", "Added random boost : " + amount);
										return ReturnStatus.Success;
							}
							break;
					}
			}
			
			return ReturnStatus.Failure;
		}
}
