using UnityEngine;

public class Obstacle : MonoBehaviour 
{	
	// This is here cuz I'm worried people won't catch that its not automatically sent in the inspector...
	public string NOTE = "REMEMBER TO SET OBSTACLE TYPE FROM AN OBSTACLE SETTINGS OBJECT!";
	
	// DO NOT SET DIRECTLY IN INSPECTOR! You can set though the ObstacleSettings object
	[HideInInspector]
	public ObstacleTypes obstacleType;
	
	/// <summary>
	/// Defaults to None; it is meant to be filled in elsewhere, just like obstacleType.
	/// </summary>
	[HideInInspector]
	public PlayerSide ignoredBySide = PlayerSide.None;
	
	public ObstacleTypeCategory obstacleTypeCategory;
	
	private bool _initialized = false;
	
	private bool _turnedOn = true;
	
	/// <summary>
	/// Treats the enum's numeric value as the layer index, so reordering ObstacleTypes changes
	/// which layer each obstacle uses.
	/// </summary>
	public int GetNavMeshLayerIndex()
	{
		return (int)obstacleType;
	}
	
	public bool TurnedOn
	{
		get{ return _turnedOn; }
	}
	
	/// <summary>
	/// The notification fires only on a real state change, so calling this again while already on
	/// stays silent.
	/// </summary>
	public void TurnOn()
	{
		if(_turnedOn == false)
		{
			_turnedOn = true;
			
			Messenger<Obstacle>.Invoke("NotifyObstacleTurnedOnOff", this);
		}
	}
	
	public void TurnOff()
	{
		if(_turnedOn == true)
		{
			_turnedOn = false;
			
			Messenger<Obstacle>.Invoke("NotifyObstacleTurnedOnOff", this);
		}
	}
	
	/// <summary>
	/// Registers with the manager only once, but turns the obstacle on every time. Since obstacles
	/// start on, the first call sends no notification. ObstacleManager.Current has to exist
	/// already, so its Awake must have run first.
	/// </summary>
	public void Initialize()
	{
		if(_initialized == false)
		{
			ObstacleManager.Current.RegisterObstacle(this);
		}
		
		TurnOn();
		
		_initialized = true;
	}
}
