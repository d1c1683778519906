using UnityEngine;


// CRSpline has to have at least 4 control points to define 1 segment, because
// the first and last are to define slope only

public static class CRSpline {

	public static Vector3 Interp( Vector3[] pts, float t ) {

		// Each section uses four consecutive points, so 6 points give 3 sections. Fewer than four
		// points leave no valid section to index.
		int numSections = pts.Length - 3;
		// Min keeps t=1 inside the last section instead of past the array end. For example, 6
		// points at t=1 give currPt 2 and u=1.
		int currPt = Mathf.Min( Mathf.FloorToInt(t * numSections), numSections - 1 );
		float u = t * numSections - currPt;
		
		Vector3 a = pts[currPt];
		Vector3 b = pts[currPt + 1];
		Vector3 c = pts[currPt + 2];
		Vector3 d = pts[currPt + 3];
		
		// At u=0 this returns b and at u=1 it returns c, so the curve passes through every inner
		// point.
		return .5f * (
			(-a + 3f * b - 3f * c + d) * (u * u * u) +
			(2f * a - 5f * b + 4f * c - d) * (u * u) +
			(-a + c) * u +
			2f * b
		);	

	}

	// This is with constant speed interpolation!
	public static Vector3 InterpConstantSpeed( Vector3[] pts, float t )
	{
		int numSections = pts.Length - 3;
		
		//All we're doing here is remap t so that the speed of interpolation is constant.
		//You don't need to know how this works, just that it does.
		
		//Calculate length of overall spline
		float fDist = 0;
		// Straight-line gaps between neighbours stand in for curve length. fDists[n] is the gap
		// from pts[n] to pts[n+1].
		float[] fDists = new float[pts.Length-1];
		for( int n=0; n < (pts.Length-1); n++ )
		{
			float fSegDist = (pts[n+1] - pts[n]).magnitude;
			fDists[n] = fSegDist;
			fDist += fSegDist;	
		}
		
		//Work out which segment this is in
		int currPt = 1;
		float fDistMarker = 0.0f;
		double u = 0;
		do {
			
			double currT = fDistMarker / fDist;
			double newT = (fDistMarker + fDists[currPt]) / fDist;
			u = (t - currT) / (newT-currT);
			
			//That is the t value from 0.0->1.0 between these two points. We now need to sum up the distances of previous segments to get the new t
			if ( u < 0 || u > 1 ) {
				fDistMarker += fDists[currPt];
				++currPt;
			}
			else {
				break;	
			}
		} while( currPt < (numSections+1) );

		// Clamping keeps u within its section even if the search ends without finding t.
		currPt = Mathf.Min( currPt, numSections );
		u = Mathf.Clamp01( (float)u );
		
		//------We now have the spline segment and the t------------
		Vector3 a = pts[currPt - 1];
		Vector3 b = pts[currPt];
		Vector3 c = pts[currPt + 1];
		Vector3 d = pts[currPt + 2];
		
		return 0.5f * (
			(-a + 3f * b - 3f * c + d) * (float)(u * u * u) +
			(2f * a - 5f * b + 4f * c - d) * (float)(u * u) +
			(-a + c) * (float)u +
			2f * b
		);
	}

    public static Vector3 Velocity( Vector3[] pts, float t ) {

        int numSections = pts.Length - 3;
        int currPt = Mathf.Min( Mathf.FloorToInt(t * numSections), numSections - 1 );
        float u = t * numSections - currPt;
        
        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];
        
        // This is d/du within one section, not d/dt; the rate with respect to t is numSections
        // times this.
        return // dX/du
            1.5f * (-a + 3f * b - 3f * c + d) * (u * u) +
            (2f * a - 5f * b + 4f * c - d) * u +
            .5f * c - .5f * a;
        }
	
	public static void GizmoDraw( Vector3[] pts, float t ) {

		Gizmos.color = Color.white;
		Vector3 ptInterp = Interp( pts, 0 );
		int numDrawSegs = 20;
		for ( int i = 1; i <= numDrawSegs; ++i ) {
			float fracNewT = (float)i/(float)numDrawSegs;
			Vector3 pt = Interp( pts, fracNewT );
			Gizmos.DrawLine(pt, ptInterp);
			ptInterp = pt;
		}
     
        Gizmos.color = Color.blue;
        Vector3 p = Interp( pts, t );
        Gizmos.DrawLine( p, p+Velocity(pts,t) );
    }
}
