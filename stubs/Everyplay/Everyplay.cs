// Stand-in for the Everyplay replay plug-in: not supported on this device, so nothing is ever recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Everyplay
{
	public static readonly Everyplay SharedInstance = new Everyplay();

	public event Action WasClosed;
	public event Action<string> ThumbnailReadyAtFilePath;

	/// <summary>
	/// Fixed to false here, while the real plug-in reports whether the device can record.
	/// </summary>
	public bool IsSupported() { return false; }
	public bool IsRecording() { return false; }
	public bool IsPaused() { return false; }
	public void StartRecording() { }
	public void StopRecording() { }
	public void PauseRecording() { }
	public void ResumeRecording() { }
	public void PlayLastRecording() { }
	public void Show() { }
	public void ShowSharingModal() { }
	public void SetMetadata(Dictionary<string, object> metadata) { }

	public void LoadThumbnailFromFilePath(string filePath, Action<Texture2D> success, Action<string> failure)
	{
		failure("Everyplay is not supported");
	}
}
