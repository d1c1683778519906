using UnityEngine;

/// <summary>
/// Destroys the object at Start, one step later than Awake, so other Awake calls can still reach
/// it.
/// </summary>
public class DestroyOnLoad : MonoBehaviour 
{	
	// Use this for initialization
	void Start () 
	{
		Destroy(this.gameObject);
	}
}
