using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Fades EZ GUI sprites (SpriteRoot) and texts (SpriteText) by animating the alpha of their colour
/// with FadeSprite and FadeText, so EZAnimator.StopAnimations on the object stops a fade and drops
/// its callback. The callback runs once the fade has ended, on a later frame. The colour a sprite
/// or text has when it is first handled here is kept as its original colour; FadeIn and ResetFade
/// return to it.
/// </summary>
public static class FadeSpriteUtility
{
	private static ConditionalWeakTable<UnityEngine.Object, StrongBox<Color>> _originalColors = new ConditionalWeakTable<UnityEngine.Object, StrongBox<Color>>();

	/// <summary>
	/// Fades to the original colour with the given alpha; a negative alpha means the original
	/// alpha. With fromInvisible the fade starts at alpha 0, otherwise at the current alpha.
	/// </summary>
	public static void FadeIn(this UnityEngine.Object spriteOrText, float duration, Action fadedCallback = null, float alpha = 1f, bool fromInvisible = true)
	{
		Color original = GetOriginalColor(spriteOrText);

		if (fromInvisible)
		{
			SetColor(spriteOrText, new Color(original.r, original.g, original.b, 0f));
		}

		Fade(spriteOrText, new Color(original.r, original.g, original.b, alpha < 0f ? original.a : alpha), duration, fadedCallback);
	}

	/// <summary>
	/// Fades the current colour to alpha 0.
	/// </summary>
	public static void FadeOut(this UnityEngine.Object spriteOrText, float duration, Action fadedCallback = null)
	{
		GetOriginalColor(spriteOrText);
		Color color = GetColor(spriteOrText);
		Fade(spriteOrText, new Color(color.r, color.g, color.b, 0f), duration, fadedCallback);
	}

	/// <summary>
	/// Puts the original colour back at once, on the object's other sprites and texts and its
	/// children's too when includeChildren is set.
	/// </summary>
	public static void ResetFade(this UnityEngine.Object spriteOrText, bool includeChildren = false)
	{
		if (includeChildren)
		{
			ResetFadeIncludeChildren(((Component)spriteOrText).gameObject);
		}
		else
		{
			SetColor(spriteOrText, GetOriginalColor(spriteOrText));
		}
	}

	/// <summary>
	/// FadeIn on every active sprite and text of the object and its children; the callback runs
	/// once, after the last of them has ended.
	/// </summary>
	public static void FadeInIncludeChildren(this GameObject gameObject, float duration, Action fadedCallback = null, float alpha = 1f, bool fromInvisible = true)
	{
		List<UnityEngine.Object> spritesAndTexts = GetSpritesAndTexts(gameObject);
		Action faded = AfterAll(spritesAndTexts.Count, fadedCallback);

		foreach (UnityEngine.Object spriteOrText in spritesAndTexts)
		{
			FadeIn(spriteOrText, duration, faded, alpha, fromInvisible);
		}
	}

	public static void FadeOutIncludeChildren(this GameObject gameObject, float duration, Action fadedCallback = null)
	{
		List<UnityEngine.Object> spritesAndTexts = GetSpritesAndTexts(gameObject);
		Action faded = AfterAll(spritesAndTexts.Count, fadedCallback);

		foreach (UnityEngine.Object spriteOrText in spritesAndTexts)
		{
			FadeOut(spriteOrText, duration, faded);
		}
	}

	/// <summary>
	/// Stops the running fades (and the object's other EZ GUI animations) without their callbacks;
	/// the sprites keep the colour they have reached.
	/// </summary>
	public static void StopFadeInOutIncludeChildren(this GameObject gameObject)
	{
		EZAnimator.StopAnimationsIncludeChildren(gameObject);
	}

	public static void ResetFadeIncludeChildren(this GameObject gameObject)
	{
		foreach (UnityEngine.Object spriteOrText in GetSpritesAndTexts(gameObject))
		{
			SetColor(spriteOrText, GetOriginalColor(spriteOrText));
		}
	}

	private static void Fade(UnityEngine.Object spriteOrText, Color to, float duration, Action fadedCallback)
	{
		EZAnimation.CompletionDelegate ended = delegate(EZAnimation anim)
		{
			if (fadedCallback != null)
			{
				fadedCallback();
			}
		};

		SpriteRoot sprite = spriteOrText as SpriteRoot;
		if (sprite != null)
		{
			FadeSprite.Do(sprite, EZAnimation.ANIM_MODE.To, to, EZAnimation.linear, duration, 0f, null, ended);
		}
		else
		{
			FadeText.Do((SpriteText)spriteOrText, EZAnimation.ANIM_MODE.To, to, EZAnimation.linear, duration, 0f, null, ended);
		}
	}

	/// <summary>
	/// Returns an action that calls fadedCallback the count-th time it runs.
	/// </summary>
	private static Action AfterAll(int count, Action fadedCallback)
	{
		return delegate
		{
			count--;
			if (count == 0 && fadedCallback != null)
			{
				fadedCallback();
			}
		};
	}

	private static List<UnityEngine.Object> GetSpritesAndTexts(GameObject gameObject)
	{
		List<UnityEngine.Object> spritesAndTexts = new List<UnityEngine.Object>(gameObject.GetComponentsInChildren<SpriteRoot>());
		spritesAndTexts.AddRange(gameObject.GetComponentsInChildren<SpriteText>());
		return spritesAndTexts;
	}

	private static Color GetOriginalColor(UnityEngine.Object spriteOrText)
	{
		return _originalColors.GetValue(spriteOrText, key => new StrongBox<Color>(GetColor(key))).Value;
	}

	private static Color GetColor(UnityEngine.Object spriteOrText)
	{
		SpriteRoot sprite = spriteOrText as SpriteRoot;
		return sprite != null ? sprite.color : ((SpriteText)spriteOrText).color;
	}

	private static void SetColor(UnityEngine.Object spriteOrText, Color color)
	{
		SpriteRoot sprite = spriteOrText as SpriteRoot;
		if (sprite != null)
		{
			sprite.SetColor(color);
		}
		else
		{
			((SpriteText)spriteOrText).SetColor(color);
		}
	}
}
