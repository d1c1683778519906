/*
 * Plays a one-shot tinted particle burst for a chest. It spawns the prefab at the given spot
 * lifted to sky depth and plays it while drifting 2 units along z over 2 seconds. After the
 * system's duration it stops, clears and destroys it.
 */
using UnityEngine;

using System.Collections;

public class ChestEffect : MonoBehaviour
{
	public GameObject particleSystemPrefab;
	private ParticleSystem _chestParticleSystem;

    public void InitializeAndStart(Vector3 pos, ChestType chestType, Color effectColor)
    {
		// Removes any previous effect first, so the null check below always passes and only one
		// system exists at a time.
		StopAndCleanup();

        if( _chestParticleSystem == null )
        {
            _chestParticleSystem = InstantiateUtility.Instantiate<ParticleSystem>(particleSystemPrefab, true);
            Vector3 particleSystemPosition = pos;
            particleSystemPosition.y = SceneDepths.GetSceneDepth(SceneDepth.InSky, pos);
            _chestParticleSystem.transform.position = particleSystemPosition;
            _chestParticleSystem.startColor = effectColor;

            StartCoroutine(ShowEffeectCR());
        }
    }

	private IEnumerator ShowEffeectCR()
	{
		_chestParticleSystem.Play();
        AnimatePosition.Do(_chestParticleSystem.gameObject, EZAnimation.ANIM_MODE.By, new Vector3(0, 0, 2), new EZAnimation.Interpolator(EZAnimation.linear), 2, 0, null, null);

        // Waits one full run of the particle system before tearing it down.
        yield return new WaitForSeconds(_chestParticleSystem.duration);

        StopAndCleanup();

        yield break;
	}

	public void StopAndCleanup()
	{
	    if( _chestParticleSystem != null )
	    {
	        EZAnimator.StopAnimations(_chestParticleSystem.gameObject);
	        _chestParticleSystem.Stop();
	        _chestParticleSystem.Clear();

			InstantiateUtility.Destroy(_chestParticleSystem.gameObject);
			_chestParticleSystem = null;
	    }
	}

}
