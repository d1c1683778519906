// Stand-in for Unity's UnityEngine.MonoBehaviour, coroutines and their yield instructions, Invoke, and WWW (local files only).
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine at once up to its first yield; stops when this object is
		/// deactivated or destroyed.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineDriver.StartCoroutine(this, routine, null); }

		/// <summary>Starts the method of that name (private too); StopCoroutine(name) stops it.</summary>
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			object[] args = value == null ? null : new[] { value };
			System.Reflection.MethodInfo m = EngineDriver.Method(GetType(), methodName, args == null ? 0 : 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return EngineDriver.StartCoroutine(this, EngineDriver.Call(this, m, args) as IEnumerator, methodName);
		}

		public void StopCoroutine(string methodName) { EngineDriver.StopCoroutines(this, methodName); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
		public void StopAllCoroutines() { EngineDriver.StopCoroutines(this, null); }

		/// <summary>Calls the method of that name (private too) after <paramref name="time"/> seconds of scaled time.</summary>
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineDriver.invokes.Add(new EngineDriver.Invocation { owner = this, name = methodName, at = Time.time + time, rate = repeatRate }); }
		public void CancelInvoke() { CancelInvoke(null); }
		public void CancelInvoke(string methodName)
		{
			foreach (EngineDriver.Invocation v in EngineDriver.invokes)
				if (ReferenceEquals(v.owner, this) && (methodName == null || v.name == methodName))
					v.cancelled = true;
		}
	}

	public class YieldInstruction { }

	/// <summary>Waits the given seconds of scaled time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Waits until the end of the current frame, after LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine; yielding it waits until it has finished.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string name;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame, stamp;
		internal bool done, stopped;
		internal Coroutine waiter;
	}

	/// <summary>Loads a file:// URL at once; error is set when the file is missing.</summary>
	public sealed class WWW
	{
		public readonly string url;
		public readonly string error;

		WWW(string url)
		{
			this.url = url;
			if (!url.StartsWith("file://") || !File.Exists(url.Substring(7)))
				error = "Couldn't open " + url;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
	}
}
