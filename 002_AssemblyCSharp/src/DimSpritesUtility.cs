using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public static class DimSpritesUtility
{
	/// <summary>
	/// Root components come first, so they are dimmed first; GetComponentsInChildren also
	/// includes the root, so duplicates are removed before returning.
	/// </summary>
	private static List<UnityEngine.Object> GetAllSpritesAndSpriteTexts(GameObject rootObject)
	{
		List<UnityEngine.Object> objects = new List<UnityEngine.Object>();
		
		//Add the root objects to the pre-sorted list
		SpriteRoot rootSprite = rootObject.GetComponent<PackedSprite>();
		SpriteText rootSpriteText = rootObject.GetComponent<SpriteText>();
		
		SpriteRoot[] sprites = rootObject.GetComponentsInChildren<SpriteRoot>(true);
		SpriteText[] spriteTexts = rootObject.GetComponentsInChildren<SpriteText>(true);
		
		//Add the root objects first
		if (rootSprite != null)
			objects.Add(rootSprite);
		
		if (rootSpriteText != null)
			objects.Add(rootSpriteText);
		
		//Then add the other objects, these will possibly be in random order
		//based on what the get components method gives us
		
		//Now add the sprites
		foreach (SpriteRoot sprite in sprites)
			objects.Add(sprite);
		
		//Finally add sprite texts
		foreach (SpriteText spriteText in spriteTexts)
			objects.Add(spriteText);
		
		return objects.Distinct().ToList();
	}
	
	public static void DimSprites(GameObject rootObject)
	{
		// Default factor 0.5 halves RGB, and UndimSprites with the same factor doubles it back.
		DimSprites(rootObject, 0.5f);
	}
	
	public static void DimSprites(GameObject rootObject, float dimMultiplier)
	{
		List<UnityEngine.Object> objects = GetAllSpritesAndSpriteTexts(rootObject);
		
		foreach (UnityEngine.Object obj in objects)
		{
			// Each component is listed once, so it is scaled once by the factor.
			if (obj is SpriteRoot) 
			{
				SpriteRoot sprite = obj as SpriteRoot;
				// The "sprite simple" shader takes its colour from the shared material, so the
				// change reaches every sprite that uses that material.
				if(sprite.renderer.sharedMaterial.shader.name.ToLower().Contains("sprite simple"))
				{
					// The source is the sprite's own colour, not the material's current colour, so
					// repeated dims do not compound on the material.
					sprite.renderer.sharedMaterial.color = GetDimmedColor(sprite.color, dimMultiplier);
				}
				else
				{
					sprite.Color = GetDimmedColor(sprite.color, dimMultiplier);
				}
			}
			else if (obj is SpriteText)
			{
				SpriteText spriteText = obj as SpriteText;
				spriteText.Color = GetDimmedColor(spriteText.color, dimMultiplier);
			}
		}
	}
	
	public static void UndimSprites(GameObject rootObject)
	{
		UndimSprites(rootObject, 0.5f);
	}
	
	public static void UndimSprites(GameObject rootObject, float dimMultiplier)
	{
		List<UnityEngine.Object> objects = GetAllSpritesAndSpriteTexts(rootObject);
		
		foreach (UnityEngine.Object obj in objects)
		{
			if (obj is SpriteRoot) 
			{
				SpriteRoot sprite = obj as SpriteRoot;
				if(sprite.renderer.sharedMaterial.shader.name.ToLower().Contains("sprite simple"))
				{
					sprite.renderer.sharedMaterial.color = sprite.color;
				}
				else
				{
					sprite.Color = GetUndimmedColor(sprite.color, dimMultiplier);
				}
			}
			else if (obj is SpriteText)
			{
				SpriteText spriteText = obj as SpriteText;
				spriteText.Color = GetUndimmedColor(spriteText.color, dimMultiplier);
			}
		}
	}
	
	private static Color GetUndimmedColor(Color color, float dimMultiplier)
	{
		// The inverse factor restores the colour only if the same factor was used to dim; a factor
		// of 0 gives infinity.
		return new Color(color.r * (1 / dimMultiplier), color.g * (1 / dimMultiplier), color.b * (1 / dimMultiplier), color.a);
	}
	
	private static Color GetDimmedColor(Color color, float dimMultiplier)
	{
		// Alpha is left unchanged; only brightness changes.
		return new Color(color.r * dimMultiplier, color.g * dimMultiplier, color.b * dimMultiplier, color.a);
	}
}
