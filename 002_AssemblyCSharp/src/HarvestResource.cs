/*
 * Runs a harvester's work at a resource. Every 0.5 seconds it walks toward the target if out of
 * reach; otherwise it chops once per cooldown and adds what the resource gives to the carried
 * load. A full load hands over to ReturnHarvestToBase. Losing the target leads to
 * LookingForResources, or home when the unit carries something and no resource remains.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HarvestResource : OffensiveUnitState
{
	public HarvestResource(LivingUnit unit) : base(unit)
	{
		// The cast yields null when the unit is not a HarvestUnit, yet every method here reads
		// harvestUnit.
		this.harvestUnit = (unit as HarvestUnit);
	}

	public override void BeginState(State previousState)
	{
		this.unit.StopMoving(false);
		// Squared so the range test can compare squared distances directly; for example, a range
		// of 1.5 gives 2.25.
		this.sqrHarvestRange = this.harvestUnit.HarvestRange * this.harvestUnit.HarvestRange;
		this._lastHarvestTime = 0f;
		base.StartCoroutine(this.TryHarvestResourceCR());
	}

	private IEnumerator TryHarvestResourceCR()
	{
		for (;;)
		{
			if (this.harvestUnit.HasHarvestableTarget())
			{
				float passedTimeSinceLastHarvest = Time.time - this._lastHarvestTime;
				if (VectorUtility.SqrMagnitude(this.harvestUnit.GetCenterPosition(), this.harvestUnit.targetResource.GetPosition()) <= this.sqrHarvestRange)
				{
					if (passedTimeSinceLastHarvest >= this.harvestUnit.HarvestCooldown)
					{
						float canConsumeAmount = this.harvestUnit.ResourceConsumeAmount;
						// The amount taken is capped by the free carrying room; for example,
						// consuming 10 with 24 of 30 already carried takes only 6.
						float canStillCarry = this.harvestUnit.ResourceMaxCarryAmount - this.harvestUnit.ResourceCurrentCarryAmount;
						if (canConsumeAmount > canStillCarry)
						{
							canConsumeAmount = canStillCarry;
						}
						this.unit.AttackAnimationOnce();
						// The chop lands after 30 percent of the damage delay, counted from the
						// start of the animation.
						yield return new WaitForSeconds(this.unit.GetDamageDelay() * 0.3f);
						SoundManager.Current.PlayRandomFromCategory(GameSoundCategories.HarvestSounds);
						this.harvestUnit.targetResource.ShakeTree(this.unit.GetCenterPosition());
						// Adds the amount TryConsume returns, not the amount requested.
						this.harvestUnit.ResourceCurrentCarryAmount += this.harvestUnit.targetResource.TryConsume(canConsumeAmount);
						if (this.harvestUnit.ResourceCurrentCarryAmount >= this.harvestUnit.ResourceMaxCarryAmount)
						{
							this.GoToState<ReturnHarvestToBase>();
						}
						this._lastHarvestTime = Time.time;
					}
				}
				else
				{
					this.unit.MoveToPosition(this.harvestUnit.targetResource.GetPosition());
				}
			}
			else if (this.harvestUnit.ResourceCurrentCarryAmount > 0f)
			{
				if (ResourceManager.Current.FindClosestResource(this.unit.GetCenterPosition(), this.unit.ownedByPlayer.PlayerSide) != null)
				{
					this.GoToState<LookingForResources>();
				}
				else
				{
					this.GoToState<ReturnHarvestToBase>();
				}
			}
			else
			{
				this.GoToState<LookingForResources>();
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	public override void EndState(State newState)
	{
	}

	private HarvestUnit harvestUnit;

	private float _lastHarvestTime;

	private float sqrHarvestRange;
}
