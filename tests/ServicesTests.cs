using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the services tests: the Init scene booted against the game server's stand-in, and a
/// restart that boots it again over the same saved state.
/// </summary>
public abstract class ServicesTest : EngineTest
{
	protected readonly GameServer server = new GameServer(Path.Combine(InitScene.ContentFolder, "GameServer", "config-patch.json"));

	protected ServicesTest()
	{
		server.Start();
		Boot(server);
	}

	public override void Dispose()
	{
		server.Stop();
		base.Dispose();
	}

	protected void Restart()
	{
		EngineDriver.Reset();
		InitScene.UseFolders(stateFolder);
		Boot(server);
	}

	protected static void RunSeconds(float seconds)
	{
		EngineDriver.RunFrames(Mathf.CeilToInt(seconds * 60f));
	}
}

public class IAPTests : ServicesTest
{
	const string Unlock = GameIAPs.UnlockAllLevels;

	PurchaseStatus Purchase()
	{
		PurchaseStatus result = null;
		IAPManager.Current.PurchaseIAP(Unlock, status => result = status);
		RunUntil(() => result != null);
		return result;
	}

	[Fact]
	public void Purchase_of_the_unlock_fails_unpaid()
	{
		Assert.True(IAPManager.Current.IsInitialized);

		PurchaseStatus status = Purchase();

		Assert.Equal(PurchaseStatusType.Failed, status.statusType);
		Assert.False(IAPManager.Current.GetIAPFromProductIdentifier(Unlock).isPurchased);
		// The store's refusal ends the purchase: the next one may start.
		Assert.Equal(PurchaseStatusType.Failed, Purchase().statusType);
	}

	[Fact]
	public void Restore_calls_back_when_the_account_holds_a_refunded_purchase()
	{
		GoogleIAB.TestAddPurchase(new GooglePurchase { productId = Unlock, purchaseState = GooglePurchase.GooglePurchaseState.Refunded });

		RestoreStatus status = null;
		IAPManager.Current.RestoreAllPurchasedIAPs(result => status = result);
		RunUntil(() => status != null);

		Assert.True(status.success);
		Assert.Empty(status.successfullyRestoredIAPIds);
	}
}

public class GameServicesTests : ServicesTest
{
	const GameServiceType Google = GameServiceType.GooglePlayGameServices;

	static GameServicesManager Services
	{
		get { return GameServicesManager.Current; }
	}

	/// <summary>The menu's start: game services set up, signed in and the first sync done.</summary>
	static void SignIn()
	{
		AppManager.Current.InitGameServices(true);
		RunUntil(() => Services.IsAuthenticated());
		RunSeconds(2f);
	}

	static GPGAchievementMetadata OnService(string achievementGameId)
	{
		string id = Services.GetAchievement(achievementGameId).GetGameServiceId(Google);
		return PlayGameServices.getAllAchievementMetadata().FirstOrDefault(a => a.achievementId == id);
	}

	[Fact]
	public void Completed_level_score_goes_to_its_leaderboard_on_the_service()
	{
		SignIn();

		AppManager.Current.currentPlayerProfile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Normal, ChallengeMode.None, false, 60f, 1234);
		Leaderboard board = Services.GetLeaderboard(GameLeaderboards.GetLeaderboardIdForLevel(Level.Level1, DifficultyMode.Normal));
		RunUntil(() => board.IsSynced(Google));

