// Stand-in for EZ GUI's animation classes (AnimatePosition, AnimateRotation, AnimateScale, FadeSprite, FadeText, Shake, ShakeRotation) and their Do forms.
using UnityEngine;

/// Moves localPosition. By adds the destination to the start; To/By without a begin start from the
/// current value when the animation begins.
public class AnimatePosition : EZAnimation
{
	public static AnimatePosition Do(GameObject go, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		AnimatePosition a = new AnimatePosition { to = dest };
		a.Setup(go, mode, false, interp, dur, delay, startDel, del);
		return a;
	}

	public static AnimatePosition Do(GameObject go, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		AnimatePosition a = new AnimatePosition { from = begin, to = dest };
		a.Setup(go, mode, true, interp, dur, delay, startDel, del);
		return a;
	}

	protected override Vector3 Read() { return target.transform.localPosition; }

	protected override void Write(Vector3 v) { target.transform.localPosition = v; }
}

/// Turns localEulerAngles.
public class AnimateRotation : EZAnimation
{
	public static AnimateRotation Do(GameObject go, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		AnimateRotation a = new AnimateRotation { to = dest };
		a.Setup(go, mode, false, interp, dur, delay, startDel, del);
		return a;
	}

	protected override Vector3 Read() { return target.transform.localEulerAngles; }

	protected override void Write(Vector3 v) { target.transform.localEulerAngles = v; }
}

/// Scales localScale; By adds the destination to the start (zero By one ends at one).
public class AnimateScale : EZAnimation
{
	public static AnimateScale Do(GameObject go, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		AnimateScale a = new AnimateScale { to = dest };
		a.Setup(go, mode, false, interp, dur, delay, startDel, del);
		return a;
	}

	public static AnimateScale Do(GameObject go, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		AnimateScale a = new AnimateScale { from = begin, to = dest };
		a.Setup(go, mode, true, interp, dur, delay, startDel, del);
		return a;
	}

	protected override Vector3 Read() { return target.transform.localScale; }

	protected override void Write(Vector3 v) { target.transform.localScale = v; }
}

/// Fades a sprite's colour (alpha included) through SetColor.
public class FadeSprite : EZAnimation
{
	SpriteRoot sprite;
	Color cFrom, cTo;

	public static FadeSprite Do(SpriteRoot sprite, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		FadeSprite a = new FadeSprite { sprite = sprite, cTo = dest };
		a.Setup(sprite.gameObject, mode, false, interp, dur, delay, startDel, del);
		return a;
	}

	protected override void Capture()
	{
		if (!fromGiven)
		{
			cFrom = sprite.color;
		}
		if (mode == ANIM_MODE.By)
		{
			cTo = cFrom + cTo;
		}
	}

	protected override void Apply(float t, float d) { sprite.SetColor(cFrom + (cTo - cFrom) * Progress(t, d)); }
}

/// Fades a text's colour (alpha included) through SetColor.
public class FadeText : EZAnimation
{
	SpriteText text;
	Color cFrom, cTo;

	public static FadeText Do(SpriteText text, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		FadeText a = new FadeText { text = text, cTo = dest };
		a.Setup(text.gameObject, mode, false, interp, dur, delay, startDel, del);
		return a;
	}

	public static FadeText Do(SpriteText text, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		FadeText a = new FadeText { text = text, cFrom = begin, cTo = dest };
		a.Setup(text.gameObject, mode, true, interp, dur, delay, startDel, del);
		return a;
	}

	protected override void Capture()
	{
		if (!fromGiven)
		{
			cFrom = text.color;
		}
		if (mode == ANIM_MODE.By)
		{
			cTo = cFrom + cTo;
		}
	}

	protected override void Apply(float t, float d) { text.SetColor(cFrom + (cTo - cFrom) * Progress(t, d)); }
}

/// Shakes localPosition around where it was: `oscillations` swings of `magnitude` over the
/// duration, dying out towards the end (a looping shake keeps its full size).
public class Shake : EZAnimation
{
	Vector3 magnitude;
	float oscillations;

	public static Shake Do(GameObject go, Vector3 magnitude, float oscillations, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Run(new Shake(), go, magnitude, oscillations, dur, delay, startDel, del);
	}

	protected static T Run<T>(T a, GameObject go, Vector3 magnitude, float oscillations, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del) where T : Shake
	{
		a.magnitude = magnitude;
		a.oscillations = oscillations;
		a.Setup(go, ANIM_MODE.By, false, linear, dur, delay, startDel, del);
		return a;
	}

	protected override Vector3 Read() { return target.transform.localPosition; }

	protected override void Write(Vector3 v) { target.transform.localPosition = v; }

	protected override void Capture() { from = Read(); }

	protected override void Apply(float t, float d)
	{
		float s = d > 0f ? t / d : 1f;
		Write(from + magnitude * (Mathf.Sin(2f * Mathf.PI * oscillations * s) * (duration < 0f ? 1f : 1f - s)));
	}
}

/// Shakes localEulerAngles the same way.
public class ShakeRotation : Shake
{
	public static new ShakeRotation Do(GameObject go, Vector3 magnitude, float oscillations, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Run(new ShakeRotation(), go, magnitude, oscillations, dur, delay, startDel, del);
	}

	protected override Vector3 Read() { return target.transform.localEulerAngles; }

	protected override void Write(Vector3 v) { target.transform.localEulerAngles = v; }
}
