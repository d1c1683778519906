/*
 * Serializable holder for one Material reference, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class TextureMetadata
{
		public Material textureMaterial;
}
