// Stand-in for Unity's UnityEngine physics: layers, colliders with world bounds, ray and sphere queries, trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water" };

		public int value;

		/// <summary>Built-in layers keep Unity's numbers; any other name gets the next free layer
		/// from 8 on (-1 once all 32 are taken).</summary>
		public static int NameToLayer(string layerName)
		{
			int i = _names.IndexOf(layerName);
			if (i >= 0 || layerName == null)
				return i;
			while (_names.Count < 8)
				_names.Add(null);
			if (_names.Count == 32)
				return -1;
			_names.Add(layerName);
			return _names.Count - 1;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

		static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			return ((Collider[])Object.FindObjectsOfType(typeof(Collider))).Where(c => Live(c) && (layerMask & (1 << c.gameObject.layer)) != 0);
		}

		/// <summary>Colliders in the mask whose world bounds reach into the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders(layerMask).Where(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
		}

		/// <summary>The nearest collider in the mask whose world bounds the ray enters within
		/// <paramref name="maxDistance"/>; one the ray starts inside is not hit, as in Unity.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				float enter = 0f, exit = float.PositiveInfinity;
				for (int a = 0; a < 3; a++)
				{
					if (Math.Abs(dir[a]) < 1e-12f)
					{
						if (origin[a] < b.min[a] || origin[a] > b.max[a])
							exit = -1f;
						continue;
					}
					float t1 = (b.min[a] - origin[a]) / dir[a], t2 = (b.max[a] - origin[a]) / dir[a];
					enter = Math.Max(enter, Math.Min(t1, t2));
					exit = Math.Min(exit, Math.Max(t1, t2));
				}
				if (enter <= exit && enter > 0f && enter <= best)
				{
					best = enter;
					hitInfo = new RaycastHit { collider = c, point = origin + dir * enter, distance = enter };
				}
			}
			return hitInfo.collider != null;
		}

		/// <summary>Called by the engine driver once per frame: sends OnTriggerEnter/OnTriggerExit
		/// (with the other collider) to both objects when a trigger and another collider start or
		/// stop overlapping. A pair whose collider was destroyed, disabled or deactivated is dropped
		/// without OnTriggerExit, as in Unity 4.</summary>
		internal static void UpdateTriggers()
		{
			Collider[] all = Colliders(-1).ToArray();
			Bounds[] boxes = all.Select(c => c.bounds).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					if ((a.isTrigger || b.isTrigger) && boxes[i].Intersects(boxes[j]) && a.gameObject != b.gameObject)
						now.Add(_touching.Contains((b, a)) ? (b, a) : (a, b));
				}
			var previous = _touching;
			_touching = now;
			foreach (var (a, b) in previous)
				if (!now.Contains((a, b)) && Live(a) && Live(b))
					Send("OnTriggerExit", a, b);
			foreach (var (a, b) in now)
				if (!previous.Contains((a, b)))
					Send("OnTriggerEnter", a, b);
		}

		static void Send(string message, Collider a, Collider b)
		{
			a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
			if (Live(b))
				b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>The world axis-aligned box around the collider.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return Bounds.World(transform, center, size * 0.5f); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.position + transform.rotation * Vector3.Scale(center, s), Vector3.one * (2f * r));
			}
		}
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public Vector3 velocity, angularVelocity;

		// No simulation runs; forces only change the recorded velocities.
		static Vector3 Change(Vector3 v, ForceMode mode, float mass)
		{
			return mode == ForceMode.VelocityChange ? v : mode == ForceMode.Impulse ? v / mass : mode == ForceMode.Acceleration ? v * Time.deltaTime : v * Time.deltaTime / mass;
		}
		public void AddForce(float x, float y, float z, ForceMode mode) { velocity += Change(new Vector3(x, y, z), mode, mass); }
		public void AddTorque(float x, float y, float z, ForceMode mode) { angularVelocity += Change(new Vector3(x, y, z), mode, mass); }
	}
}
