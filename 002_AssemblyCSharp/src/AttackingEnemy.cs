/*
 * Runs a unit's fight with its current target. BeginState stops the unit, resets the attack
 * bookkeeping and starts TryAttackingUnitCR. Each frame, that coroutine may switch to a higher
 * threat, to a barricade on the way or to a closer enemy. It then attacks if the target is in
 * range and the cooldown has passed, or walks toward the target's attack zone. Each attack runs in
 * its own AttackCR coroutine, which rolls damage, plays the animation, waits the damage delay,
 * applies a melee hit, a projectile or a custom attack, and then waits out the rest of the
 * animation. _attackInProgress is shared by both coroutines, so the unit neither walks off nor
 * leaves the state mid-swing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackingEnemy : OffensiveUnitState
{
	public AttackingEnemy(LivingUnit unit) : base(unit)
	{
	}

	public override void BeginState(State previousState)
	{
		// Stored so the loop can go back to this state once no attackable target is left.
		this._previousState = previousState;
		this.unit.StopMoving(false);
		this.startedHittingCurrentTarget = false;
		// Zero lets the first in-range check pass the cooldown test at once, because Time.time
		// minus zero is the whole elapsed game time.
		this._lastAttackTime = 0f;
		this._attackInProgress = false;
		base.StartCoroutine(this.TryAttackingUnitCR());
	}

	private bool IsUnitTargetInRange()
	{
		// Measures from the unit's center to the target's attack zone, not to the target unit
		// itself.
		return this.unit.targetAttackZone.IsInRange(this.unit.GetCenterPosition(), this.unit.AttackRange);
	}

	private bool IsLivingUnitTargetInMaxFollowRange()
	{
		// Only enemy-unit targets are bound by EnemyMaxFollowRange; any other target type always
		// counts as within follow range.
		return this.unit.targetType != TargetType.EnemyUnit || this.unit.targetAttackZone.IsInRange(this.unit.GetCenterPosition(), this.unit.EnemyMaxFollowRange);
	}

	private IEnumerator TryAttackingUnitCR()
	{
		float timeLastPOISearch = 0f;
		// A random wait of up to 0.1 seconds spreads out units that enter this state in the same
		// frame.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.1f));
		for (;;)
		{
			if (this.unit.HasAttackableTarget() && this.IsLivingUnitTargetInMaxFollowRange())
			{
				bool doPOISearch = false;
				// Searches run at most every 0.5 seconds. For example, with the last search at
				// 3.2, no search runs at 3.6, but one does at 3.7.
				if (Time.time - timeLastPOISearch >= 0.5f)
				{
					doPOISearch = true;
				}
				bool isAttackingBarricade = false;
				// While a live barricade is the target, threat lookups are skipped so the unit
				// keeps hitting it.
				if (this.unit.targetUnit.unitTypeCategory == UnitTypeCategory.BarricadeUnit && !this.unit.targetUnit.IsKilled)
				{
					isAttackingBarricade = true;
				}
				UnitBase currentThreat = null;
				if (!this.unit.ignoreOtherLivingUnits && !isAttackingBarricade)
				{
					currentThreat = this.unit.GetHighestThreat();
				}
				if (currentThreat != null && currentThreat != this.unit.targetUnit && !currentThreat.IsKilled && !currentThreat.IsDespawned)
				{
					// Reset so that the new target is not treated as one already being hit.
					this.startedHittingCurrentTarget = false;
					this.unit.SetTargetUnit(currentThreat);
				}
				if (this.unit.targetUnit != null)
				{
					// Once a building is being hit, the unit only turns toward it and searches for
					// nothing else.
					if (this.unit.targetUnit.unitTypeCategory == UnitTypeCategory.BuildingUnit && this.startedHittingCurrentTarget)
					{
						this.unit.LookInEnemyDirection();
					}
					else
					{
						BarricadeUnit closestBarricade = null;
						// Barricades are only searched for while the unit is walking, so a unit
						// already standing and fighting is not redirected.
						if (this.unit.MovingState == ExtNavMeshAgent.MoveState.MovingToPosition && doPOISearch)
						{
							closestBarricade = FindPOIUtility.FindClosestBarricadeUnit(this.unit, this.unit.ownedByPlayer, this.unit.GetFeetPosition());
							timeLastPOISearch = Time.time;
						}
						if (closestBarricade != null)
						{
							this.unit.SetTargetUnit(closestBarricade);
						}
						else if (currentThreat == null && !this.unit.ignoreOtherLivingUnits && !isAttackingBarricade && doPOISearch)
						{
							LivingUnit closestEnemyUnit = FindPOIUtility.FindClosestOrHighestPriorityAliveEnemy(this.unit.ownedByPlayer, this.unit.GetCenterPosition(), this.unit.EnemyDetectRange, this.unit.attackPriority, this.unit.GetCollider());
							timeLastPOISearch = Time.time;
							if (closestEnemyUnit != null && closestEnemyUnit != this.unit.targetUnit)
							{
								this.startedHittingCurrentTarget = false;
								this.unit.SetTargetUnit(closestEnemyUnit);
							}
						}
					}
				}
				float passedTimeSinceLastAttack = Time.time - this._lastAttackTime;
				bool inAttackRange = false;
				inAttackRange = this.IsUnitTargetInRange();
				if (inAttackRange)
				{
					// Stops on every in-range frame, even during the cooldown, so the unit does
					// not drift past its target.
					this.unit.StopMoving(false);
					if (passedTimeSinceLastAttack >= this.unit.AttackCooldown)
					{
						this.Attack(this.unit.targetAttackZone, this.unit.targetUnit);
					}
				}
				else if (!this._attackInProgress && !this.unit.IsGuarding)
				{
					// Custom attacks are cut off before chasing, so they do not keep running out
					// of range.
					this.StopCustomAttacksAndAnimations();
					this.unit.MoveToPosition(this.unit.targetAttackZone.GetFootPosition());
				}
			}
			else
			{
				this.startedHittingCurrentTarget = false;
				this.unit.ClearTargetUnit();
				// The target is cleared at once, but leaving the state waits for any running
				// attack to finish.
				if (!this._attackInProgress)
				{
					this.GoToState(this._previousState);
				}
			}
			// Yielding null repeats the loop every frame.
			yield return null;
		}
	}

	private void Attack(AttackZone attackZone, UnitBase targetUnit)
	{
		base.StartCoroutine(this.AttackCR(attackZone, targetUnit));
	}

	private IEnumerator AttackCR(AttackZone attackZone, UnitBase targetUnit)
	{
		// Set before any yield, so TryAttackingUnitCR sees the attack as running on its next
		// frame.
		this._attackInProgress = true;
		this.startedHittingCurrentTarget = true;
		float modifiedCritChance = this.unit.CrittChance;
		if (this.unit.StealthActive)
		{
			// Stealth turns every attack into a critical hit.
			modifiedCritChance = 1f;
		}
		// Damage is rolled once at the start of the swing from the unit's current stats.
		DamageInfo calculatedDamage = DamageUtility.GenerateAttackDamage(this.unit.MinDamage, this.unit.MaxDamage, this.unit.MinPiercingDamage, this.unit.MaxPiercingDamage, modifiedCritChance, this.unit.CrittModifier);
		this.unit.UnitDidAttack();
		this.unit.AttackAnimationOnce();
		// The cooldown counts from the start of the swing, not from the moment damage lands.
		this._lastAttackTime = Time.time;
		float dealDamageDelay = this.unit.GetDamageDelay();
		float startAttackTime = Time.time;
		bool attackAborted = false;
		// Delays longer than one second are polled each frame, and the swing is aborted if the
		// target dies or leaves range. Shorter delays are waited out whole, and only the target
		// check below applies.
		if (dealDamageDelay > 1f)
		{
			while (Time.time - startAttackTime < dealDamageDelay)
			{
				if (this.unit.HasAttackableTarget() && this.IsUnitTargetInRange())
				{
					yield return null;
				}
				else
				{
					attackAborted = true;
					break;
				}
			}
		}
		else
		{
			yield return new WaitForSeconds(dealDamageDelay);
		}
		if (this.unit.HasAttackableTarget() && !attackAborted)
		{
			// Warlocks play no sound here. Demolition, wizard and archer units each have their own
			// sound, and all others play a random sword sound.
			if (this.unit.unitType == UnitType.Demolition)
			{
				SoundManager.Current.Play(GameSounds.Explosion);
			}
			else if (this.unit.unitType != UnitType.Warlock)
			{
				if (this.unit.unitType == UnitType.Wizard)
				{
					SoundManager.Current.Play(GameSounds.WizardShoot);
				}
				else if (this.unit.unitType == UnitType.Archer)
				{
					SoundManager.Current.Play(GameSounds.Arrow1);
				}
				else
				{
					SoundManager.Current.PlayRandomFromCategory(GameSoundCategories.SwordSounds);
				}
			}
			// The normal hit runs when the unit has no custom attack or uses
			// NormalAndCustomAttack; CustomAttackOnly skips it.
			if (!this.unit.HasCustomAttack() || this.unit.customAttackMode == CustomAttackMode.NormalAndCustomAttack)
			{
				if (this.unit.isRanged)
				{
					float distanceToUnit = Vector3.Distance(this.unit.GetCenterPosition(), this.unit.targetAttackZone.GetPosition());
					float trajectoryHeight = ProjectileManager.Current.CalculateTrajectoryHeight(distanceToUnit, this.unit);
					// Flight time is distance divided by velocity; for example, 12 units at
					// velocity 6 gives a 2 second flight. The rolled damage is handed to the
					// projectile rather than applied here.
					float timeForProjectileToHit = distanceToUnit / this.unit.ProjectileVelocity;
					ProjectileManager.Current.SpawnProjectileWithTrajectory(this.unit.fireProjectile, this.unit.fireProjectileFromPosition.position, this.unit.targetAttackZone.transform, trajectoryHeight, timeForProjectileToHit, calculatedDamage, this.unit, targetUnit, attackZone);
					this.unit.LookAtObject(this.unit.targetAttackZone.GetPosition());
				}
				else
				{
					targetUnit.Damage(calculatedDamage.baseDamage, calculatedDamage.piercingDamage, calculatedDamage.critt, this.unit, attackZone);
					if (this.unit.customAttackMode == CustomAttackMode.NormalAndCustomAttack && this.unit.customAttack != null && this.unit.customAttack != null)
					{
						this.unit.customAttack.Damage(this.unit, targetUnit, calculatedDamage.baseDamage, calculatedDamage.piercingDamage, calculatedDamage.critt, attackZone);
					}
				}
			}
			else if (this.unit.customAttackMode == CustomAttackMode.CustomAttackOnly)
			{
				this.unit.customAttack.Damage(this.unit, targetUnit, calculatedDamage.baseDamage, calculatedDamage.piercingDamage, calculatedDamage.critt, attackZone);
			}
		}
		if (!attackAborted)
		{
			// Waits for the rest of the animation; for example, a 1.2 second animation with a 0.4
			// second delay waits 0.8 seconds more. An aborted swing skips this wait.
			yield return new WaitForSeconds(this.unit.GetAttackAnimationLength() - dealDamageDelay);
		}
		this._attackInProgress = false;
	}

	private void StopCustomAttacksAndAnimations()
	{
		if (this.unit.HasCustomAttack())
		{
			this.unit.customAttack.StopDamage();
		}
		if (this.unit.customAttackAnimation != null)
		{
			this.unit.customAttackAnimation.StopAttack();
		}
	}

	public override void EndState(State newState)
	{
		// Any custom attack or custom attack animation is stopped whenever the unit leaves this
		// state.
		this.StopCustomAttacksAndAnimations();
	}

	private float _lastAttackTime;

	/// <summary>
	/// True once a swing has started against the current target; reset whenever the target changes
	/// or is lost.
	/// </summary>
	private bool startedHittingCurrentTarget;

	private State _previousState;

	private bool _attackInProgress;
}
