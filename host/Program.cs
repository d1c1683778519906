using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. It starts the game server's stand-in, creates the Init scene
/// with the game's real classes, runs frames until the boot is done and prints what came out.
/// Usage: dotnet run --project host [-- --data FOLDER] (the folder for the saved state).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string stateFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameHost");
		int dataArg = Array.IndexOf(args, "--data");
		if (dataArg >= 0 && dataArg + 1 < args.Length)
		{
			stateFolder = args[dataArg + 1];
		}

		GameServer server = new GameServer(Path.Combine(InitScene.ContentFolder, "GameServer", "config-patch.json"));
		server.Start();
		InitScene.UseFolders(stateFolder);
		EngineDriver.SceneLoader = scene => Debug.Log("Scene loaded: " + scene + " (its objects are not created by the host)");

		InitScene.Create(server.BaseUrl);
		RunUntilBooted();
		// The host's try of the tracking path: the event goes through the game's tracker to the server.
		AppManager.Current.Track(TrackEvents.AppStart);
		RunUntilBooted();
		server.Stop();

		CastleRaidPlayerProfile profile = AppManager.Current.currentPlayerProfile;
		Console.WriteLine();
		Console.WriteLine("State folder:      " + stateFolder);
		Console.WriteLine("Device:            " + MelneVelManager.GetUsedDeviceType() + ", " + MelneVelManager.GetUsedVirtualScreenType()
			+ ", sprites " + MelneVelManager.GetUsedSpriteResolution() + ", screen height " + MelneVelManager.GetUsedScreenHeightInUnits() + " units");
		Console.WriteLine("Install id:        " + IdManager.Current.Id);
		Console.WriteLine("Profile:           " + profile.id + ", gold " + profile.GoldBars);
		Console.WriteLine("Settings version:  " + CRGameSettingsManager.Current.GetActiveGameSettings().configVersion);
		Console.WriteLine("IAP:               " + (IAPManager.Current.IsInitialized ? "initialized" : "not initialized")
			+ ", owned " + IAPManager.Current.IAPs.Count(iap => iap.isPurchased) + " of " + IAPManager.Current.IAPs.Length);
		Console.WriteLine("Tracked events:    " + server.Tracked.Count);
		foreach (string tracked in server.Tracked)
		{
			Console.WriteLine("  " + tracked);
		}
		Console.WriteLine("Scene asked for:   " + EngineDriver.LastRequestedScene);
		// The run ends as a closing app does: Unity writes PlayerPrefs to disk at quit.
		Application.Quit();
		return 0;
	}

	/// <summary>Runs frames (a second of game time at least) until the scene after Init was asked
	/// for and every HTTP request has its answer, then a few more so that the answers are handled;
	/// ten seconds at most.</summary>
	public static void RunUntilBooted()
	{
		DateTime giveUp = DateTime.Now.AddSeconds(10);
		int frames = 0;
		int settled = 0;
		while (settled < 5 && DateTime.Now < giveUp)
		{
			EngineDriver.Frame();
			frames++;
			bool busy = frames < 60 || EngineDriver.LastRequestedScene == null || HTTP.Request.Unfinished > 0;
			settled = busy ? 0 : settled + 1;
			Thread.Sleep(busy ? 5 : 0);
		}
	}
}
