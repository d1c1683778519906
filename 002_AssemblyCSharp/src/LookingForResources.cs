/*
 * Every 0.5 seconds, looks for the nearest resource within the harvester's detect range and walks
 * toward it. Once the unit is within 0.5 units of it, that resource becomes the harvest target and
 * the state hands over to HarvestResource. With nothing in range, the unit heads for the end of
 * enemy territory, worked out from where it stood on entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LookingForResources : OffensiveUnitState
{
	public LookingForResources(LivingUnit unit) : base(unit)
	{
		this.harvestUnit = (unit as HarvestUnit);
	}

	public override void BeginState(State previousState)
	{
		this._search = true;
		this.runningForEnemyTerritory = false;
		this.closestResource = null;
		this.enemyTerritoryEndPosition = PlayerManager.Current.GetEnemyPlayer(this.unit.ownedByPlayer).GetRelativeTerritoryEndPosition(this.unit.GetCenterPosition());
		this.stateManager.StartCoroutine(this.SearchingForResourcesCR());
	}

	private IEnumerator SearchingForResourcesCR()
	{
		while (this._search)
		{
			Resource currentClosestResource = FindPOIUtility.FindClosestResource(this.harvestUnit.GetCenterPosition(), this.harvestUnit.ResourceDetectRange, this.unit.ownedByPlayer.PlayerSide);
			// A new path is issued only when the nearest resource changes, so the unit is not
			// re-routed on every tick.
			if (currentClosestResource != this.closestResource)
			{
				this.closestResource = currentClosestResource;
				if (this.closestResource != null)
				{
					this.unit.MoveToPosition(this.closestResource.GetPosition());
				}
			}
			if (this.closestResource != null)
			{
				// A squared distance under 0.25 means the unit is within 0.5 units of the
				// resource.
				if (VectorUtility.SqrMagnitude(this.closestResource.GetPosition(), this.unit.GetCenterPosition()) < 0.25f)
				{
					this.harvestUnit.SetTargetResource(this.closestResource);
					// Clearing _search ends the loop once the current wait is over.
					this._search = false;
					this.GoToState<HarvestResource>();
				}
			}
			else
			{
				this.unit.MoveToPosition(this.enemyTerritoryEndPosition);
			}
			yield return new WaitForSeconds(0.5f);
		}
		yield break;
	}

	private HarvestUnit harvestUnit;

	private bool runningForEnemyTerritory;

	private Resource closestResource;

	private Vector3 enemyTerritoryEndPosition = Vector3.zero;

	private bool _search;
}
