using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A serializable pairing of obstacle type and navmesh layer index, so the pair can be edited in
/// the inspector.
/// </summary>
[System.Serializable]
public class ObstacleTypeNavMeshLayerIndex
{
	public ObstacleTypes obstacleType;
	public int navMeshLayerIndex;
}

public class ObstacleManager : MonoBehaviour 
{
	/// <summary>
	/// A single scene instance. Awake sets it and OnDestroy clears it, so Current is null both
	/// before the first Awake and after the object is destroyed.
	/// </summary>
	private static ObstacleManager _current = null;
	public static ObstacleManager Current{ get{ return _current; } }
	
	// This system picked up obstacles by requireing all obstacles be children of one object, this is why we
	// can't declare obstacles as editor variables, we wouldn't know the desired index anyway...
	[System.NonSerialized]
	[NotEditable("Obstacles automatically added", typeof(string))]
	public List<Obstacle> obstacles = new List<Obstacle>();
	
	void Awake()
	{
		_current = this;
	}
	
	void Start () 
	{
		Initialize();
	}
	
	public void Initialize()
	{	
		
	}
	
	/// <summary>
	/// A duplicate registration is reported and not added again, so each obstacle appears in the
	/// list only once.
	/// </summary>
	public void RegisterObstacle(Obstacle obstacle)
	{
		if(obstacles.Contains(obstacle) == false)
		{
			obstacles.Add(obstacle);
		}
		else
		{
			MsgBox.Show("Trying to register obstacle multiple times!");
		}	
	}
	
	/// <summary>
	/// Returns the first obstacle of the given type, or null if there is none. When several share a
	/// type, the earlier registration wins.
	/// </summary>
	private Obstacle GetObstacle(ObstacleTypes obstacleType)
	{		
		foreach(Obstacle stacle in obstacles)
		{
			if(stacle.obstacleType == obstacleType)
			{
				return stacle;
			}
		}
		
		return null;
	}	
	
	void OnDestroy()
	{
		StopAllCoroutines();
		
		_current = null;
	}
}
