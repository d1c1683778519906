/*
 * Moves the object to the given point and plays its particle system for one second, then stops it,
 * clears it and destroys the object. Disabling the object cancels this sequence.
 */
using UnityEngine;
using System.Collections;

public class WaterExplosion : MonoBehaviour {
	public ParticleSystem explosionParticleSystem;
	
	public void Explode(Vector3 firePosition) {
		StartCoroutine(ExplodeCR(firePosition));
	}
	
	private IEnumerator ExplodeCR(Vector3 firePosition) {
		transform.position = firePosition;
		if(explosionParticleSystem) {
			explosionParticleSystem.Play();
		}
		
		yield return new WaitForSeconds(1f);
		explosionParticleSystem.Stop();
		explosionParticleSystem.Clear();
		InstantiateUtility.Destroy(gameObject);
	}
	
	/// <summary>
	/// Stopping the coroutine here also skips the destroy step.
	/// </summary>
	private void OnDisable() {
		StopAllCoroutines();
	}
}
