/*
 * Evaluates a cubic Bezier curve from a start point, two control points and an end point at
 * parameter t, and gives its derivative. GizmoDraw draws the curve as 20 straight segments through
 * Interp, then draws the derivative at t as a blue line.
 */
using UnityEngine;

public static class CubicBez {

	public static Vector3 Interp( Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2, float t) {

        float s = 1 - t;
        float k0 = s * s * s;
        float k1 = 3 * s * s * t;
        float k2 = 3 * s * t * t;
        float k3 = t * t * t;

        return k0 * st + k1 * ctrl1 + k2 * ctrl2 + k3 * en;

	}

    public static Vector3 Velocity( Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2, float t) {

        // These are the derivative's coefficients, expanded into powers of t. At t = 0 the
        // derivative reduces to k2 = 3*(ctrl1 - st).
        Vector3 k0 = -3*st+9*ctrl1-9*ctrl2+3*en;
        Vector3 k1 = 6*st-12*ctrl1+6*ctrl2;
        Vector3 k2 = -3*st+3*ctrl1;

        return k0*t*t + k1*t + k2;
    }

	public static void GizmoDraw( Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2, float t) {

        Gizmos.color = Color.red;
        Gizmos.DrawLine(st,ctrl1);
        Gizmos.DrawLine(ctrl2,en);

        Gizmos.color = Color.white;
        Vector3 ptInterp = st;
        int numDrawSegs = 20;
        for ( int i = 1; i <= numDrawSegs; ++i ) {
            float fracNewT = (float)i/(float)numDrawSegs;
            Vector3 pt = Interp( st, en, ctrl1, ctrl2, fracNewT );
            Gizmos.DrawLine(pt, ptInterp);
            ptInterp = pt;
        }

        Gizmos.color = Color.blue;
        Vector3 p = Interp( st, en, ctrl1, ctrl2, t );
        Gizmos.DrawLine( p, p+Velocity(st,en,ctrl1,ctrl2,t) );
    }
}
