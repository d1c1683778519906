// Stand-in for the native side of the Prime31 plug-ins: answers their calls on a later frame and holds their in-memory state.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

internal class P31Runner : MonoBehaviour
{
	static P31Runner _current;
	readonly List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();

	// Plug-in state lives on this hidden object, so EngineDriver.Reset clears it with the world.
	internal readonly List<GooglePurchase> purchases = new List<GooglePurchase>();
	internal bool gpgSignedIn;
	internal readonly Dictionary<string, GPGAchievementMetadata> achievements = new Dictionary<string, GPGAchievementMetadata>();
	internal readonly List<GPGScore> scores = new List<GPGScore>();
	internal readonly List<string[]> alerts = new List<string[]>();
	internal readonly List<string> views = new List<string>();
	internal string[] progressDialog;

	internal static P31Runner Current
	{
		get
		{
			if (_current == null)
			{
				GameObject go = new GameObject("Prime31");
				DontDestroyOnLoad(go);
				_current = go.AddComponent<P31Runner>();
			}
			return _current;
		}
	}

	/// <summary>Runs the answer in the first Update of a frame after this one.</summary>
	internal static void Later(Action answer)
	{
		Current._pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
	}

	// The world is reset (a new start of the app), so the plug-ins forget who listened to their events.
	void OnDestroy()
	{
		foreach (Type manager in new[] { typeof(GoogleIABManager), typeof(GPGManager), typeof(FacebookManager), typeof(FlurryAndroidManager), typeof(EtceteraAndroidManager) })
			foreach (FieldInfo field in manager.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(field.FieldType))
					field.SetValue(null, null);
	}

	void Update()
	{
		int frame = Time.frameCount;
		List<KeyValuePair<int, Action>> due = _pending.FindAll(p => p.Key < frame);
		_pending.RemoveAll(p => p.Key < frame);
		foreach (KeyValuePair<int, Action> p in due)
			p.Value();
	}
}
