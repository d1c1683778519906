/*
 * Emits a single burst from the assigned particle system at a given world position, either right
 * away or after a delay that runs as a coroutine on this component.
 */
using System.Collections;
using UnityEngine;

public class ExtParticleSystem : MonoBehaviour{
	
	public ParticleSystem particleSystem;
	
	/// <summary>
	/// Cached in Awake, and stays null when no particle system is assigned.
	/// </summary>
	Transform _particleSystemTransform;
	
	void Awake(){
		if(particleSystem != null){
			_particleSystemTransform = particleSystem.transform;
		}
	}
	
	public void SpawnParticlesDelayed(Vector3 position, float delay){
		StartCoroutine(SpawnParticlesDelayedCR(position, delay));
	}
	
	IEnumerator SpawnParticlesDelayedCR(Vector3 position, float delay){
		yield return new WaitForSeconds(delay);
		SpawnParticles(position);
	}
	
	public void SpawnParticles(Vector3 position){
		_particleSystemTransform.position = position;
		particleSystem.Emit(position, Vector3.zero, particleSystem.startSize, particleSystem.startLifetime, particleSystem.startColor);
	}
}
