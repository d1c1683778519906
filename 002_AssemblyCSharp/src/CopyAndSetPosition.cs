/*
 * On Awake moves this object to another transform's position, optionally keeping its own height,
 * then removes this component.
 */
using UnityEngine;

public class CopyAndSetPosition : MonoBehaviour 
{
	public Transform copyPositionFrom;
	public bool copyYPosition = true;
	
	private void Awake()
	{
		if(copyYPosition)
			transform.position = copyPositionFrom.position;
		else
			transform.position = new Vector3(copyPositionFrom.position.x, transform.position.y, copyPositionFrom.position.z);
		
		Destroy(this);
	}
}
