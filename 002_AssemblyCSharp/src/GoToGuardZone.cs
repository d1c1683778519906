/*
 * Moves a unit to its reserved guard zone and starts it guarding there. On the way, its navmesh
 * path is drawn as a dotted spline in the owner's color, and enemies and barricades are attacked
 * first. A missing zone sends the unit to LookingForPOI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoToGuardZone : OffensiveUnitState
{
	public GoToGuardZone(LivingUnit unit) : base(unit)
	{
	}

	public override void BeginState(State previousState)
	{
		if (this.unit.reservedGuardZone != null)
		{
			this.unit.StopMoving(false);
			base.StartCoroutine(this.MoveToGuardZoneCR());
		}
		else
		{
			this.GoToState<LookingForPOI>();
		}
	}

	private IEnumerator MoveToGuardZoneCR()
	{
		// The id is kept so UpdateSpline can redraw the same spline and EndState can free it.
		this._lastSplineId = DrawDottedSplineManager.Current.CreateSpline(this.unit.ownedByPlayer.PlayerColor);
		while (this.unit.reservedGuardZone != null)
		{
			if (!SharedUnitBehaviors.TryFindingAndAttackingEnemy(this.unit, true) && !SharedUnitBehaviors.TryFindingAndAttackingBarricades(this.unit))
			{
				this.unit.MoveToPosition(this.unit.reservedGuardZone.GuardPosition);
				yield return null;
				// Arrival needs a squared remaining distance under 0.001, much tighter than the
				// chest check.
				if (this.unit.GetRemainingSqrMovingDistance() < 0.001f)
				{
					this.unit.Guard();
					this.unit.LookInEnemyDirection();
					this.GoToState<LookingForPOI>();
				}
			}
			// Every 0.5 seconds the spline is redrawn from the agent's current path corners.
			DrawDottedSplineManager.Current.UpdateSpline(this._lastSplineId, this.unit.GetNavmeshAgentCorners());
			yield return new WaitForSeconds(0.5f);
		}
		this.GoToState<LookingForPOI>();
		yield break;
	}

	public override void EndState(State newState)
	{
		if (!this.unit.IsGuarding)
		{
			this.unit.StopGuarding(false);
		}
		DrawDottedSplineManager.Current.FreeSpline(this._lastSplineId);
	}

	private int _lastSplineId = -1;
}
