using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates copies of prefabs and removes them again. With usePool the copy comes from that
/// prefab's ObjectPool, and Destroy gives it back to the pool instead of destroying it. The
/// methods also work as GameObject extensions, e.g. prefab.Instantiate&lt;T&gt;(true).
/// </summary>
public static class InstantiateUtility
{
	/// <summary>
	/// One pool per prefab. The pools live across scene loads, so copies prespawned once are reused
	/// by later scenes.
	/// </summary>
	private static Dictionary<GameObject, ObjectPool> _pools = new Dictionary<GameObject, ObjectPool>();

	/// <summary>
	/// The pooled copies that are handed out, with the pool each one goes back to.
	/// </summary>
	private static Dictionary<GameObject, ObjectPool> _handedOut = new Dictionary<GameObject, ObjectPool>();

	/// <summary>
	/// The copy is placed where the prefab is, as Object.Instantiate does.
	/// </summary>
	public static GameObject Instantiate(this GameObject prefab, bool usePool = false)
	{
		if (!usePool)
		{
			return (GameObject)Object.Instantiate(prefab);
		}

		ObjectPool pool;
		// A pool destroyed with its object (for example by a full reset) is replaced.
		if (!_pools.TryGetValue(prefab, out pool) || pool == null)
		{
			GameObject poolObject = new GameObject("ObjectPool " + prefab.name);
			Object.DontDestroyOnLoad(poolObject);
			pool = poolObject.AddComponent<ObjectPool>();
			pool.Prefab = prefab;
			_pools[prefab] = pool;
		}

		GameObject obj = pool.Instantiate(prefab.transform.position, prefab.transform.rotation);
		_handedOut[obj] = pool;
		return obj;
	}

	/// <summary>
	/// Returns the T component on the copy's root object.
	/// </summary>
	public static T Instantiate<T>(this GameObject prefab, bool usePool = false) where T : Component
	{
		return Instantiate(prefab, usePool).GetComponent<T>();
	}

	/// <summary>
	/// A pooled copy is deactivated and goes back to its pool; any other object is destroyed.
	/// </summary>
	public static void Destroy(this GameObject obj)
	{
		ObjectPool pool;
		if (_handedOut.TryGetValue(obj, out pool))
		{
			_handedOut.Remove(obj);

			if (pool != null)
			{
				pool.Recycle(obj);
				return;
			}
		}

		Object.Destroy(obj);
	}
}
