/*
 * Serializable list of transforms, each with a stored position and a hidden flag; no behaviour is
 * defined here.
 */
using UnityEngine;

[System.Serializable]
public class HideShowObjectData {
  public Transform obj;
  public Vector3 originalPosition;
  public bool hidden;
}

public class HideShowObjects : MonoBehaviour {
  public HideShowObjectData[] objects;
}
