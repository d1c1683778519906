// Stand-in for Unity's UnityEngine device side: Input, KeyCode, Screen, SystemInfo and platform enums.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	// Unity's numbering, since scenes store these as numbers.
	public enum KeyCode
	{
		None = 0, Escape = 27, A = 97, B = 98, C = 99, D = 100, H = 104, J = 106, K = 107, O = 111, S = 115, X = 120, Z = 122,
		Keypad8 = 264, Keypad9 = 265
	}

	public enum RuntimePlatform { OSXEditor = 0, IPhonePlayer = 8, Android = 11 }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { English = 10 }

	/// <summary>The input state of the current frame; tests and the host set it (and clear the
	/// down/up sets after the frame that should see them).</summary>
	public static class Input
	{
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		public static readonly HashSet<int> mouseButtonsDown = new HashSet<int>(), mouseButtonsUp = new HashSet<int>();
		public static Vector3 mousePosition;
		public static int touchCount;

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return mouseButtonsDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return mouseButtonsUp.Contains(button); }

		internal static void ResetState()
		{
			keysDown.Clear(); keysUp.Clear();
			mouseButtonsDown.Clear(); mouseButtonsUp.Clear();
			mousePosition = Vector3.zero;
			touchCount = 0;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant(); }
		}
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string operatingSystem { get { return "Android OS (stand-in on " + Environment.OSVersion + ")"; } }
	}
}
