/*
 * A spike trap that raises and lowers its spikes on a timer and damages living units under its
 * sprite each time the spikes rise. Initialize records each spike's raised position, works out its
 * lowered position and drops the spikes instantly. StartSpikes then waits the start delay and
 * alternates, keeping the spikes down for the down time and up for the up time. A linked stop zone
 * is on while the spikes are up, and smoke plays for one second on each move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Serializable, so each spike's sprite and positions can be set per element in the inspector.
/// </summary>
[Serializable]
public class Spike
{
	public PackedSprite spike;

	public Vector3 upPosition;

	public Vector3 downPosition;
}
public class Spiketrap : MonoBehaviour
{
	public PackedSprite spikeTrapSprite;

	public Spike[] spikes;

	public ParticleSystem smokeParticleSystem;

	public StopZone stopZone;

	/// <summary>
	/// Added to each spike's local z to get its lowered position.
	/// </summary>
	public float spikesDownOffsetZ;

	private bool _spikesUp;

	/// <summary>
	/// These defaults are replaced in Initialize.
	/// </summary>
	private float _spikeDownTime = 10f;

	private float _spikeUpTime = 1f;

	private float _spikeDamage = 50f;

	private float _spikeStartDelay = 3f;

	public bool SpikesUp
	{
		get
		{
			return this._spikesUp;
		}
	}

	private void Awake()
	{
		this.smokeParticleSystem.Stop();
	}

	public void Initialize(float spikeUpTime, float spikeDownTime, float spikeDamage, float spikeStartDelay)
	{
		SceneDepths.SetSceneDepth(base.transform, SceneDepth.OnGround);
		Spike[] array = this.spikes;
		for (int i = 0; i < array.Length; i++)
		{
			Spike spike = array[i];
			// Wherever the spike sits at initialization is taken as its raised position.
			spike.upPosition = spike.spike.transform.localPosition;
			spike.downPosition = new Vector3(spike.upPosition.x, spike.upPosition.y, spike.upPosition.z + this.spikesDownOffsetZ);
		}
		this._spikeUpTime = spikeUpTime;
		this._spikeDownTime = spikeDownTime;
		// A negative down time or start delay is replaced by a random value from 2 to 15 seconds,
		// picked once per trap, so traps sharing the same values can fall out of step.
		if (this._spikeDownTime < 0f)
		{
			this._spikeDownTime = UnityEngine.Random.Range(2f, 15f);
		}
		this._spikeDamage = spikeDamage;
		this._spikeStartDelay = spikeStartDelay;
		if (this._spikeStartDelay < 0f)
		{
			this._spikeStartDelay = UnityEngine.Random.Range(2f, 15f);
		}
		// Zero animation time snaps the spikes down, and zero dust time skips the smoke.
		this.BringSpikesDown(0f, 0f);
	}

	public void StartSpikes()
	{
		base.StartCoroutine(this.RunSpikesCR());
	}

	private IEnumerator RunSpikesCR()
	{
		// The spikes start down, so the first pass after the delay raises them.
		yield return new WaitForSeconds(this._spikeStartDelay);
		for (;;)
		{
			if (this._spikesUp)
			{
				this.BringSpikesDown(0.5f, 1f);
				// The spikes sink over 0.5 seconds and rise faster, over 0.15 seconds.
				yield return new WaitForSeconds(this._spikeDownTime);
			}
			else
			{
				this.BringSpikesUp(0.15f, 1f);
				yield return new WaitForSeconds(this._spikeUpTime);
			}
		}
	}

	private void BringSpikesDown(float spikeAnimationTime, float dustTime)
	{
		this._spikesUp = false;
		SoundManager.Current.Play(GameSounds.SpikesIn);
		Spike[] array = this.spikes;
		for (int i = 0; i < array.Length; i++)
		{
			Spike spike = array[i];
			AnimatePosition.Do(spike.spike.gameObject, EZAnimation.ANIM_MODE.To, spike.downPosition, EZAnimation.linear, spikeAnimationTime, 0f, null, null);
		}
		if (this.stopZone != null)
		{
			this.stopZone.Disable();
		}
		if (dustTime > 0f)
		{
			this.smokeParticleSystem.Play();
			base.StartCoroutine(this.StopParticlesAfterTime(dustTime));
		}
	}

	private void BringSpikesUp(float spikeAnimationTime, float dustTime)
	{
		this._spikesUp = true;
		SoundManager.Current.Play(GameSounds.SpikesOut);
		Spike[] array = this.spikes;
		for (int i = 0; i < array.Length; i++)
		{
			Spike spike = array[i];
			AnimatePosition.Do(spike.spike.gameObject, EZAnimation.ANIM_MODE.To, spike.upPosition, EZAnimation.linear, spikeAnimationTime, 0f, null, null);
		}
		if (this.stopZone != null)
		{
			this.stopZone.Enable();
		}
		if (dustTime > 0f)
		{
			this.smokeParticleSystem.Play();
			base.StartCoroutine(this.StopParticlesAfterTime(dustTime));
		}
		// Damage is dealt once, at the start of each rise, not for the whole time the spikes are
		// up.
		this.DealDamageInsideZone();
	}

	private void DealDamageInsideZone()
	{
		// Units are found from the trap sprite's position, width and height.
		List<LivingUnit> aliveUnits = FindPOIUtility.FindAliveUnitsInZone(this.spikeTrapSprite.transform.position, this.spikeTrapSprite.width, this.spikeTrapSprite.height);
		foreach (LivingUnit unit in aliveUnits)
		{
			// All spike damage is piercing, with no crit, no attacker and no attack zone.
			unit.Damage(0f, this._spikeDamage, false, null, null);
		}
		GameAchievementsManager.Current.SpikeTrapDamagedUnits(aliveUnits);
	}

	private IEnumerator StopParticlesAfterTime(float duration)
	{
		yield return new WaitForSeconds(duration);
		this.smokeParticleSystem.Stop();
		yield break;
	}
}
