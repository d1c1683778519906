/*
 * Tints this object's renderer on Awake, using the hex string instead of the inspector colour when
 * one is set.
 */
using UnityEngine;

public class ColorizeTextMesh : MonoBehaviour 
{
	public Color color;
	public string hexColor;
	public bool useSharedMaterial = true;
	
	void Awake()
	{
		if(!string.IsNullOrEmpty(hexColor))
			color = ColorUtility.HexToColor(hexColor);
		
		if (renderer.sharedMaterial != null)
		{
			// A shared material named "Font Material" only triggers a warning box, and its colour
			// is not set.
			if (renderer.sharedMaterial.name == "Font Material")
				MsgBox.Show("Warning! You are using a locked font material on object: " + gameObject.name + " will not change color!");
			else
				renderer.material.color = color;
		}
	}
}
