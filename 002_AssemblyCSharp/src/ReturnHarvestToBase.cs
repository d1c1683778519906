/*
 * Sends a loaded harvester back to the nearest friendly building among its home base and two
 * towers. Every 0.5 seconds it checks whether the unit is within attack range of that building's
 * attack zone. Once it is, the return is announced, counted for achievements, and the harvester
 * despawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReturnHarvestToBase : OffensiveUnitState
{
	public ReturnHarvestToBase(LivingUnit unit) : base(unit)
	{
		this.harvestUnit = (unit as HarvestUnit);
	}

	public override void BeginState(State previousState)
	{
		((HarvestUnit)this.unit).WalkingWithLumberAnimation();
		this.SetPathToClosestFriendlyBuilding();
		base.StartCoroutine(this.CheckCloseEnoughtToHomeBaseCR());
	}

	private BuildingUnit GetClosestBuilding()
	{
		// All three distances are measured even for killed towers; the kill checks below decide
		// which ones count.
		float distHomeBase = Vector3.Distance(this.unit.GetCenterPosition(), this.unit.ownedByPlayer.homeBase.GetCenterPosition());
		float distMagicTower = Vector3.Distance(this.unit.GetCenterPosition(), this.unit.ownedByPlayer.magicTower.GetCenterPosition());
		float distMissileTower = Vector3.Distance(this.unit.GetCenterPosition(), this.unit.ownedByPlayer.missileTower.GetCenterPosition());
		BuildingUnit magicTower = this.unit.ownedByPlayer.magicTower;
		BuildingUnit homeBase = this.unit.ownedByPlayer.homeBase;
		BuildingUnit missileTower = this.unit.ownedByPlayer.missileTower;
		if (!magicTower.IsKilled && !missileTower.IsKilled)
		{
			// With both towers standing, a tower is chosen only if one is closer than the home
			// base. For example, home base 10, magic tower 6 and missile tower 8 picks the magic
			// tower.
			if (distMagicTower < distHomeBase || distMissileTower < distHomeBase)
			{
				if (distMagicTower < distMissileTower)
				{
					return magicTower;
				}
				return missileTower;
			}
			return homeBase;
		}
		// The home base is chosen whenever no standing tower is closer than it.
		if (magicTower.IsKilled && missileTower.IsKilled)
		{
			return homeBase;
		}
		if (magicTower.IsKilled)
		{
			if (distMissileTower < distHomeBase)
			{
				return missileTower;
			}
			return homeBase;
		}
		if (missileTower.IsKilled)
		{
			if (distMagicTower < distHomeBase)
			{
				return magicTower;
			}
			return homeBase;
		}
		return homeBase;
	}

	private void SetPathToClosestFriendlyBuilding()
	{
		// The chosen building's attack zone becomes the target for the range check in
		// CheckCloseEnoughtToHomeBaseCR.
		this.harvestUnit.targetAttackZone = this.GetClosestBuilding().GetAttackZone(this.unit);
		Vector3 targetPosition = this.unit.targetAttackZone.GetPosition();
		this.harvestUnit.MoveToPosition(targetPosition);
		// The resource target is cleared once the unit heads home.
		this.harvestUnit.SetTargetResource(null);
	}

	private IEnumerator CheckCloseEnoughtToHomeBaseCR()
	{
		for (;;)
		{
			if (this.unit.targetAttackZone.IsInRange(this.unit.GetCenterPosition(), this.unit.AttackRange))
			{
				Messenger<HarvestUnit>.Invoke("NotifyHarvestUnitReturnedToBase", this.harvestUnit);
				GameAchievementsManager.Current.ResourceHarvested(this.harvestUnit);
				this.harvestUnit.Despawn();
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	private HarvestUnit harvestUnit;
}
