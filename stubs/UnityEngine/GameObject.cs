// Stand-in for Unity's UnityEngine.GameObject: named objects with components, tag, layer, active state, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		// live: the active state last delivered (Awake/OnEnable or OnDisable); suspended: a prefab
		// root or a copy being made, never active in the hierarchy.
		internal bool selfActive = true, live, suspended, keepOnLoad;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			EngineDriver.objects.Add(this);
			Add(typeof(Transform));
			EngineDriver.Refresh(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy
		{
			get { return selfActive && !suspended && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>Unity 4's obsolete form: reads activeInHierarchy, sets like SetActive.</summary>
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			selfActive = value;
			EngineDriver.Refresh(this);
		}

		/// <summary>Sets the own active state of this object and of all its descendants.</summary>
		public void SetActiveRecursively(bool state)
		{
			SetTree(this, state);
			EngineDriver.Refresh(this, true);
		}

		static void SetTree(GameObject g, bool state)
		{
			g.selfActive = state;
			foreach (Transform child in g.transform.children)
				SetTree(child.gameObject, state);
		}

		/// <summary>Awake and OnEnable run at once when this object is active in the hierarchy.</summary>
		public T AddComponent<T>() where T : Component { return (T)Add(typeof(T)); }

		internal Component Add(Type type)
		{
			Component.creating = this;
			var c = (Component)Activator.CreateInstance(type, true);
			c.attachedTo = this;
			Component.creating = null;
			components.Add(c);
			if (live)
				EngineDriver.Wake(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }

		/// <summary>Depth first from this object, on active objects only.</summary>
		public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !g.activeInHierarchy)
				return;
			found.AddRange(g.components.OfType<T>());
			foreach (Transform child in g.transform.children)
				Collect(child.gameObject, includeInactive, found);
		}

		/// <summary>An active object by name, or by path ("a/b", "/root/b").</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			foreach (GameObject g in EngineDriver.objects)
				if (g.activeInHierarchy && Matches(g.transform, parts))
					return g;
			return null;
		}

		static bool Matches(Transform t, string[] parts)
		{
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
			{
				if (i == 0 && parts[0] == "")
					return t == null;
				if (t == null || t.gameObject.name != parts[i])
					return false;
			}
			return true;
		}

		public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, new[] { value }, options); }

		// Calls the method on every component of this (active) object, private ones too.
		void Send(string methodName, object[] args, SendMessageOptions options)
		{
			if (!activeInHierarchy)
				return;
			bool received = false;
			foreach (Component c in components.ToArray())
				received |= EngineDriver.Send(c, methodName, args);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
