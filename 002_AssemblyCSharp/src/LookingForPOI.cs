/*
 * The main search loop for an attacking unit. Every 0.5 seconds it tries, in a fixed order, to
 * take a chest, fight an enemy, guard a zone, hit a barricade or hit a turret. If none of these
 * applies, the unit marches toward the end of enemy territory, and reaching that point hands over
 * to LookingForBuildings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LookingForPOI : OffensiveUnitState
{
	public LookingForPOI(LivingUnit unit) : base(unit)
	{
	}

	public override void BeginState(State previousState)
	{
		// The goal is worked out from the unit's spawn position, not from where it stands now.
		this.enemyTerritoryEndPosition = PlayerManager.Current.GetEnemyPlayer(this.unit.ownedByPlayer).GetRelativeTerritoryEndPosition(this.unit.SpawnPosition);
		// Left-side units take 2 off the goal's x and right-side units add 2; for example, a
		// left-side goal at x = 40 becomes x = 38.
		float buildingBuffer = 2f;
		if (this.unit.ownedByPlayer.PlayerSide == PlayerSide.Left)
		{
			this.enemyTerritoryEndPosition.x = this.enemyTerritoryEndPosition.x - buildingBuffer;
		}
		else if (this.unit.ownedByPlayer.PlayerSide == PlayerSide.Right)
		{
			this.enemyTerritoryEndPosition.x = this.enemyTerritoryEndPosition.x + buildingBuffer;
		}
		this.stateManager.StartCoroutine(this.SearchingForPointsOfInterestCR());
	}

	private IEnumerator SearchingForPointsOfInterestCR()
	{
		for (;;)
		{
			if (!SharedUnitBehaviors.TryFindingAndGetChest(this.unit) && !SharedUnitBehaviors.TryFindingAndAttackingEnemy(this.unit, false) && !SharedUnitBehaviors.TryFindingAndGuardingZone(this.unit) && !SharedUnitBehaviors.TryFindingAndAttackingBarricades(this.unit) && !SharedUnitBehaviors.TryFindingAndAttackingTurrets(this.unit))
			{
				if (!this.unit.IsGuarding)
				{
					this.unit.MoveToPosition(this.enemyTerritoryEndPosition);
				}
				else
				{
					// A guarding unit stays where it is instead of marching.
					this.unit.StopMoving(true);
				}
				Vector3 zNormalizedUnitPosition = this.unit.GetCenterPosition();
				// Copying the goal's z drops depth from the test, so only x and y decide arrival
				// within 1 unit.
				zNormalizedUnitPosition.z = this.enemyTerritoryEndPosition.z;
				if (VectorUtility.SqrMagnitude(zNormalizedUnitPosition, this.enemyTerritoryEndPosition) <= 1f)
				{
					this.unit.StopMoving(false);
					this.GoToState<LookingForBuildings>();
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	private Vector3 enemyTerritoryEndPosition = Vector3.zero;
}
