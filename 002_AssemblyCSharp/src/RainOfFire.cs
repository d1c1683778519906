using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RainOfFire : MonoBehaviour
{
	public GameObject rainOfFireFireBallPrefab;

	private float _travelTime;

	private int _currentSpawnPositionIndex;

    public float minimumDistanceBetweenFireBalls = 0.5f;

    public float areaRadius = 1.0f;

    public float fireBallLifeTime = 1.0f;

    public float timeBetweenFireBalls = 10.33f;

    private int _lastPositionIndex = -1;

    private Vector3 _lastRandomPosition = VectorUtility.undefined;

    static Vector3 _drawGizmoHere = Vector3.zero;

    private void Start()
    {
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(_drawGizmoHere, 1.0f);
    }

	/// <summary>
	/// Shares one static gizmo position across all instances, so only the most recent spawn is
	/// drawn.
	/// </summary>
	public static RainOfFire Spawn(GameObject rainOfFirePrefab, Vector3 worldSpawnPosition) //worldSpawnPosition is the ground position where center of area is
    {
        var rainOfFire = InstantiateUtility.Instantiate<RainOfFire>(rainOfFirePrefab, true);        
        rainOfFire.transform.position = worldSpawnPosition; //this will be the area
        _drawGizmoHere = worldSpawnPosition;
        rainOfFire.StartAnimation();
        return rainOfFire;
    }

    public void StartAnimation()
    {
        StartCoroutine(StartAnimationCR());
    }

    public void StopAnimation()
    {
        StopAllCoroutines();
    }

    public IEnumerator StartAnimationCR()
    {
        // Loops until StopAnimation stops all coroutines; one fireball is spawned every
        // timeBetweenFireBalls seconds.
        while (true)
        {
			//Random position

            Vector3 randomPosition = Random.insideUnitCircle*areaRadius;
            int tries = 0;
            // Up to 10 rerolls to keep each fireball at least minimumDistanceBetweenFireBalls from
            // the previous one; after that the last roll is used anyway.
            while (Vector3.Distance(randomPosition, _lastRandomPosition) < minimumDistanceBetweenFireBalls && tries < 10)
            {
                randomPosition = Random.insideUnitCircle * areaRadius;
                tries++;
            }

            if (tries >= 10)
            {
                Debug.LogError("Warning! The minimum distance between fireballs seem to be a bit high! Having problem finding spawn positions. /Rain of Fire");
            }
            // insideUnitCircle fills x and y, so y is moved into z to spread the points over the
            // ground plane around transform.position.
            randomPosition.z = randomPosition.y; //move the 2D z value into our 3D y since spawnposition is 3d based on x and z
            randomPosition.y = 0; //make y zero since our spawnposition is at ground level
            RainOfFireFireBall.Spawn(rainOfFireFireBallPrefab, randomPosition + transform.position, 1.5f, 0.33f, fireBallLifeTime);
            // Stored after the y/z swap, so the next distance check compares ground-plane points
            // in the same layout.
            _lastRandomPosition = randomPosition;
            yield return new WaitForSeconds(timeBetweenFireBalls);
        }
    }
}
