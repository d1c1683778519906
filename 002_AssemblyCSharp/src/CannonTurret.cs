/*
 * Turns a cannon turret about its vertical axis to face a shot, signals that it may fire, then
 * turns it back. AlignCannonTurret starts a coroutine that lerps the local rotation toward a
 * computed yaw, calls readyToFire, waits 1.5 seconds and lerps back to the rotation saved in
 * Start.
 */
using UnityEngine;
using System.Collections;

public class CannonTurret : MonoBehaviour
{
	private const float PLAYER_ROTATION_TIME_FACTOR = 3.0f;
	
	void Start()
	{
		// Left-side turrets get a 100-degree yaw before the rest rotation is saved, so the return
		// swing ends at that offset.
		if(player.PlayerSide == PlayerSide.Left)
			turretCannonRotationTransform.Rotate(0.0f, 100.0f, 0.0f);					

		_startRotation = turretCannonRotationTransform.localRotation;
	}
	
	public void AlignCannonTurret(Vector3 firePosition, float trajectoryHeight, System.Action readyToFire)
	{	
		StartCoroutine(RotateCannonTurret(firePosition, trajectoryHeight, readyToFire));
	}
	
	private IEnumerator RotateCannonTurret(Vector3 firePosition, float trajectoryHeight, System.Action readyToFire)
	{	
		Vector3 pos = turretCannonRotationTransform.position;
	
		float angle = CalculateAngle(pos, firePosition, trajectoryHeight);
		
		Quaternion targetRotation = Quaternion.Euler(new Vector3(0, angle, 0));
		Quaternion currentRotation = turretCannonRotationTransform.localRotation;
		
		float ratio = Mathf.Abs(currentRotation.y - targetRotation.y);
		// The duration is three times the change in the quaternion's y component; for example, y
		// going from 0 to 0.5 gives 1.5 seconds.
		float rotationTotalTime = PLAYER_ROTATION_TIME_FACTOR * ratio;

		float startTime = Time.time;
		float endTime = startTime + rotationTotalTime;
		
		float elapsedTime = Time.time - startTime;
		float progress = elapsedTime / rotationTotalTime;
		while(elapsedTime <= rotationTotalTime)
		{
			elapsedTime = Time.time - startTime;
			progress = elapsedTime / rotationTotalTime;
			// Quaternion.Lerp clamps progress to 1, so the last pass, which may run past the end
			// time, lands exactly on the target.
			turretCannonRotationTransform.localRotation = Quaternion.Lerp(currentRotation, targetRotation, progress);
			
			yield return new WaitForSeconds(0.01f);
		}
		
		// The callback runs as soon as the first swing ends, while the coroutine carries on to the
		// return swing.
		readyToFire();
		
		yield return new WaitForSeconds(1.5f);
		
		targetRotation = _startRotation;
		currentRotation = turretCannonRotationTransform.localRotation;
		
		ratio = Mathf.Abs(currentRotation.y - targetRotation.y);
		rotationTotalTime = PLAYER_ROTATION_TIME_FACTOR * ratio;
		
		startTime = Time.time;
		endTime = startTime + rotationTotalTime;
		
		elapsedTime = Time.time - startTime;
		progress = elapsedTime / rotationTotalTime;
		while(elapsedTime <= rotationTotalTime)
		{
			elapsedTime = Time.time - startTime;
			progress = elapsedTime / rotationTotalTime;
			turretCannonRotationTransform.localRotation = Quaternion.Lerp(currentRotation, targetRotation, progress);
			
			yield return new WaitForSeconds(0.01f);
		}
	}
	

	
	float CalculateAngle(Vector3 fromPosition, Vector3 toPosition, float trajectoryHeight)
	{
		float interval = 0.05f;
		
		// The aim point lies 5% of the way to the target and is raised in z by the arc's height
		// there, which is sin(0.05π), about 0.156, times trajectoryHeight times the height ratio.
		Vector3 intervalPoint = Vector3.Lerp(fromPosition, toPosition, interval);
		intervalPoint.z += trajectoryHeight * Projectile.GetHeightRatio(fromPosition, toPosition) * Mathf.Sin( Mathf.Clamp01(interval) * Mathf.PI);
		
		Vector3 intereading = intervalPoint - fromPosition;
		
		// This gives a heading on the x–z plane with its sign flipped before use as a yaw; a
		// target straight along +x with no height gives 0 degrees.
		float angle = -1.0f * Mathf.Atan2(intereading.z, intereading.x) * Mathf.Rad2Deg;
		
		return angle;
	}
	
	public Player player;
	private Quaternion _startRotation;
	public Transform turretCannonRotationTransform;
}
