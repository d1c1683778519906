/*
 * Repeatedly shakes this object's rotation about its y axis: the first shake starts at once, then
 * one follows every interval seconds, each ending the previous animation before starting the next.
 * Stopping ends the loop and animations and restores the rotation captured in Awake.
 */
using UnityEngine;
using System.Collections;

public class ShakeSpriteInterval : MonoBehaviour
{
	EZAnimation _anim;
	Quaternion _startRotation;
	
	public float interval = 6f;
	public bool autoStart = true;
	
	void Awake()
	{
		_startRotation = transform.localRotation;
	}
	
	void Start()
	{
		if ( autoStart )
		{
			StartShakeSprite();
		}
	}
	
	
	public void StartShakeSprite()
	{
		StartCoroutine( ShakeSpriteCR() );
	}
	
	public void StopShakeSprite()
	{
		StopAllCoroutines();
		EZAnimator.StopAnimations(gameObject);
		transform.localRotation = _startRotation;
	}
	
		
	IEnumerator ShakeSpriteCR()
	{
		while(true)
		{
			if ( _anim != null )
			{
				_anim.End();
			}
			
			_anim =
				 ShakeRotation.Do(
					gameObject,
					new Vector3 ( 0f, 1.1f, 0 ),
					1.5f,
					0.3f,
					0f,
					null,
					null 
				);
			yield return new WaitForSeconds( interval );
		}
	}
	
	void OnDestroy()
	{
		StopShakeSprite();
	}
}
