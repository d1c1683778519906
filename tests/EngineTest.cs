using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine world and a state folder of the test's own, both cleared
/// afterwards.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly string stateFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		EngineDriver.Reset();
		EngineDriver.SceneLoader = null;
		InitScene.UseFolders(stateFolder);
	}

	public virtual void Dispose()
	{
		EngineDriver.Reset();
		MelneVelManager.loadedFromScene = string.Empty;
		Directory.Delete(stateFolder, true);
	}

	/// <summary>Boots the Init scene as the host does, against the given backend address.</summary>
	protected static GameObject Boot(GameServer server)
	{
		GameObject root = InitScene.Create(server.BaseUrl);
		Program.RunUntilBooted();
		return root;
	}

	/// <summary>Runs frames, letting background work (HTTP) finish, until the condition holds.</summary>
	protected static void RunUntil(Func<bool> condition)
	{
		DateTime giveUp = DateTime.Now.AddSeconds(10);
		while (!condition() && DateTime.Now < giveUp)
		{
			EngineDriver.Frame();
			System.Threading.Thread.Sleep(5);
		}
		Assert.True(condition(), "condition not reached");
	}
}

/// <summary>
/// Base of the tests that reach the game's backend: the game server's stand-in serving its shipped
/// config patch, stopped afterwards if it was started.
/// </summary>
public abstract class GameServerTest : EngineTest
{
	protected GameServer server = NewServer();

	protected static GameServer NewServer()
	{
		return new GameServer(Path.Combine(InitScene.ContentFolder, "GameServer", "config-patch.json"));
	}

	public override void Dispose()
	{
		if (server.BaseUrl != null)
		{
			server.Stop();
		}
		base.Dispose();
	}
}
