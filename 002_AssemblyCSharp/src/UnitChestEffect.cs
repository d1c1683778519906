/*
 * Plays a one-off particle effect at a ground position. InitializeAndStart destroys any effect
 * still present, then creates, places, parents and tints a new system from the prefab. A coroutine
 * plays it for its duration, after which StopAndCleanup destroys it.
 */
using UnityEngine;
using System.Collections;

public class UnitChestEffect : MonoBehaviour 
{
	public GameObject particleSystemPrefab;

	private ParticleSystem _unitChestParticleSystem;

	public void InitializeAndStart(Vector3 pos, ChestType chestType, Color effectColor)
	{
		StopAndCleanup();

		if (_unitChestParticleSystem == null)
		{
			_unitChestParticleSystem = InstantiateUtility.Instantiate<ParticleSystem>(particleSystemPrefab, true);
			var newPos = pos;
			// Only the height is replaced, by the on-ground scene depth for that position; x and z
			// come from pos.
			newPos.y = SceneDepths.GetSceneDepth(SceneDepth.OnGround, pos);
			_unitChestParticleSystem.transform.position = newPos;
			_unitChestParticleSystem.transform.parent = transform;
			_unitChestParticleSystem.transform.localRotation = Quaternion.Euler(new Vector3(7, -180, -180));
			_unitChestParticleSystem.startColor = effectColor;

			StartCoroutine(ShowEffeectCR());
		}
	}

	private IEnumerator ShowEffeectCR()
	{
		_unitChestParticleSystem.Play();

		yield return new WaitForSeconds(_unitChestParticleSystem.duration);

		StopAndCleanup();
	}

	public void StopAndCleanup()
	{
		if (_unitChestParticleSystem != null)
		{
			_unitChestParticleSystem.Stop();
			_unitChestParticleSystem.Clear();

			InstantiateUtility.Destroy(_unitChestParticleSystem.gameObject);
			_unitChestParticleSystem = null;
		}
	}
}
