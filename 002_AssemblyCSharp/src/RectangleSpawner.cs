/*
 * Picks random 2D points inside a rectangle centred on the origin, trying to keep each new point
 * at least the minimum distance away from the points already chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RectangleSpawner
{
	private float _minimumDistanceBetweenSpawnPoints = 0.3f;
	private float _rectangleHeight;
	private float _rectangleWidth;
	
	public RectangleSpawner(float minimumDistanceBetweenSpawnPoints, float rectangleWidth, float rectangleHeight)
	{
		_minimumDistanceBetweenSpawnPoints = minimumDistanceBetweenSpawnPoints;
		_rectangleHeight = rectangleHeight;
		_rectangleWidth = rectangleWidth;
	}
	
	public float Width
	{
		get
		{
			return _rectangleWidth;
		}
	}
	
	public float Height
	{
		get
		{
			return _rectangleHeight;
		}
	}
	
	public List<Vector2> CalculateSpawnPoints(float numberOfSpawns)
	{
		List<Vector2> spawnPoints = new List<Vector2>();

		// The count is a float, so a fractional value rounds up: 2.5 yields three points.
		for (int i=0;i<numberOfSpawns;i++)
		{
			CalculateSpawnPoint(spawnPoints);
		}
		
		return spawnPoints;
	}
	
	private void CalculateSpawnPoint(List<Vector2> spawnPoints)
	{
		bool ok = false;
		Vector2 candidate = Vector3.zero;
		int tries = 0;
		while (!ok)
		{
			ok = true;
			candidate = new Vector2(UnityEngine.Random.Range(-(_rectangleWidth/2f), _rectangleWidth/2f), UnityEngine.Random.Range(-(_rectangleHeight/2f), _rectangleHeight/2f));
			// After 50 rejected candidates the spacing check is dropped and the next random point
			// is accepted, so a crowded rectangle still ends the loop.
			if (tries < 50)
			{
				foreach (Vector2 spawnPoint in spawnPoints)
				{
					if (Vector2.Distance(candidate, spawnPoint) < _minimumDistanceBetweenSpawnPoints)
					{
						ok = false;
						tries++;
						break;
					}
				}
			}
			else
			{
				ok = true;
			}
		}
		
		spawnPoints.Add(candidate);
	}
}
