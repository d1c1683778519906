using UnityEngine;

/// <summary>
/// The developer alerts: warnings about setup mistakes and unfinished paths, written to the log.
/// This is not the in-game dialog (MsgBoxScreen).
/// </summary>
public static class MsgBox
{
	/// <summary>
	/// Release builds leave the alert out unless showInReleaseBuild is set.
	/// </summary>
	public static void Show(string message, bool showInReleaseBuild = false)
	{
		if (showInReleaseBuild || !IsReleaseBuild())
		{
			Debug.LogWarning("MsgBox: " + message);
		}
	}

	/// <summary>
	/// A note for developers only; release builds leave it out.
	/// </summary>
	public static void DebugShow(string message)
	{
		if (!IsReleaseBuild())
		{
			Debug.Log("MsgBox: " + message);
		}
	}

	private static bool IsReleaseBuild()
	{
		return MelneVelManager.Current != null && MelneVelManager.Current.releaseBuild;
	}
}
