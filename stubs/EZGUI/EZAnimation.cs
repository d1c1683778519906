// Stand-in for EZ GUI's EZAnimation: the base of the timed animations, with easing functions and completion delegates.
using UnityEngine;

/// An animation runs on EZAnimator's clock: after `delay` it begins (start delegate; when there is no
/// delay this happens inside Do), then eases for `duration` seconds and calls its completion
/// delegate on the frame it ends, never inside Do. A negative duration ping-pongs forever.
public abstract class EZAnimation
{
	public enum ANIM_MODE { By, To, FromTo }
	public enum EASING_TYPE { Linear, QuadraticEaseInOut, QuarticIn, QuarticOut, Quartic_EaseOut, QuarticInOut, ElasticOut, ElasticInOut, Spring }

	public delegate float Interpolator(float time, float start, float delta, float duration);
	public delegate void CompletionDelegate(EZAnimation anim);

	internal GameObject target;
	protected ANIM_MODE mode;
	protected bool fromGiven;
	protected Vector3 from, to;
	protected float duration;
	Interpolator interpolator;
	float delay, startTime;
	CompletionDelegate startDel, endDel;
	bool begun, running;

	protected void Setup(GameObject go, ANIM_MODE mode, bool fromGiven, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate endDel)
	{
		target = go;
		this.mode = mode;
		this.fromGiven = fromGiven;
		interpolator = interp ?? linear;
		duration = dur;
		this.delay = delay;
		this.startDel = startDel;
		this.endDel = endDel;
		startTime = EZAnimator.Now;
		running = true;
		EZAnimator.Add(this);
		if (delay <= 0f)
		{
			Begin();
		}
	}

	void Begin()
	{
		begun = true;
		Capture();
		Apply(0f, Mathf.Abs(duration));
		if (startDel != null)
		{
			startDel(this);
		}
	}

	// Returns false once the animation is over (ended, stopped or its object destroyed).
	internal bool Step(float now)
	{
		if (!running || target == null)
		{
			return false;
		}
		float t = now - startTime - delay;
		if (t < 0f)
		{
			return true;
		}
		if (!begun)
		{
			Begin();
		}
		if (!running)
		{
			return false;
		}
		if (duration < 0f)
		{
			float d = -duration, c = t % (2f * d);
			Apply(c <= d ? c : 2f * d - c, d);
			return true;
		}
		if (t < duration)
		{
			Apply(t, duration);
			return true;
		}
		Finish();
		return false;
	}

	void Finish()
	{
		running = false;
		duration = Mathf.Abs(duration);
		Apply(duration, duration);
		if (endDel != null)
		{
			endDel(this);
		}
	}

	/// Stops where it is, without calling the completion delegate.
	public void Stop() { running = false; }

	/// Jumps to the end state and calls the completion delegate.
	public void End()
	{
		if (!running)
		{
			return;
		}
		if (!begun)
		{
			Begin();
		}
		Finish();
	}

	protected float Progress(float t, float d) { return d <= 0f ? 1f : interpolator(t, 0f, 1f, d); }

	// Vector animations read and write their property; the start is taken when the animation begins.
	protected virtual Vector3 Read() { return Vector3.zero; }

	protected virtual void Write(Vector3 v) { }

	protected virtual void Capture()
	{
		if (!fromGiven)
		{
			from = Read();
		}
		if (mode == ANIM_MODE.By)
		{
			to = from + to;
		}
	}

	protected virtual void Apply(float t, float d) { Write(from + (to - from) * Progress(t, d)); }

	public static Interpolator GetInterpolator(EASING_TYPE type)
	{
		switch (type)
		{
			case EASING_TYPE.QuadraticEaseInOut: return quadraticInOut;
			case EASING_TYPE.QuarticIn: return quarticIn;
			case EASING_TYPE.QuarticOut:
			case EASING_TYPE.Quartic_EaseOut: return quarticOut;
			case EASING_TYPE.QuarticInOut: return quarticInOut;
			case EASING_TYPE.ElasticOut: return elasticOut;
			case EASING_TYPE.ElasticInOut: return elasticInOut;
			case EASING_TYPE.Spring: return spring;
			default: return linear;
		}
	}

	public static float linear(float t, float b, float c, float d) { return c * t / d + b; }

	public static float quadraticInOut(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if (t < 1f)
		{
			return c / 2f * t * t + b;
		}
		t -= 1f;
		return -c / 2f * (t * (t - 2f) - 1f) + b;
	}

	public static float quarticIn(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t * t * t + b;
	}

	public static float quarticOut(float t, float b, float c, float d)
	{
		t = t / d - 1f;
		return -c * (t * t * t * t - 1f) + b;
	}

	public static float quarticInOut(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if (t < 1f)
		{
			return c / 2f * t * t * t * t + b;
		}
		t -= 2f;
		return -c / 2f * (t * t * t * t - 2f) + b;
	}

	public static float elasticOut(float t, float b, float c, float d)
	{
		t /= d;
		if (t <= 0f || t >= 1f)
		{
			return b + (t <= 0f ? 0f : c);
		}
		float p = d * 0.3f;
		return c * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - p / 4f) * 2f * Mathf.PI / p) + c + b;
	}

	public static float elasticInOut(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if (t <= 0f || t >= 2f)
		{
			return b + (t <= 0f ? 0f : c);
		}
		float p = d * 0.45f;
		t -= 1f;
		if (t < 0f)
		{
			return -0.5f * c * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t * d - p / 4f) * 2f * Mathf.PI / p) + b;
		}
		return 0.5f * c * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - p / 4f) * 2f * Mathf.PI / p) + c + b;
	}

	// Overshoots and settles on the end value.
	public static float spring(float t, float b, float c, float d)
	{
		float s = Mathf.Clamp01(t / d);
		s = (Mathf.Sin(s * Mathf.PI * (0.2f + 2.5f * s * s * s)) * Mathf.Pow(1f - s, 2.2f) + s) * (1f + 1.2f * (1f - s));
		return b + c * s;
	}
}
