/*
 * Evaluates a quadratic Bezier curve from st to en, bent toward ctrl, along with its derivative.
 * GizmoDraw shows the red control lines, the curve as 20 white segments and a blue tangent at t.
 */
using UnityEngine;

public static class QuadBez
{
	public static Vector3 Interp(Vector3 st, Vector3 en, Vector3 ctrl, float t)
	{
		float u = 1f - t;
		return u * u * st + 2f * u * t * ctrl + t * t * en;
	}

	public static Vector3 Velocity(Vector3 st, Vector3 en, Vector3 ctrl, float t)
	{
		// This is the derivative of Interp: t = 0 gives 2(ctrl - st) and t = 1 gives 2(en - ctrl).
		return (2f * st - 4 * ctrl + 2 * en) * t + 2 * ctrl - 2 * st;
	}

	public static void GizmoDraw(Vector3 st, Vector3 en, Vector3 ctrl, float t)
	{
		Gizmos.color = Color.red;
		Gizmos.DrawLine(st, ctrl);
		Gizmos.DrawLine(ctrl, en);

		Gizmos.color = Color.white;

		Vector3 lv = st;
		for (int n = 1; n <= 20; ++n)
		{
			float frac = (float)n / 20f;
			Vector3 v = Interp(st, en, ctrl, frac);
			Gizmos.DrawLine(v, lv);
			lv = v;
		}

		Gizmos.color = Color.blue;
		Vector3 pt = Interp(st, en, ctrl, t);
		Gizmos.DrawLine(pt, pt + Velocity(st, en, ctrl, t));
	}
}
