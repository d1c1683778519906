/*
 * Clears the unit's target and walks it to a point beside the enemy home base. That point is 3
 * units off on x, minus for right-side units and plus for all others, and is marked with a red
 * debug sphere.
 */
using UnityEngine;

public class LookingForWinningPosition : OffensiveUnitState
{
	public LookingForWinningPosition(LivingUnit unit) : base(unit)
	{
	}

	public override void BeginState(State previousState)
	{
		Vector3 targetPosition = PlayerManager.Current.GetEnemyPlayer(this.unit.ownedByPlayer).homeBase.GetCenterPosition();
		if (this.unit.ownedByPlayer.PlayerSide == PlayerSide.Right)
		{
			targetPosition.x -= 3f;
		}
		else
		{
			targetPosition.x += 3f;
		}
		this.unit.SetTargetUnit(null);
		DebugDrawUtility.DrawSphere(targetPosition, 2f, Color.red, targetPosition.ToString(), 10f);
		this.unit.MoveToPosition(targetPosition);
	}
}
