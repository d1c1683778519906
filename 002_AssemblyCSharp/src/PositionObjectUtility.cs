using UnityEngine;

/// <summary>
/// Mirrors objects across the local x axis of a root object; this turns the right player's layout
/// into the left player's.
/// </summary>
public static class PositionObjectUtility
{
	/// <summary>
	/// Moves obj to its mirror position: its x in root's local space is negated, y and z stay.
	/// </summary>
	public static void InvertLocalPositionBasedOnORootObject(this Transform root, Transform obj)
	{
		Vector3 localPosition = root.InverseTransformPoint(obj.position);
		localPosition.x = -localPosition.x;
		obj.position = root.TransformPoint(localPosition);
	}

	/// <summary>
	/// Mirrors obj's position as InvertLocalPositionBasedOnORootObject does and also mirrors its
	/// image by negating its x scale. With root and obj the same only the image is mirrored.
	/// </summary>
	public static void FlipObjectBasedOnORootObject(this Transform root, Transform obj)
	{
		InvertLocalPositionBasedOnORootObject(root, obj);

		Vector3 localScale = obj.localScale;
		localScale.x = -localScale.x;
		obj.localScale = localScale;
	}
}
