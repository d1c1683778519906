// Stand-in for Unity's player loop, used only by the host and tests: frames, lifecycle messages, coroutines, invokes, destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineDriver
	{
		const float FixedStep = 0.02f;

		/// <summary>Creates the objects of the named scene once a load has cleared the old one
		/// (null: every scene is empty).</summary>
		public static Action<string> SceneLoader;
		/// <summary>Folder for persistent state (PlayerPrefs.json, Application.persistentDataPath).</summary>
		public static string DataPath = Path.Combine(Path.GetTempPath(), "UnityEngineData");
		/// <summary>Folder that Resources.Load reads.</summary>
		public static string ResourcesPath;
		public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static readonly List<string> OpenedUrls = new List<string>();
		/// <summary>Exceptions thrown by messages, coroutines and invokes; like Unity, the driver logs
		/// them and goes on.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		/// <summary>The scene named by the latest Application.LoadLevel(Additive) call.</summary>
		public static string LastRequestedScene { get; private set; }
		public static bool QuitRequested { get; private set; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
		static readonly List<(string name, bool additive)> loads = new List<(string, bool)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static float fixedTime;
		static int stamp;
		static string guiClick;

		internal sealed class Invocation
		{
			public MonoBehaviour owner;
			public string name;
			public float at, rate;
			public bool cancelled;
		}

		/// <summary>A prefab: a root outside the scene (never active in the hierarchy, not found, kept
		/// over loads). Components added to it or to children parented under it get no messages;
		/// Instantiate makes live copies.</summary>
		public static GameObject CreatePrefab(string name)
		{
			var g = new GameObject(name);
			g.suspended = g.keepOnLoad = true;
			Refresh(g);
			return g;
		}

		/// <summary>Destroys every object and clears time, scene, pending work and device state.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null)
					DestroyNow(g);
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			doomed.Clear();
			loads.Clear();
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = fixedTime = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Application.loadedLevelName = "";
			LastRequestedScene = null;
			QuitRequested = false;
			guiClick = null;
			InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			OpenedUrls.Clear();
			Errors.Clear();
			PlayerPrefs.ResetCache();
			Input.ResetState();
		}

		/// <summary>Test-only: clicks the GUI button of that text; GUI.Button and GUILayout.Button
		/// return true for it in the next frame's OnGUI pass.</summary>
		public static void ClickGui(string text) { guiClick = text; }

		public static void RunFrames(int n, float dt = 1f / 60f)
		{
			for (int i = 0; i < n; i++)
				Frame(dt);
		}

		/// <summary>One frame of <paramref name="dt"/> unscaled seconds: Start, FixedUpdate steps,
		/// Update, coroutines, invokes, LateUpdate, triggers, OnGUI, end-of-frame coroutines, destroys
		/// and scene loads.</summary>
		public static void Frame(float dt = 1f / 60f)
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (Component c in Live())
				if (!c.started && Ready(c))
					Begin(c);
			float frameDelta = Time.deltaTime;
			Time.deltaTime = FixedStep;
			for (; fixedTime + FixedStep <= Time.time; fixedTime += FixedStep)
				Broadcast("FixedUpdate");
			Time.deltaTime = frameDelta;
			foreach (Component c in Live())
			{
				if (Ready(c) && !c.started)
					Begin(c);
				if (Ready(c))
					Message(c, "Update");
			}
			Resume(false);
			RunInvokes();
			Broadcast("LateUpdate");
			Physics.UpdateTriggers();
			GUI.clicked = guiClick;
			guiClick = null;
			Broadcast("OnGUI");
			GUI.clicked = null;
			Resume(true);
			for (var due = Due(); due.Count > 0; due = Due())
				foreach (var d in due)
					DestroyNow(d.obj);
			var requested = loads.ToArray();
			loads.Clear();
			foreach (var (name, additive) in requested)
				Load(name, additive);
		}

		static List<Component> Live()
		{
			var list = new List<Component>();
			foreach (GameObject g in objects)
				if (g.live)
					list.AddRange(g.components);
			return list;
		}

		static bool Ready(Component c) { return !c.destroyed && c.gameObject.live && (!(c is Behaviour b) || b.isEnabled); }

		static void Begin(Component c)
		{
			c.started = true;
			Message(c, "Start");
		}

		static void Broadcast(string message)
		{
			foreach (Component c in Live())
				if (c.started && Ready(c))
					Message(c, message);
		}

		// Messages: the most derived method of that name and parameter count, private ones too.
		internal static MethodInfo Method(Type type, string name, int args)
		{
			if (!methods.TryGetValue((type, name, args), out MethodInfo m))
			{
				for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
					foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition)
						{
							m = x;
							break;
						}
				methods[(type, name, args)] = m;
			}
			return m;
		}

		internal static object Call(Component target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Report(e);
				return null;
			}
		}

		static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogError(e);
		}

		// A message that returns an IEnumerator (IEnumerator Start) runs as a coroutine.
		static void Run(Component c, MethodInfo m, object[] args)
		{
			if (Call(c, m, args) is IEnumerator routine && c is MonoBehaviour owner)
				StartCoroutine(owner, routine, null);
		}

		static void Message(Component c, string name)
		{
			MethodInfo m = Method(c.GetType(), name, 0);
			if (m != null)
				Run(c, m, null);
		}

		// With an argument, a one-parameter method is preferred over a parameterless one.
		internal static bool Send(Component c, string name, object[] args)
		{
			MethodInfo m = args == null ? null : Method(c.GetType(), name, 1);
			if (m == null)
			{
				m = Method(c.GetType(), name, 0);
				args = null;
			}
			if (m == null)
				return false;
			Run(c, m, args);
			return true;
		}

		// Brings the subtree in line with activeInHierarchy: Awake/OnEnable when it becomes active,
		// OnDisable and stopped coroutines when it stops being active.
		internal static void Refresh(GameObject g, bool all = false)
		{
			bool now = g.activeInHierarchy;
			if (now == g.live && !all)
				return;
			g.live = now;
			foreach (Component c in g.components.ToArray())
				if (g.live == now)
				{
					if (now)
						Wake(c);
					else
						Sleep(c);
				}
			foreach (Transform t in g.transform.children.ToArray())
				Refresh(t.gameObject, all);
		}

		internal static void Wake(Component c)
		{
			if (c.destroyed)
				return;
			if (!c.awake)
			{
				c.awake = true;
				Message(c, "Awake");
			}
			if (!c.enableSent && Ready(c))
			{
				c.enableSent = true;
				Message(c, "OnEnable");
			}
		}

		static void Sleep(Component c)
		{
			if (c.enableSent)
			{
				c.enableSent = false;
				Message(c, "OnDisable");
			}
			if (c is MonoBehaviour owner)
				StopCoroutines(owner, null);
		}

		internal static void SetEnabled(Behaviour b, bool on)
		{
			if (on)
				Wake(b);
			else if (b.enableSent)
			{
				b.enableSent = false;
				Message(b, "OnDisable");
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.live)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, name = name };
			c.stack.Push(routine);
			routines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in routines)
				if (ReferenceEquals(c.owner, owner) && (name == null || c.name == name))
					c.stopped = true;
		}

		// Runs the coroutine to its next wait. A yielded IEnumerator runs nested; a yielded
		// Coroutine resumes this one when it finishes.
		static void Step(Coroutine c)
		{
			while (!c.stopped)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					// An exception ends the whole coroutine.
					Report(e);
					c.stack.Clear();
					c.stack.Push(top);
					more = false;
				}
				if (c.stopped)
					return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count > 0)
						continue;
					c.done = true;
					if (c.waiter != null && !c.waiter.stopped)
						Step(c.waiter);
					return;
				}
				object y = top.Current;
				if (y is IEnumerator inner)
				{
					c.stack.Push(inner);
					continue;
				}
				if (y is Coroutine sub)
				{
					if (sub.done)
						continue;
					sub.waiter = c;
				}
				c.wait = y;
				c.frame = Time.frameCount;
				c.stamp = ++stamp;
				c.until = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
				return;
			}
		}

		// null, WaitForSeconds and anything else (WWW) resume in a later frame; WaitForEndOfFrame at
		// the end of this one.
		static void Resume(bool endOfFrame)
		{
			int start = stamp;
			foreach (Coroutine c in routines.ToArray())
				if (!c.stopped && !c.done && c.stamp <= start && !(c.wait is Coroutine) && c.wait is WaitForEndOfFrame == endOfFrame
					&& (endOfFrame || c.frame < Time.frameCount && Time.time >= c.until))
					Step(c);
			routines.RemoveAll(c => c.stopped || c.done);
		}

		static void RunInvokes()
		{
			foreach (Invocation v in invokes.ToArray())
			{
				if (v.cancelled || Time.time < v.at)
					continue;
				if (v.owner.destroyed)
				{
					v.cancelled = true;
					continue;
				}
				if (v.rate > 0f)
					v.at += v.rate;
				else
					v.cancelled = true;
				MethodInfo m = Method(v.owner.GetType(), v.name, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + v.owner.GetType().Name + "." + v.name + " couldn't be called.");
				else
					Call(v.owner, m, null);
			}
			invokes.RemoveAll(v => v.cancelled);
		}

		internal static void QueueDestroy(Object obj, float at) { doomed.Add((obj, at)); }

		static List<(Object obj, float at)> Due()
		{
			var due = doomed.FindAll(d => d.at <= Time.time);
			doomed.RemoveAll(d => d.at <= Time.time);
			return due;
		}

		// A game object goes with its children: OnDisable on all, then OnDestroy on those that woke.
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject g)
			{
				var tree = new List<GameObject>();
				Gather(g, tree);
				foreach (GameObject x in tree)
				{
					x.live = false;
					foreach (Component c in x.components.ToArray())
						Sleep(c);
				}
				foreach (GameObject x in tree)
					foreach (Component c in x.components.ToArray())
						if (c.awake && !c.destroyed)
							Message(c, "OnDestroy");
				g.transform.Detach();
				foreach (GameObject x in tree)
				{
					x.destroyed = true;
					foreach (Component c in x.components)
						c.destroyed = true;
				}
				objects.RemoveAll(x => x.destroyed);
			}
			else if (obj is Component c)
			{
				if (c is Transform)
					return;
				Sleep(c);
				if (c.awake)
					Message(c, "OnDestroy");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else
				obj.destroyed = true;
		}

		static void Gather(GameObject g, List<GameObject> tree)
		{
			tree.Add(g);
			foreach (Transform t in g.transform.children)
				Gather(t.gameObject, tree);
		}

		internal static void RequestLoad(string name, bool additive)
		{
			LastRequestedScene = name;
			loads.Add((name, additive));
		}

		// A single load destroys every root not kept by DontDestroyOnLoad; both kinds then let the
		// SceneLoader create the scene's objects.
		static void Load(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject g in objects.ToArray())
					if (!g.destroyed && g.transform.parent == null && !g.keepOnLoad)
						DestroyNow(g);
				Application.loadedLevelName = name;
			}
			if (SceneLoader != null)
				SceneLoader(name);
		}

		internal static void Quit()
		{
			foreach (Component c in Live())
				Message(c, "OnApplicationQuit");
			PlayerPrefs.Save();
			QuitRequested = true;
		}
	}
}
