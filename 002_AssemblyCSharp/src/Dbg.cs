using UnityEngine;

/// <summary>
/// Debug log that release builds leave out.
/// </summary>
public static class Dbg
{
	public static void Log(string message)
	{
		if (MelneVelManager.Current == null || !MelneVelManager.Current.releaseBuild)
		{
			Debug.Log(message);
		}
	}
}
