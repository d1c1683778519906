/*
 * Links a chapter key to its player prefab and the player instance created from it.
 */
using UnityEngine;

[System.Serializable()]
public class SlideshowChapter  
{
	public string key;
	public GameObject slideshowPlayerPrefab;
	public SlideshowPlayer slideshowPlayer;
}
