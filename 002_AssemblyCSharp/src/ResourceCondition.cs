/*
 * Condition node that succeeds while the player's resources lie within a range.
 */
using UnityEngine;

public class ResourceCondition : BTAction {
		private float _minResources;
		private float _maxResources;
		private Player _player;
		
		public ResourceCondition(float minResources, float maxResources, Player player) {
				this._minResources = minResources;
				this._maxResources = maxResources;
				this._player = player;
		}
		
		public override ReturnStatus Execute() {
				// Both ends are inclusive: with 10 to 50, resources of 10 and 50 succeed and 51
				// fails; a minimum above the maximum never succeeds.
				if (this._player.Resources >= this._minResources && this._player.Resources <= this._maxResources) {
						return ReturnStatus.Success;
				}
				
				return ReturnStatus.Failure;
		}
}
