/*
 * Shakes this object's rotation about z every shakeInterval seconds, waiting one interval before
 * the first shake; the _shaking flag keeps StartShake from running a second loop until StopShake
 * clears it.
 */
using UnityEngine;
using System.Collections;

public class ShakeTransform : MonoBehaviour
{
	bool		_shaking;
	
	public float shakeInterval = 7f;
	
	public void StartShake()
	{
		if ( !_shaking )
		{
			_shaking = true;
			StartCoroutine( ShakeCR() );
		}
	}
	
	IEnumerator ShakeCR()
	{
		while(true)
		{
			yield return new WaitForSeconds( shakeInterval );
			ShakeRotation.Do(
				gameObject,
				new Vector3 ( 0, 0, 1.1f ),
				1.5f,
				0.3f,
				0f,
				null,
				null 
			);
		}
	}
	
	public void StopShake()
	{
		StopAllCoroutines();
		transform.localScale = Vector3.one;
		_shaking = false;
	}
	
	void OnDestroy()
	{
		StopShake();
	}
}