		Assert.Equal(1234f, board.GetBestScoreIfAny());
		// A lower score later is no new best and leaves the board as it is.
		AppManager.Current.currentPlayerProfile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Normal, ChallengeMode.None, false, 60f, 100);
		Assert.Equal(1234f, board.GetBestScoreIfAny());
		Assert.True(board.IsSynced(Google));
	}

	[Fact]
	public void Showing_achievements_signs_in_first()
	{
		AppManager.Current.InitGameServices(false);
		Assert.False(Services.IsAuthenticated());
		GenericGameServiceStatus shown = null;

		Services.ShowAchievements(Google, status => shown = status);
		RunUntil(() => shown != null);

		Assert.True(shown.success);
		Assert.True(Services.IsAuthenticated());
	}

	[Fact]
	public void Completed_tutorial_unlocks_its_achievement_on_the_service()
	{
		SignIn();

		GameAchievementsManager.Current.TutorialCompleted();
		RunSeconds(0.5f);

		Assert.True(Services.GetAchievement(GameAchievements.CompleteTutorial).IsSynced(Google));
		GPGAchievementMetadata unlocked = OnService(GameAchievements.CompleteTutorial);
		Assert.Equal(unlocked.numberOfSteps, unlocked.completedSteps);
	}

	[Fact]
	public void Achievement_earned_offline_is_kept_over_a_restart_and_sent_at_the_next_sign_in()
	{
		AppManager.Current.InitGameServices(false);
		GameAchievementsManager.Current.TutorialCompleted();

		Restart();
		AppManager.Current.InitGameServices(false);
		Achievement kept = Services.GetAchievement(GameAchievements.CompleteTutorial);
		Assert.True(kept.completed);
		Assert.False(kept.IsSynced(Google));

		Services.Authenticate();
		RunUntil(() => kept.IsSynced(Google));
		Assert.NotNull(OnService(GameAchievements.CompleteTutorial));
	}

	[Fact]
	public void Watched_replay_completes_its_achievement()
	{
		AppManager.Current.InitGameServices(false);

		GameAchievementsManager.Current.WatchedReplay();

		Assert.True(Services.GetAchievement(GameAchievements.WatchReplay).completed);
	}

	static void Sync()
	{
		bool done = false;
		Services.SyncAchievementsAndLeaderboards(result => done = true);
		RunUntil(() => done);
	}

	[Fact]
	public void Progress_made_offline_reaches_the_service_once_after_sign_in()
	{
		AppManager.Current.InitGameServices(false);
		string[] ids = { GameAchievements.Train500Units, GameAchievements.Train1500Units, GameAchievements.Fire100Missiles };
		foreach (string id in ids)
			Services.IncrementAchievementProgress(id);
		// The sync that a game over starts, while nobody is signed in.
		Sync();

		// Signing in starts a sync; a later one finds nothing more to send.
		Services.Authenticate();
		RunUntil(() => Services.IsAuthenticated());
		RunSeconds(2f);
		Sync();

		foreach (string id in ids)
			Assert.Equal(1, OnService(id).completedSteps);
	}

	[Fact]
	public void A_sync_asked_for_while_one_runs_is_refused()
	{
		SignIn();
		bool? first = null, second = null;

		Services.SyncAchievementsAndLeaderboards(result => first = result);
		Services.SyncAchievementsAndLeaderboards(result => second = result);
		RunUntil(() => first != null && second != null);

		Assert.True(first);
		Assert.False(second);
	}
}

public class AdsTests : ServicesTest
{
	[Fact]
	public void Without_a_received_ad_the_display_call_goes_on_at_once()
	{
		InterstitialAdsManager ads = new GameObject("Ads").AddComponent<InterstitialAdsManager>();
		ads.Initialize(new[] { AdSystem.Flurry, AdSystem.ChartBoost }, true);
		ads.FetchAdForSpace(AdSpaces.POST_GAME_INTERSTITIAL);
		RunSeconds(0.5f);
		bool resumed = false;

		Assert.False(ads.IsAdAvailableForSpace(AdSpaces.POST_GAME_INTERSTITIAL));
		ads.DisplayAdForSpace(AdSpaces.POST_GAME_INTERSTITIAL, () => resumed = true);

		Assert.True(resumed);
	}
}

public class AccountTests : ServicesTest
{
	[Fact]
	public void Facebook_login_fails_without_the_app_and_leaves_the_player_logged_out()
	{
		GameObject backend = new GameObject("Backend");
		backend.AddComponent<FacebookAuthenticationManager>();
		BribetiaManager manager = backend.AddComponent<BribetiaManager>();
		manager.Initialize(new[] { "email" }, new[] { "publish_actions" }, "friends", false);
		BribetiaHTTPError failure = null;

		manager.Login(() => Assert.Fail("logged in"), error => failure = error);
		RunUntil(() => failure != null);

		Assert.Equal("NotLoggedIn", failure.type);
		Assert.False(manager.IsLoggedIn);
	}

	[Fact]
	public void Notification_choices_are_kept_over_a_restart()
	{
		List<string> available = new List<string> { "DailyReward", "EnergyFull" };
		LocalNotificationsManager notifications = new GameObject("Notifications").AddComponent<LocalNotificationsManager>();
		notifications.Initialize(available);
		notifications.SubscribeToNotification("DailyReward");
		notifications.SubscribeToNotification("EnergyFull");
		notifications.UnsubscribeToNotification("EnergyFull");

		Restart();
		notifications = new GameObject("Notifications").AddComponent<LocalNotificationsManager>();
		notifications.Initialize(available);

		Assert.True(notifications.IsSubscribedToNotification("DailyReward"));
		Assert.False(notifications.IsSubscribedToNotification("EnergyFull"));
	}

	static BribetiaTransactionManager Transactions()
	{
		BribetiaTransactionManager transactions = new GameObject("Transactions").AddComponent<BribetiaTransactionManager>();
		transactions.Initialize(10, "player-7", "/batch", () => 0L, (data, type) => MatchScore.CreateFromHashtable(data));
		return transactions;
	}

	[Fact]
	public void Match_results_wait_over_a_restart_until_they_are_sent()
	{
		Transactions().Register(new MatchScore("castleraid2.level1.normal", 1234), TransactionType.SCORE_KEY, (ref IHashable added, ref IHashable stored, string type, out bool isNew, out bool store) => { isNew = false; store = true; return false; });

		Restart();
		List<MatchScore> waiting = Transactions().GetUnsyncedTransactionsDataObjects<MatchScore>(TransactionType.SCORE_KEY);

		Assert.Single(waiting);
		Assert.Equal("castleraid2.level1.normal", waiting[0].key);
		Assert.Equal(1234, waiting[0].score);
	}
}
