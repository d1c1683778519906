/*
 * Behaviour-tree condition that succeeds once the brain's named timer reaches the cooldown time.
 * The constructor resets the timer but Execute never does, so after the first success it keeps
 * succeeding until that name is reset elsewhere.
 */
using UnityEngine;

public class CooldownCondition : BTAction {
		private float _cooldownTime;
		private AIBrain _brain;
		private string _cooldownName = string.Empty;
		
		public CooldownCondition(float cooldownTime, AIBrain brain, string cooldownName) {
				this._cooldownTime = cooldownTime;
				this._cooldownName = cooldownName;
				this._brain = brain;
				this._brain.ResetCooldown(cooldownName);
		}
		
		public override ReturnStatus Execute() {
				float timeSinceCooldownStart = this._brain.GetTimeSinceCooldownStart(_cooldownName);
				
				if (timeSinceCooldownStart >= this._cooldownTime) {
						return ReturnStatus.Success;
				}
				
				return ReturnStatus.Failure;
		}
}
