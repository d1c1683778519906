// Stand-in for the Google Play expansion-file (OBB) downloader: the expansion folder sits in the app's data folder and the game's data ships with it.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		return Path.Combine(Application.persistentDataPath, "obb");
	}

	/// <summary>The main expansion file inside expansionFilePath; this build needs no download, so it is always there.</summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return Path.Combine(expansionFilePath, "main.obb");
	}

	public static void FetchOBB() { }
}
