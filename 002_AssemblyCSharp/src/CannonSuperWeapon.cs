using UnityEngine;
using System;

public class CannonSuperWeapon : MonoBehaviour {

	public GameObject cannonBallPrefab;
	public GameObject explosionPrefab;
	public GameObject waterSplashPrefab;

    private static float _cannonBallSpeed = 0.3f;

	/// <summary>
	/// One shot per instance: after attackTime the ball hides and damage lands at explodePosition.
	/// After a further 1.5 s the ball and this GameObject are destroyed.
	/// </summary>
	public void Fire (Vector3 explodePosition, Transform fireFromPosition, float trajectoryHeight, float attackTime, bool shouldExplode, Action<Vector3> doDamageAction) {
		
        Projectile cannonBall = InstantiateUtility.Instantiate<Projectile>(cannonBallPrefab, true);
        cannonBall.transform.position = fireFromPosition.position;

		ParticleSystem particleSystem = null;
		// When the app is not loaded, particleSystem stays null and every later particle step is
		// skipped.
		if (MelneVelManager.IsLoaded)
		{
			particleSystem = cannonBall.trailParticleSystem;
			if (particleSystem != null)
			{
				particleSystem.Clear();
				particleSystem.Stop();
			}
		}

        // The same attackTime also delays the impact below, so the hit lines up with the ball's
        // arrival.
        cannonBall.FireAtPosition(fireFromPosition.position, explodePosition, trajectoryHeight, attackTime, false);

        InvokeUtility.RunActionDelayed(() => {
			//Stop the particle system now that we are at the attackTime of the cannon ball	
			if (particleSystem != null && MelneVelManager.IsLoaded)
			{
				particleSystem.Stop();
			}

			cannonBall.sprite.Hide(true);
			if (shouldExplode)
			{
				SpawnExplosion (explodePosition, doDamageAction);
			}
			else
			{
				SpawnWaterSplash(explodePosition, doDamageAction);
			}
			
			InvokeUtility.RunActionDelayed(() => {
				if (particleSystem != null  && MelneVelManager.IsLoaded)
				{
					particleSystem.Clear();
				}

                cannonBall.CleanupAndDestroy();
				InstantiateUtility.Destroy(gameObject);
			}, 1.5f, this); // cleanup particle system 1.5s after explode/splash.
		}, attackTime, this);
	}
	
	public static float CalculateTrajectoryHeight(Vector3 explodePosition, Vector3 fireFromPosition) {
        // horizontal distance in world-space between my location and target
        Vector3 explodePos = explodePosition; // .02, .9,0
        explodePos.y = 0;
        explodePos.z = 0; // now .02, 0,0

        Vector3 localPos = fireFromPosition; // 11.24, 1.2, 0
        localPos.y = 0;
        localPos.z = 0; // now 11.24, 0,0

		float distToReachTarget = Vector3.Distance(localPos, explodePos); // distance if say 11.22

        // vertical distance in world-space between my location and target
        Vector3 explodeVertical = explodePosition;
        explodeVertical.y = 0;
        explodeVertical.x = 0;

        Vector3 localVertical = fireFromPosition;
        localVertical.y = 0;
        localVertical.x = 0;

        float heightDist = Vector3.Distance(localVertical, explodeVertical);

        // arbitrary; higher number = craziness at shorter distances.  Lower number = lazier arc.
        float arbitraryNumber = 2f + 0.35f * (11 - distToReachTarget) + 0.3f * heightDist;
			
        return arbitraryNumber;
	}

    public static float CalculateAttackTime(float trajectoryHeight) {
        // A height of 2 gives 0.6 s of flight.
        return _cannonBallSpeed * trajectoryHeight; //the constant is arbitrary; just the higher the trajectory, the longer time it has to travel
	}

	
	
	#region	Helper Functions
	
	private void SpawnExplosion (Vector3 explodePosition, Action<Vector3> doDamageAction) {
		doDamageAction(explodePosition);

		SoundManager.Current.Play(GameSounds.ScorchedEarth);
		SoundManager.Current.Play(GameSounds.Explosion);

		Explosion explosion = InstantiateUtility.Instantiate<Explosion>(explosionPrefab, true);
		explosion.Explode(explodePosition);
	}
	
	private void SpawnWaterSplash (Vector3 explodePosition, Action<Vector3> doDamageAction) {
		WaterExplosion waterExplosion = InstantiateUtility.Instantiate<WaterExplosion>(waterSplashPrefab, true);
		doDamageAction(explodePosition);
		SoundManager.Current.Play(GameSounds.Splash);
		waterExplosion.Explode(explodePosition);
	}
	
	#endregion
}
