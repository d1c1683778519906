/*
 * On Start deactivates this object and its children, then removes this component.
 */
using UnityEngine;

public class DeactivateOnLoad : MonoBehaviour 
{	
	void Start()
	{
		gameObject.SetActiveRecursively(false);
		Destroy(this);
	}
}
