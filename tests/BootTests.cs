/*
 * Checks booting the Init scene against a running game server. The first test expects a fresh
 * profile with no gold, an install id, loaded game settings, initialised IAPs with none bought,
 * and a request for the Menu scene. The other two tests reset the engine between two boots, which
 * keeps the state folder, and expect the install id, the gold and the music choice to come back.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start: the Init scene boots the game's managers as the host creates them.</summary>
public class BootTests : GameServerTest
{
	public BootTests()
	{
		// Boot is given server.BaseUrl, so the server must be running first;
		// GameServerTest.Dispose stops it because BaseUrl is then set.
		server.Start();
	}

	[Fact]
	public void BootGivesProfileSettingsAndUnpaidIAPsThenAsksForTheNextScene()
	{
		Boot(server);

		CastleRaidPlayerProfile profile = AppManager.Current.currentPlayerProfile;
		Assert.Equal("PROFILE#1", profile.id);
		Assert.Equal(0, profile.GoldBars);
		Assert.False(string.IsNullOrEmpty(IdManager.Current.Id));
		// Level 20 on Heroic is looked up to show that the settings loaded at boot hold difficulty
		// data.
		Assert.NotNull(CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelDifficultySettingForLevelAndDifficulty(Level.Level20, DifficultyMode.Heroic));
		Assert.True(IAPManager.Current.IsInitialized);
		Assert.DoesNotContain(IAPManager.Current.IAPs, iap => iap.isPurchased);
		Assert.Equal("Menu", EngineDriver.LastRequestedScene);
	}

	[Fact]
	public void SecondBootReadsBackTheInstallIdAndTheSavedProfile()
	{
		Boot(server);
		string installId = IdManager.Current.Id;
		// 25 gold bars are added so the second boot has a value to read back that differs from the
		// fresh profile's 0.
		AppManager.Current.currentPlayerProfile.AddGoldbars(25);

		// A new start of the program: the world is gone, the state folder stays.
		EngineDriver.Reset();
		Boot(server);

		Assert.Equal(installId, IdManager.Current.Id);
		Assert.Equal(25, AppManager.Current.currentPlayerProfile.GoldBars);
	}

	[Fact]
	public void MusicTurnedOffBeforeQuittingStaysOffAtTheNextStart()
	{
		Boot(server);
		MusicManager.Current.DisableMusic();
		// Quitting before the reset copies a real exit; the check below expects the disabled music
		// to outlast it.
		Application.Quit();

		EngineDriver.Reset();
		Boot(server);

		Assert.False(MusicManager.Current.IsMusicEnabled);
	}
}
