using UnityEngine;

public static class SpriteUtility
{
	/// <summary>
	/// The union of the renderer bounds of every EZ GUI sprite and text on root and below it. With
	/// none, an empty box at root's position.
	/// </summary>
	public static Bounds GetBoundsOfAllSpritesAndChildSprites(Transform root)
	{
		Bounds bounds = new Bounds(root.position, Vector3.zero);
		bool found = false;

		foreach (Component spriteOrText in root.GetComponentsInChildren<SpriteRoot>())
		{
			Encapsulate(ref bounds, ref found, spriteOrText.renderer.bounds);
		}

		foreach (Component spriteOrText in root.GetComponentsInChildren<SpriteText>())
		{
			Encapsulate(ref bounds, ref found, spriteOrText.renderer.bounds);
		}

		return bounds;
	}

	private static void Encapsulate(ref Bounds bounds, ref bool found, Bounds add)
	{
		if (found)
		{
			bounds.Encapsulate(add);
		}
		else
		{
			bounds = add;
			found = true;
		}
	}
}
