using UnityEngine;

public static class VectorUtility
{
	/// <summary>
	/// Stands for "no position". It lies far outside every level but is finite, so distances to it
	/// can still be computed and compared.
	/// </summary>
	public static readonly Vector3 undefined = new Vector3(-99999f, -99999f, -99999f);

	/// <summary>
	/// The squared distance between a and b, for comparing distances without a square root.
	/// </summary>
	public static float SqrMagnitude(Vector3 a, Vector3 b)
	{
		return (a - b).sqrMagnitude;
	}

	/// <summary>
	/// Returns a copy of v with x replaced.
	/// </summary>
	public static Vector3 SetX(this Vector3 v, float x)
	{
		v.x = x;
		return v;
	}

	public static Vector3 SetY(this Vector3 v, float y)
	{
		v.y = y;
		return v;
	}

	public static Vector3 SetZ(this Vector3 v, float z)
	{
		v.z = z;
		return v;
	}
}
