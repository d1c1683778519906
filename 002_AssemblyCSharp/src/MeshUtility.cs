using UnityEngine;
using System.Collections.Generic;

public static class MeshUtility
{
	/// <summary>
	/// Creates a triangulated mesh in 2D.
	/// </summary>
	/// <returns>The 2D mesh.</returns>
	/// <param name="meshFilter">The Mesh Filter.</param>
	/// <param name="vertices2D">The 2D vertices.</param>
	public static Mesh Update2DMesh(MeshFilter meshFilter, Vector2[] vertices2D)
	{
		// Cleared first so the old triangle indices never refer past the new vertex array.
		Mesh mesh = meshFilter.mesh;
		mesh.Clear();

		Vector3[] vertices = new Vector3[vertices2D.Length];
		Color[] colors = new Color[vertices2D.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			vertices[i] = new Vector3(vertices2D[i].x, vertices2D[i].y, 0);
			// Every vertex gets the same half-transparent black.
			colors[i] = new Color(0f, 0f, 0f, 0.5f);
		}

		Vector2[] uvs = new Vector2[vertices2D.Length];
		for (int i = 0; i < uvs.Length; i++)
		{
			// UVs equal the raw 2D coordinates, so the texture repeats once per unit.
			uvs[i] = new Vector3(vertices2D[i].x, vertices2D[i].y, 0);
		}

		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.uv = uvs;
		mesh.triangles = Triangulate(vertices2D);

		return mesh;
	}

	/// <summary>
	/// Triangulate the specified points to form a 2D mesh.
	/// </summary>
	/// <param name="m_points">The points to triangulate.</param>
	/// <returns> Returns a list of indices used for the faces (triangles) </returns>
	public static int[] Triangulate(Vector2[] m_points)
	{
		// Ear clipping: repeatedly cut off a corner triangle that contains no other remaining
		// point. Fewer than 3 points give no triangles.
		List<int> indices = new List<int>();

		int n = m_points.Length;

		if (n < 3)
		{
			return indices.ToArray();
		}

		int[] V = new int[n];
		// V is ordered counter-clockwise. A negative area reverses the input order.
		if (Area(m_points) > 0)
		{
			for (int v = 0; v < n; v++)
			{
				V[v] = v;
			}
		}
		else
		{
			for (int v = 0; v < n; v++)
			{
				V[v] = (n - 1) - v;
			}
		}

		int nv = n;

		// If 2 × nv attempts in a row find no ear, as with a self-intersecting polygon, the
		// triangles found so far are returned.
		int count = 2 * nv;
		int m = 0;

		for (int v = nv - 1; nv > 2;)
		{
			if ((count--) <= 0)
			{
				return indices.ToArray();
			}

			// u, v and w are three consecutive entries of V, wrapping at the end.
			int u = v;
			if (nv <= u)
				u = 0;

			v = u + 1;
			if (nv <= v)
				v = 0;

			int w = v + 1;
			if (nv <= w)
				w = 0;

			if (Snip(m_points, u, v, w, nv, V))
			{
				int a, b, c;

				a = V[u];
				b = V[v];
				c = V[w];

				indices.Add(a);
				indices.Add(b);
				indices.Add(c);

				m++;

				int s;
				// Drops v from V by shifting; count is reused as the bound, then reset.
				for (s = v, count = nv - 1; s < count; ++s)
					V[s] = V[s + 1];

				nv--;
				count = 2 * nv;
			}
		}

		// Reversing flips each triangle's winding to clockwise, which Unity renders as
		// front-facing.
		indices.Reverse();

		return indices.ToArray();
	}

	/// <summary>
	/// Calculate the area of the polygon.
	/// </summary>
	/// <param name="m_points">The points of the polygon.</param>
	/// <returns> Return the area of the polygon. </returns>
	private static float Area(Vector2[] m_points)
	{
		int n = m_points.Length;

		float A = 0.0f;

		// Shoelace sum. The square (0,0), (1,0), (1,1), (0,1) gives +1, meaning counter-clockwise.
		for (int p = n - 1, q = 0; q < n; p = q++)
		{
			Vector2 pval = m_points[p];
			Vector2 qval = m_points[q];
			A += pval.x * qval.y - qval.x * pval.y;
		}

		return (A * 0.5f);
	}

	/// <summary>
	/// Decide if the triangle formed by the remaining indices u, v and w can be cut off the polygon.
	/// </summary>
	/// <param name="m_points">The points of the mesh.</param>
	/// <param name="u">Index of the first corner in V.</param>
	/// <param name="v">Index of the second corner in V.</param>
	/// <param name="w">Index of the third corner in V.</param>
	/// <param name="n">The number of remaining indices.</param>
	/// <param name="V">The remaining point indices.</param>
	/// <returns> Returns true if no other point lies inside the triangle. </returns>
	private static bool Snip(Vector2[] m_points, int u, int v, int w, int n, int[] V)
	{
		int p;
		Vector2 A = m_points[V[u]];
		Vector2 B = m_points[V[v]];
		Vector2 C = m_points[V[w]];

		// A cross product at or below epsilon means a reflex or collinear corner, which is not an
		// ear.
		if (float.Epsilon > ((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x)))
			return false;

		for (p = 0; p < n; p++)
		{
			if ((p == u) || (p == v) || (p == w))
				continue;

			Vector2 P = m_points[V[p]];

			if (InsideTriangle(m_points, A, B, C, P))
				return false;
		}

		return true;
	}

	/// <summary>
	/// Decide if point Px/Py is inside triangle defined by
	/// (Ax,Ay) (Bx,By) (Cx,Cy)
	/// </summary>
	/// <param name="m_points">The points of the mesh.</param>
	/// <param name="A">The first vertice A of the triangle.</param>
	/// <param name="B">The second vertice B of the triangle.</param>
	/// <param name="C">The third vertice C of the triangle.</param>
	/// <param name="P">A point on the mesh.</param>
	/// <returns> Returns true if the point is the triangle of the mesh. </returns>
	private static bool InsideTriangle(Vector2[] m_points, Vector2 A, Vector2 B, Vector2 C, Vector2 P)
	{
		float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
		float cCROSSap, bCROSScp, aCROSSbp;

		ax = C.x - B.x; ay = C.y - B.y;
		bx = A.x - C.x; by = A.y - C.y;
		cx = B.x - A.x; cy = B.y - A.y;
		apx = P.x - A.x; apy = P.y - A.y;
		bpx = P.x - B.x; bpy = P.y - B.y;
		cpx = P.x - C.x; cpy = P.y - C.y;

		aCROSSbp = ax * bpy - ay * bpx;
		cCROSSap = cx * apy - cy * apx;
		bCROSScp = bx * cpy - by * cpx;

		// Points exactly on an edge count as inside.
		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
}
