/*
 * Wraps a comet's sprite, particle system and trail so callers can hide the sprite, stop or clear
 * particles, and turn the trail on or off.
 */
using UnityEngine;

public class MagicComet : MonoBehaviour {

    public PackedSprite sprite;
	public ParticleSystem particleSystem;
	public TrailRenderer trailRenderer;

	private Transform _transform;

	void Awake () 
	{
		_transform = sprite.transform;
	}

	public void Explode()
	{
		// The sprite hides regardless of MelneVelManager; only stopping the particles depends on
		// it being loaded.
		sprite.Hide(true);

		if (particleSystem != null  && MelneVelManager.IsLoaded)
		{
			particleSystem.Stop();
		}
	}

	public void ClearParticles()
	{
		if (particleSystem != null && MelneVelManager.IsLoaded)
		{
			particleSystem.Clear();
		}
	}

	public void StartTrail()
	{
		// The trail changes only while MelneVelManager.IsLoaded; otherwise the call does nothing.
		if (trailRenderer != null && MelneVelManager.IsLoaded)
		{
			trailRenderer.enabled = true;
		}
	}

	public void StopTrail()
	{
		if (trailRenderer != null && MelneVelManager.IsLoaded)
		{
			trailRenderer.enabled = false;
		}
	}
}
