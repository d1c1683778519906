// Stand-in for Unity's UnityEngine.Application: an Android player whose scene loads and URL openings go through the engine driver.
namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return EngineDriver.InternetReachability; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath { get { return EngineDriver.DataPath; } }

		/// <summary>The load happens at the end of the frame.</summary>
		public static void LoadLevel(string name) { EngineDriver.RequestLoad(name, false); }
		public static void LoadLevelAdditive(string name) { EngineDriver.RequestLoad(name, true); }

		public static void OpenURL(string url) { EngineDriver.OpenedUrls.Add(url); }

		// Nothing is rendered, so there is no picture to write.
		public static void CaptureScreenshot(string filename, int superSize) { }

		/// <summary>Sends OnApplicationQuit, writes PlayerPrefs to disk as Unity does at quit, and sets EngineDriver.QuitRequested.</summary>
		public static void Quit() { EngineDriver.Quit(); }
	}
}
