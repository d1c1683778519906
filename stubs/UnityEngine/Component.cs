// Stand-in for Unity's UnityEngine.Component and Behaviour: the parts attached to a game object, with the Unity 4 shortcuts.
namespace UnityEngine
{
	public class Component : Object
	{
		// The object that GameObject.Add is attaching to, so that constructors see it already.
		internal static GameObject creating;
		internal bool awake, started, enableSent;
		internal GameObject attachedTo = creating;

		public GameObject gameObject { get { return attachedTo; } }
		public Transform transform { get { return attachedTo.transform; } }
		public string tag { get { return attachedTo.tag; } }
		public Collider collider { get { return attachedTo.collider; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T GetComponent<T>() where T : Component { return attachedTo.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return attachedTo.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return attachedTo.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		/// <summary>Disabled behaviours get no Start/Update calls; the change sends OnEnable or
		/// OnDisable when the object is active.</summary>
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				if (gameObject.live)
					EngineDriver.SetEnabled(this, value);
			}
		}
	}
}
