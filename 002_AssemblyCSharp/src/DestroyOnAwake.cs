/*
 * Destroys its object on Awake; OnSetup tags it EditorOnly so builds leave it out.
 */
using UnityEngine;

public class DestroyOnAwake : MonoBehaviour 
{
	public void OnSetup()
	{
		gameObject.tag = "EditorOnly";
	}
	
	void Awake()
	{
		Destroy(this.gameObject);
	}
}
