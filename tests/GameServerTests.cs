/*
 * Boots the game against a local server object whose state each test sets (running or stopped,
 * error code, queued tracking bodies), then checks config patching and caching, error types, event
 * tracking and purchase restore. ActiveSettings and PeasantCost read the settings the game is
 * using, and units[0] is the unit whose build cost the patch changes from 5 to 4.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>The game's backend calls, answered by the game server's stand-in.</summary>
public class GameServerTests : GameServerTest
{
	static CRGameSettings ActiveSettings
	{
		get { return CRGameSettingsManager.Current.GetActiveGameSettings(); }
	}

	static int PeasantCost(CRGameSettings settings)
	{
		return settings.unitSettings.units[0].buildCost;
	}

	[Fact]
	public void ConfigPatchFromTheServerReachesTheActiveSettingsAndTheCache()
	{
		int updates = 0;
		Callback onUpdated = () => updates++;
		Messenger.AddListener(CRGameSettingsManager.GameConfigUpdated, onUpdated);
		server.Start();
		try
		{
			Boot(server);
		}
		finally
		{
			// Removed in finally so that a failing boot does not leave the listener on the static
			// Messenger for later tests.
			Messenger.RemoveListener(CRGameSettingsManager.GameConfigUpdated, onUpdated);
		}

		Assert.Equal(1, updates);
		Assert.Equal("2", ActiveSettings.configVersion);
		Assert.Equal(4, PeasantCost(ActiveSettings));
		Assert.Equal(5, PeasantCost(CRGameSettingsManager.Current.defaultGameSettings));
		// The patched config is also cached as JSON in encrypted player prefs.
		Hashtable cached = (Hashtable)MiniJSON.jsonDecode(EncryptedPlayerPrefs.GetString("CACHED_CONFIG"));
		Assert.Equal("2", cached["configVersion"]);
	}

	[Fact]
	public void WithTheServerDownTheBootUsesTheDefaultsThenTheCache()
	{
		// Server not started: the boot falls back to the defaults, version 1.
		Boot(server);
		Assert.Equal("1", ActiveSettings.configVersion);

		// A boot with the server up caches its patch; the next boot without it starts from the cache.
		server.Start();
		EngineDriver.Reset();
		Boot(server);
		// Stopped before the third boot, so version 2 can only come from the cache written by the
		// second.
		server.Stop();
		EngineDriver.Reset();
		Boot(server);

		Assert.Equal("2", ActiveSettings.configVersion);
		Assert.Equal(4, PeasantCost(ActiveSettings));
	}

	[Fact]
	public void AnErrorAnswerLeavesTheSettingsAndIsReportedAsItsType()
	{
		server.Start();
		Boot(server);
		// Set after the boot, so only the calls below see error 3.
		server.ErrorCode = 3;
		BribetiaHTTPError reported = null;

		GameBribetiaManager.Current.GetConfig((error, answer) => reported = error);
		RunUntil(() => reported != null);

		Assert.Equal(BribetiaHTTPErrorType.Signature, reported.type);
		bool? loaded = null;
		// A settings reload under the same error fails and leaves version 2 in place.
		CRGameSettingsManager.Current.LoadSettingsFromSR(done => loaded = done);
		RunUntil(() => loaded != null);
		Assert.False(loaded.Value);
		Assert.Equal("2", ActiveSettings.configVersion);
	}

	[Fact]
	public void ATrackedEventArrivesAtTheServerWithItsPayload()
	{
		server.Start();
		Boot(server);

		AppManager.Current.Track(TrackEvents.LevelSelected, new Dictionary<string, string> { { "level", "Level3" } });
		RunUntil(() => !server.Tracked.IsEmpty);

		// The body is JSON holding the event name, the install id and the payload.
		server.Tracked.TryDequeue(out string body);
		JsonElement tracked = JsonDocument.Parse(body).RootElement;
		Assert.Equal("LevelSelected", tracked.GetProperty("Event").GetString());
		Assert.Equal(IdManager.Current.Id, tracked.GetProperty("AppInstallId").GetString());
		Assert.Equal("Level3", tracked.GetProperty("Payload").GetProperty("level").GetString());
	}

	[Fact]
	public void AnOwnedPurchaseIsNotRestoredWhenTheServerRefusesItsVerification()
	{
		server.Start();
		Boot(server);
		GoogleIAB.TestAddPurchase(new GooglePurchase { productId = GameIAPs.UnlockAllLevels, purchaseState = GooglePurchase.GooglePurchaseState.Purchased, originalJson = "{}", signature = "sig" });
		RestoreStatus restored = null;

		IAPManager.Current.RestoreAllPurchasedIAPs(status => restored = status);
		RunUntil(() => restored != null);

		Assert.Empty(restored.successfullyRestoredIAPIds);
		Assert.DoesNotContain(IAPManager.Current.IAPs, iap => iap.isPurchased);
	}
}
