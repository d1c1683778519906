/*
 * Places spawn offsets on rings around the origin. Each new point starts at a random angle and
 * steps by 5 degrees until it is more than the minimum distance from every point placed so far.
 * After 72 failed angles it moves out one ring. Ring radius is ring index times ring spacing, so
 * ring 0 is the origin itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CircleSpawner
{
    private float _ringIndex;
    private float _minimumDistanceBetweenSpawnPoints = 0.3f;
    private float _tryFindPositionAngleStep = 5;
    private float _distanceBetweenRings = 0.35f;

    private readonly List<Vector2> _spawnPoints = new List<Vector2>();
    private readonly List<Vector2> _currentRingSpawnPoints = new List<Vector2>();

    public CircleSpawner( float minimumDistanceBetweenSpawnPoints, float distanceBetweenRings )
    {
        _minimumDistanceBetweenSpawnPoints = minimumDistanceBetweenSpawnPoints;
        _distanceBetweenRings = distanceBetweenRings;
    }

    /// <summary>
    /// Resets the ring and the points on every call and returns the internal list, so a later call
    /// changes a list an earlier caller still holds. A fractional count rounds up: 2.5 gives 3
    /// points.
    /// </summary>
    public List<Vector2> CalculateSpawnPoints( float numberOfSpawns )
    {
        _ringIndex = 0;
        _spawnPoints.Clear();
        _currentRingSpawnPoints.Clear();

        for( int i = 0; i < numberOfSpawns; i++ ) {
            CalculateNewSpawnPoint();
        }

        return _spawnPoints;
    }

    private void CalculateNewSpawnPoint()
    {
        Vector2 spawnPoint = Vector2.zero;
        bool finding = true;

        float randomAngle = UnityEngine.Random.Range( 0f, 360f );
        int numberOfAnglesTried = 0;

        // 360 / 5 = 72 angles make one full turn before the search moves out a ring.
        int maximumAmountAnglesToTry = Mathf.CeilToInt(360 / _tryFindPositionAngleStep);

        while( finding )
        {
            if( numberOfAnglesTried == maximumAmountAnglesToTry ) {
                _ringIndex += 1;
                numberOfAnglesTried = 0;
            }

            spawnPoint = (Vector2)GetNewSpawnPoint( randomAngle );
            // _currentRingSpawnPoints is never cleared when the ring changes, so the check covers
            // every point placed during this call.
            finding = IsRingSpawnPointTooClose( spawnPoint, _currentRingSpawnPoints );
            if( finding ) {
                randomAngle = ( randomAngle + _tryFindPositionAngleStep ) % 360;
            }

            numberOfAnglesTried++;
        }

        _currentRingSpawnPoints.Add( spawnPoint );
        _spawnPoints.Add( spawnPoint );
    }

    private Vector3 GetNewSpawnPoint( float randomAngle )
    {
        float angleInRad = randomAngle * Mathf.Deg2Rad;
        
        // x comes from the sine and z from the cosine; the z value travels in the Vector2's y
        // slot.
        float x = Mathf.Sin( angleInRad ) * ( _ringIndex * _distanceBetweenRings );
        float z = Mathf.Cos( angleInRad ) * ( _ringIndex * _distanceBetweenRings );

        return new Vector2( x, z );
    }

    private bool IsRingSpawnPointTooClose( Vector2 newSpawnPoint, List<Vector2> ringSpawnPoints )
    {
        foreach( Vector2 point in ringSpawnPoints )
        {
            if( Vector2.Distance( point, newSpawnPoint ) <= _minimumDistanceBetweenSpawnPoints ) {
                return true;
            }
        }

        return false;
    }
}
