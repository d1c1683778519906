// Stand-in for Unity's UnityEngine.Object: Unity-style null, Instantiate with Unity's copy rules, Destroy and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int _lastId;
		int _id = ++_lastId;
		string _name = "";
		internal bool destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject.name : _name; }
			set { if (this is Component c) c.gameObject.name = value; else _name = value; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
		public override int GetHashCode() { return _id; }

		/// <summary>A destroyed object equals null, as in Unity.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

		/// <summary>Takes effect at the end of the frame (or t seconds of scaled time later).</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) EngineDriver.QueueDestroy(obj, Time.time + t); }
		public static void DestroyImmediate(Object obj) { if (obj) EngineDriver.DestroyNow(obj); }

		/// <summary>Marks the object's root to survive non-additive scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null)
				g.transform.root.gameObject.keepOnLoad = true;
		}

		/// <summary>Objects of the type on active game objects (components and game objects), in an
		/// array whose element type is <paramref name="type"/>.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject g in EngineDriver.objects)
				if (g.activeInHierarchy)
				{
					if (type.IsInstanceOfType(g))
						found.Add(g);
					foreach (Component c in g.components)
						if (type.IsInstanceOfType(c))
							found.Add(c);
				}
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		// A game object (or a component's game object) is copied with its children and components,
		// named "<name>(Clone)", placed at the root, then woken (Awake/OnEnable) if active. Other
		// objects are copied member by member.
		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy._id = ++_lastId;
				copy._name = original._name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var components = new List<Component>();
			GameObject root = CopyTree(source, null, map, components);
			foreach (Component c in components)
				CopyFields(c, map[c], map, 0);
			root.name = source.name + "(Clone)";
			root.transform.position = place ? position : source.transform.position;
			root.transform.rotation = place ? rotation : source.transform.rotation;
			root.suspended = false;
			EngineDriver.Refresh(root);
			return (Object)map[original];
		}

		// The copy root stays suspended (never active in the hierarchy) until every field is copied.
		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> components)
		{
			var g = new GameObject(source.name);
			if (parent == null)
			{
				g.suspended = true;
				EngineDriver.Refresh(g);
			}
			else
				g.transform.parent = parent;
			g.selfActive = source.selfActive;
			g.tag = source.tag;
			g.layer = source.layer;
			Transform from = source.transform, to = g.transform;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			map[source] = g;
			map[from] = to;
			foreach (Component c in source.components)
				if (!(c is Transform))
				{
					Component d = g.Add(c.GetType());
					if (c is Behaviour b)
						((Behaviour)d).isEnabled = b.isEnabled;
					map[c] = d;
					components.Add(c);
				}
			foreach (Transform child in from.children)
				CopyTree(child.gameObject, to, map, components);
			return g;
		}

		// Unity's serialized fields: public or [SerializeField], not static, readonly or [NonSerialized],
		// of a serializable type.
		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			for (Type t = from.GetType(); t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType))
						f.SetValue(to, Copy(f.GetValue(from), map, depth));
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Element(t.GetGenericArguments()[0]);
			return Element(t);
		}

		// Primitives, enums, strings, engine objects, engine value types and [Serializable] project types.
		static bool Element(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.IsValueType && t.Assembly == typeof(Object).Assembly
				|| t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		// Engine objects inside the copied hierarchy are replaced by their copies; containers and
		// [Serializable] classes are copied deeply (to Unity's depth limit of 7).
		static object Copy(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string)
				return value;
			if (value is Object o)
				return map.TryGetValue(o, out object copy) ? copy : o;
			Type t = value.GetType();
			if (value is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					r.SetValue(Copy(a.GetValue(i), map, depth), i);
				return r;
			}
			if (value is IList list)
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (object e in list)
					r.Add(Copy(e, map, depth));
				return r;
			}
			if (t.IsPrimitive || t.IsEnum || t.IsValueType && t.Assembly == typeof(Object).Assembly)
				return value;
			if (depth >= 7)
				return null;
			object result = t.IsValueType ? value : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(value, result, map, depth + 1);
			return result;
		}
	}
}
