/*
 * One falling fireball of a rain of fire. Spawn places it at its ground point and starts a
 * coroutine that fades the sprite in and slides it along a diagonal from above, down past that
 * point. After lifeTime, a point inside a water area just fades the fireball out. Otherwise it
 * plays a sound, shows the pulse-ring explosion, fades the fireball and leaves a crater. Half a
 * second later the object is destroyed.
 */
using System.Collections;
using UnityEngine;

public class RainOfFireFireBall : MonoBehaviour 
{
	public PackedSprite fireBallSprite;
	public PackedSprite pulseRingSprite;
	public Transform fireBall;
	public Transform pulseRing;

	private Transform _transform;

	/// <summary>
	/// Ground point where the fireball lands, also used for scene depth and the water check.
	/// </summary>
	private Vector3 _fallAroundPosition;
	private float _fallOffsetY;
	private float _fallOffsetX;

	private float _lifeTime;



	private void Awake()
	{
		_transform = transform;
	}

	private void Start()
	{
		
	}

	public static void Spawn(GameObject rainOfFireFireBallPrefab, Vector3 fallAroundPosition, float fallHeight, float fallOffsetX, float lifeTime)
	{
		var fireball = InstantiateUtility.Instantiate<RainOfFireFireBall>(rainOfFireFireBallPrefab, true);
		fireball.transform.position = fallAroundPosition;
        fireball._lifeTime = lifeTime;
		fireball._fallAroundPosition = fallAroundPosition;
		fireball._fallOffsetY = fallHeight;
		fireball._fallOffsetX = fallOffsetX;
		fireball.FallFromSky();
	}

	private void FallFromSky()
	{
		this.pulseRingSprite.Hide(false);
		StartCoroutine(FallFromSkyCR());
	}

	private IEnumerator FallFromSkyCR()
	{
        this.fireBallSprite.Hide(false);
		var fireballOvershootLength = 0.1f;
        var fireBallEndPosition = Vector3.zero;
        // The start is a local offset; RainOfFire passes (0.33, 1.5), so the ball falls from up
        // and to the right.
        var fireBallStartPosition = fireBallEndPosition + new Vector3(this._fallOffsetX, this._fallOffsetY);
		var trajectoryVector = fireBallEndPosition - fireBallStartPosition;
        // For a start of (0.33, 1.5) the overshoot end is (-0.33, -1.5). Run linearly over
        // 2×lifeTime, the midpoint reached at lifeTime is (0, 0), where impact is handled.
        var trajectoryVectorOvershoot = trajectoryVector * 2.0f;
        var overshootEndPosition = fireBallStartPosition + trajectoryVectorOvershoot;
		// Angle of the fall direction; adding 90 degrees below turns the sprite to face along it.
		var rotAngle = Mathf.Atan2(trajectoryVector.y, trajectoryVector.x) * Mathf.Rad2Deg;

		// Rotate the sprite lineary towards the path.
		this.fireBallSprite.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, rotAngle + 90);

		FadeSpriteUtility.FadeIn(this.fireBallSprite, 0.15f, null);

		var fireBallEndWorldPosition = this.fireBallSprite.transform.TransformPoint(Vector3.zero);
        
		SceneDepths.SetSceneDepth(
                this.fireBallSprite.transform,
                SceneDepth.AboveGround,
                this._fallAroundPosition);

        AnimatePosition.Do(fireBall.gameObject, EZAnimation.ANIM_MODE.By, fireBallStartPosition, overshootEndPosition, new EZAnimation.Interpolator(EZAnimation.linear), _lifeTime * 2.0f);
        
        yield return new WaitForSeconds(this._lifeTime);

	    // A landing in water skips the sound, the explosion and the crater.
	    if (SuperWeaponManager.Current.IsPositionInsideWaterAreas(this._fallAroundPosition))
	    {
            FadeSpriteUtility.FadeOut(this.fireBallSprite, 0.0f, null);
	    }
	    else
	    {
            SoundManager.Current.Play(GameSounds.WarlockAttack);

	        this.pulseRing.localPosition = fireBallEndPosition;
	        this.pulseRingSprite.Hide(false);
	        this.pulseRingSprite.PlayAnim("Explode");
	        SceneDepths.SetSceneDepth(
	            this.pulseRingSprite.transform,
	            SceneDepth.AboveGround,
	            this._fallAroundPosition);


	        // Fade out the fireball
	        FadeSpriteUtility.FadeOut(this.fireBallSprite, 0.1f, null);

	        // Craters
	        SuperWeaponManager.Current.SpawnCrater(this._fallAroundPosition, 0.5f, 1.5f);	 
	    }

        // Gives the pulse ring and the fade-out time to play before the object is removed.
        yield return new WaitForSeconds(0.5f);

        InstantiateUtility.Destroy(gameObject);
	}
}
