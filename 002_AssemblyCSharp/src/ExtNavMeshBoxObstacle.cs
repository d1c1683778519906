/*
 * Holds a chain of route points and returns the stretch leading from the point nearest a start
 * position to the point nearest a destination. Start copies the transforms' positions into
 * _routeVectorPositions, which GetAvoidanceRoute reads, so Start must have run first. For a
 * looping route both directions around the ring are built, and the one with the shorter summed
 * segment length is returned. Otherwise the indices are walked directly from start to end.
 */
using UnityEngine;

public class ExtNavMeshBoxObstacle : MonoBehaviour
{
	public Transform[] routePositions;
	public bool loopingAvoidanceRoute = true;
	private Vector3[] _routeVectorPositions;

	private void Start(){
		_routeVectorPositions = new Vector3[routePositions.Length];
		for(int i = 0; i < routePositions.Length; i++) {
			_routeVectorPositions[i] = routePositions[i].position;
		}
		Debug.LogError(_routeVectorPositions[0]);
	}

	private System.Collections.Generic.List<Vector3> GetRoutePositions(int startIndex, int endIndex)
	{
		System.Collections.Generic.List<Vector3> result = new System.Collections.Generic.List<Vector3>();

		if (startIndex <= endIndex)
		{
			for (int i = startIndex; i <= endIndex; i++)
			{
				result.Add(_routeVectorPositions[i]);
			}
		}
		else
		{
			for (int i = startIndex; i >= endIndex; i--)
			{
				result.Add(_routeVectorPositions[i]);
			}
		}

		return result;
	}
	
	/**
     * 
     * Modulus function for floats.  This is a glsl function, but unity is operating in
     * C# with DirectX so we need to compute it by hand etc etc.
     * 
     *  Returns (a % b) or a - b*floor(a/b) in GLSL.  Note that GLSL's % won't work because
     *  it implements it differently.
     */
		private float nfmod( float a, float b ) {
		// Unlike C#'s %, the result takes the sign of b: nfmod(-1, 5) = -1 - 5 * floor(-0.2) = 4,
		// which wraps index 0 to the last point.
		return a - b * Mathf.Floor( a / b );
	}


	public Vector3[] GetAvoidanceRoute(Vector3 relativeTo, Vector3 goingTo)
	{
		int closestIndexStart = GetClosestRoutePositionIndex(relativeTo);
		int closestIndexEnd = GetClosestRoutePositionIndex(goingTo);

		if (loopingAvoidanceRoute)
		{
			Vector3[] route1 = null;
			Vector3[] route2 = null;

			int route1Length = 0;
			int route2Length = 0;

			// With 5 points, start 1 and end 3, route1 is 1,2,3 (length 3) and route2 is 1,0,4,3
			// (length (4 - 3) + 1 + 2 = 4).
			if (closestIndexStart < closestIndexEnd)
			{
				route1Length = ((closestIndexEnd - closestIndexStart) + 1);
			}
			else
			{
				route1Length = ((_routeVectorPositions.Length - 1) - closestIndexStart) + 1 + (closestIndexEnd + 1);
			}

			if (closestIndexStart < closestIndexEnd)
			{
				route2Length = ((_routeVectorPositions.Length - 1) - closestIndexEnd) + 1 + (closestIndexStart + 1);
			}
			else
			{
				route2Length = (closestIndexStart - closestIndexEnd) + 1;
			}

			route1 = new Vector3[route1Length];
			route2 = new Vector3[route2Length];

			bool isOk = false;
			int index = closestIndexStart;

			int count = 0;
			while (!isOk)
			{
				route2[count] = _routeVectorPositions[index];
				count++;

				if (index == closestIndexEnd)
				{
					isOk = true;
					break;
				}

				// Walks backwards around the ring, wrapping below zero through nfmod, until the
				// end index has been stored.
				index = (int)nfmod((index - 1), _routeVectorPositions.Length);
			}

			isOk = false;
			index = closestIndexStart;

			count = 0;
			while (!isOk)
			{
				route1[count] = _routeVectorPositions[index];
				count++;

				if (index == closestIndexEnd)
				{
					isOk = true;
					break;
				}

				index = (int)nfmod((index + 1), _routeVectorPositions.Length);
			}

			// Equal lengths return route2.
			if (CalculatePathLenght(route1) < CalculatePathLenght(route2))
			{
				return route1;
			}
			else
			{
				return route2;
			}
		}
		else
		{
			int count = 0;
			int resultCount = 0;
			Vector3[] result = null;

			// Non-looping routes never wrap. When start comes after end the points are taken in
			// descending index order, and equal indices give a one-point route.
			if (closestIndexStart < closestIndexEnd)
			{
				resultCount = ((closestIndexEnd - closestIndexStart) + 1);
				result = new Vector3[resultCount];

				for (int i = closestIndexStart; i <= closestIndexEnd; i++)
				{
					result[count] = _routeVectorPositions[i];
					count++;
				}
			}
			else
			{
				resultCount = ((closestIndexStart - closestIndexEnd) + 1);
				result = new Vector3[resultCount];

				for (int i = closestIndexStart; i >= closestIndexEnd; i--)
				{
					result[count] = _routeVectorPositions[i];
					count++;
				}
			}

			return result;
		}
	}

	private float CalculatePathLenght(Vector3[] path)
	{
		float distance = 0f;

		// Sums straight segment lengths; a path of zero or one point has length 0.
		if (path.Length > 1)
		{
			for (int i = 1; i < path.Length; i++)
			{
				distance += Vector3.Distance(path[i], path[i - 1]);
			}
		}
		else
		{
			return 0f;
		}

		return distance;
	}

	private int GetClosestRoutePositionIndex(Vector3 compareTo)
	{
		// Points 9999 or more away are never chosen, so the result is -1 when none is closer or
		// the route is empty.
		float closestDistance = 9999f;
		int closestIndex = -1;

		for (int i = 0; i < _routeVectorPositions.Length; i++)
		{
			float distance = Vector3.Distance(compareTo, _routeVectorPositions[i]);
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closestIndex = i;
			}
		}

		return closestIndex;
	}

	public Vector3 GetClosetRoutePosition(Vector3 relativeTo)
	{
		// Reads the live transforms rather than the cached positions, so moved points are
		// reflected. Returns VectorUtility.undefined when nothing is closer than 9999.
		float closestDistance = 9999f;
		int closestIndex = -1;

		for (int i = 0; i < routePositions.Length; i++)
		{
			float distance = Vector3.Distance(relativeTo, routePositions[i].position);
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closestIndex = i;
			}
		}

		if (closestIndex != -1)
		{
			return routePositions[closestIndex].position;
		}

		return VectorUtility.undefined;
	}
}
