using UnityEngine;

/// <summary>
/// A curve through every point of a path, travelled at constant speed, with the progress eased by
/// an EasingType. The curve maths is CRSpline's Catmull-Rom; the end points are doubled so the
/// curve starts at the first point and ends at the last.
/// </summary>
public static class Spline
{
	/// <summary>
	/// The points of a curve; a Vector3[] converts to it.
	/// </summary>
	public class Path
	{
		public Vector3[] pts;

		public Path(Vector3[] pts)
		{
			this.pts = pts;
		}

		public static implicit operator Path(Vector3[] pts)
		{
			return new Path(pts);
		}
	}

	/// <summary>
	/// The point at t (0 to 1, clamped) along the curve, with equal steps of t covering equal
	/// distances before easing. easeIn eases the start and easeOut the end.
	/// </summary>
	public static Vector3 InterpConstantSpeed(Path pts, float t, EasingType ease, bool easeIn = true, bool easeOut = true)
	{
		return CRSpline.InterpConstantSpeed(WithDoubledEnds(pts.pts), Ease(t, ease, easeIn, easeOut));
	}

	/// <summary>
	/// Draws the curve and its direction at t as gizmos.
	/// </summary>
	public static void GizmoDraw(Path pts, float t, EasingType ease, bool easeIn = true, bool easeOut = true)
	{
		CRSpline.GizmoDraw(WithDoubledEnds(pts.pts), Ease(t, ease, easeIn, easeOut));
	}

	/// <summary>
	/// CRSpline uses the first and last point for slope only, so they are doubled to make the curve
	/// reach them.
	/// </summary>
	private static Vector3[] WithDoubledEnds(Vector3[] pts)
	{
		Vector3[] doubled = new Vector3[pts.Length + 2];
		pts.CopyTo(doubled, 1);
		doubled[0] = pts[0];
		doubled[doubled.Length - 1] = pts[pts.Length - 1];
		return doubled;
	}

	/// <summary>
	/// Maps t to eased progress. Easing in starts slowly, easing out ends slowly, and both together
	/// do both halves. Step jumps from 0 to 1 halfway.
	/// </summary>
	private static float Ease(float t, EasingType ease, bool easeIn, bool easeOut)
	{
		t = Mathf.Clamp01(t);

		if (ease == EasingType.Step)
		{
			return t < 0.5f ? 0f : 1f;
		}

		if (easeIn && easeOut)
		{
			return t < 0.5f ? EaseIn(t * 2f, ease) * 0.5f : 1f - EaseIn((1f - t) * 2f, ease) * 0.5f;
		}

		if (easeIn)
		{
			return EaseIn(t, ease);
		}

		if (easeOut)
		{
			return 1f - EaseIn(1f - t, ease);
		}

		return t;
	}

	private static float EaseIn(float t, EasingType ease)
	{
		switch (ease)
		{
			case EasingType.Sine:
				return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case EasingType.Quadratic:
				return t * t;
			case EasingType.Cubic:
				return t * t * t;
			case EasingType.Quartic:
				return t * t * t * t;
			case EasingType.Quintic:
				return t * t * t * t * t;
			default:
				return t;
		}
	}
}
