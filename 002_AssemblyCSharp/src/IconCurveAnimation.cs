/*
 * Flies icon sprites along a three-point spline from startPoint through controlPoint to endPoint.
 * Each DoAnimation starts a coroutine that, after a delay, spawns a sprite and moves it at
 * constant speed with the chosen easing. Along the way it fades the sprite toward the end and
 * emits particles from any child particle system, then destroys the sprite. Live sprites are
 * tracked so StopAndDestroy can end every flight at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IconCurveAnimation : MonoBehaviour {

	public Transform startPoint;
	public Transform controlPoint;
	public Transform endPoint;
	public PackedSprite iconSpritePrefab;

	public float animationTime = 1;
	public EasingType easingType = EasingType.Linear;
	public float fadeOutTime = 3;

	public bool usePooledIcon = true;

	/// <summary>
	/// Rebuilt by InitializePoints before each use, so moved point transforms are followed.
	/// </summary>
	private Vector3[] _pts;

	private List<PackedSprite> _sprites = new List<PackedSprite>();
	private float _pathPosition;

	/// <summary>
	/// Shared by all flights; each new flight overwrites it with its own sprite's system.
	/// </summary>
	private ParticleSystem _particleSystem;

	private void Start() {
		InitializePoints();
	}

	public void DoAnimation() {
		InitializePoints();
		DoAnimation(0);
	}

	public void DoAnimation(float delay) {
		InitializePoints();
		StartCoroutine(DoAnimationCR(delay));
	}

	private IEnumerator DoAnimationCR(float delay) {
		yield return new WaitForSeconds(delay);

		PackedSprite spriteInstance = iconSpritePrefab.gameObject.Instantiate<PackedSprite>(usePooledIcon);
		_sprites.Add(spriteInstance);

		_particleSystem = spriteInstance.GetComponentInChildren<ParticleSystem>();

		float t = 0;
		float totalTime = 0;

		// Quick reset in case things got faded somehow before activation...
		spriteInstance.ResetFade();

		if (_particleSystem != null) {
			_particleSystem.Clear();
		}

		bool fading = false;

		// t advances by frame time over animationTime and the loop ends once t passes 1, so a
		// flight lasts about animationTime seconds.
		while (t <= 1) {
			spriteInstance.transform.position = Spline.InterpConstantSpeed(_pts, t, easingType, false, true);

			totalTime += Time.deltaTime;
			t += Time.deltaTime / animationTime;

			// The fade starts once the remaining time is at most fadeOutTime: with animationTime 5
			// and fadeOutTime 3 it starts after 2 seconds, and a fadeOutTime of at least
			// animationTime fades from the first frame.
			if (animationTime - totalTime <= fadeOutTime && !fading) {
				spriteInstance.FadeOut(fadeOutTime);
				fading = true;
			}

			if (_particleSystem != null) {
				// Flares-- take a look at the particle system settings in the prefab.
				// Emit a few at a time slowly, but maintain a constant framerate/emission.
				_particleSystem.Emit(5);
			}

			yield return new WaitForEndOfFrame();
		}

		if (_particleSystem != null) {
			// Let the particles stick around a little while at the end
			// so they don't abruptly cut off...
			yield return new WaitForSeconds(0.6f);
			_particleSystem.Clear();
			_particleSystem.Stop();
			_particleSystem = null;

		}

		_sprites.Remove(spriteInstance);
		DestroySprite(spriteInstance);
	}

	public void StopAndDestroy(bool destroyParticleSystem) {

		StopAllCoroutines();

		foreach(PackedSprite sprite in _sprites) {
			if (sprite != null) {
				DestroySprite(sprite);
			}
		}
		_sprites.Clear();

		if (_particleSystem != null) {
			_particleSystem.Clear();
			_particleSystem.Stop();
			// The particle system is stopped either way; the reference is kept only when
			// destroyParticleSystem is false.
			if (destroyParticleSystem) {
				_particleSystem = null;
			}
		}
	}

	public void StopAndDestroy() {
		StopAndDestroy(true);
	}

	private void DestroySprite(PackedSprite sprite) {
		// Destroys by the route matching the usePooledIcon flag passed to Instantiate: the
		// extension for pooled icons, Unity's Destroy otherwise.
		if (usePooledIcon) {
			sprite.gameObject.Destroy();
		} else {
			Destroy(sprite.gameObject);
		}
	}

	private void InitializePoints()
	{
		_pts = new Vector3[3];

		//Defining Path
		_pts[0] = startPoint.position;
		_pts[1] = controlPoint.position;
		_pts[2] = endPoint.position;
	}

	private void OnDrawGizmos() {
		if (startPoint != null && controlPoint != null && endPoint != null) {
			InitializePoints();
			Spline.GizmoDraw(_pts, 0.5f, EasingType.Linear);
		}
	}
}
