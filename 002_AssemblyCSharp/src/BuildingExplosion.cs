/*
 * Spawns one particle-system clone per explosion point under this object, plays them together, and
 * destroys them on the next Cleanup or Explode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BuildingExplosion : MonoBehaviour {

	public Transform [] explosionPositions;
	public GameObject explosionParticleSystemPrefab;
	
	private List<ParticleSystem> _explosions = new List<ParticleSystem>();
	
	/// <summary>
	/// Mirrors each explosion point relative to this transform through PositionObjectUtility.
	/// </summary>
	public void InvertExplosions ()
	{
		foreach (Transform t in explosionPositions)
			PositionObjectUtility.InvertLocalPositionBasedOnORootObject(transform, t);
	}
	
	public void Cleanup ()
	{
		StopAllCoroutines();
		foreach(ParticleSystem p in _explosions)
		{
			p.Stop();
			p.Clear();
			InstantiateUtility.Destroy(p.gameObject);
		}
		_explosions.Clear();
	}
	
	public void Explode (Action readyToPlayCallback)
	{
		// Clearing first keeps repeated calls from stacking old clones.
		Cleanup();
		
		foreach(Transform t in explosionPositions)
		{
			ParticleSystem clonedExplosion = InstantiateUtility.Instantiate<ParticleSystem>(explosionParticleSystemPrefab, false);
			clonedExplosion.transform.parent = transform;
			clonedExplosion.transform.position = t.position;
			clonedExplosion.transform.localRotation = Quaternion.Euler(new Vector3(90,0,0));
			_explosions.Add(clonedExplosion);
		}
		
		// The callback runs after every clone is placed but before any of them plays.
		if(readyToPlayCallback != null)
		{
			readyToPlayCallback();
		}
		
		foreach (ParticleSystem p in _explosions)
			p.Play();
		
	}
}
