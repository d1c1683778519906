using UnityEngine;

//class for showing the best time for each level, etc.
[System.Serializable]
public class GameProgressItem
{
	public Level level;
	public bool defeated;
	/// <summary>
	/// The large default stands for no recorded time, so any real completion time counts as better.
	/// </summary>
	public float completionTime = 9999999f;
}//GameProgressItem

public class GameProgressManager : MonoBehaviour
{
	
}//GameProgressManager
