/*
 * ServicesTest boots the Init scene against the running server in its constructor, so each derived
 * test starts with the backend session logged in and the services set up; Restart resets the
 * engine, hands Init the same stateFolder and boots again, which is how tests check what survives
 * a relaunch. The test classes cover purchases, game services sync, ads, the backend account,
 * transactions and notifications, the review prompt, the expansion-file boot scene, the debug
 * screens and match statistics. ExpansionFileTests and ServicesDebugScreenTests derive from
 * EngineTest and MatchStatsTests from GameTest, so they run without that boot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the services tests: the Init scene booted against the game server's stand-in, and a
/// restart that boots it again over the same saved state.
/// </summary>
public abstract class ServicesTest : GameServerTest
{
	protected ServicesTest()
	{
		// Started before Boot, so the boot gets its config from the server.
		server.Start();
		Boot(server);
	}

	protected void Restart()
	{
		// After the engine reset, UseFolders hands Init this test's stateFolder again, so what was
		// saved before the restart is what the new boot reads.
		EngineDriver.Reset();
		InitScene.UseFolders(stateFolder);
		Boot(server);
	}

	protected static void RunSeconds(float seconds)
	{
		// Sixty frames a second, rounded up: 0.5 s is 30 frames, 2 s is 120, and 0.01 s is still
		// one frame.
		EngineDriver.RunFrames(Mathf.CeilToInt(seconds * 60f));
	}
}

public class IAPTests : ServicesTest
{
	const string Unlock = GameIAPs.UnlockAllLevels;

	/// <summary>
	/// Buys the unlock and runs frames until the store's callback has delivered a status.
	/// </summary>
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
		// A failed purchase leaves the product locked.
		Assert.False(IAPManager.Current.GetIAPFromProductIdentifier(Unlock).isPurchased);
		// The store's refusal ends the purchase: the next one may start.
		Assert.Equal(PurchaseStatusType.Failed, Purchase().statusType);
	}

	[Fact]
	public void Restore_calls_back_when_the_account_holds_a_refunded_purchase()
	{
		// The account holds the unlock only as refunded, so there is nothing to restore.
		GoogleIAB.TestAddPurchase(new GooglePurchase { productId = Unlock, purchaseState = GooglePurchase.GooglePurchaseState.Refunded });

		RestoreStatus status = null;
		IAPManager.Current.RestoreAllPurchasedIAPs(result => status = result);
		RunUntil(() => status != null);

		// The restore still reports success and calls back, with an empty list.
		Assert.True(status.success);
		Assert.Empty(status.successfullyRestoredIAPIds);
	}

	[Fact]
	public void Lock_shows_its_locked_parts_and_the_products_name()
	{
		GameObject widget = new GameObject("Lock");
		// Inactive until every field is set, so the lock first runs with them filled in.
		widget.SetActive(false);
		IAPLock iapLock = widget.AddComponent<IAPLock>();
		PackedSprite chain = new GameObject("Chain").AddComponent<PackedSprite>();
		PackedSprite open = new GameObject("Open").AddComponent<PackedSprite>();
		UIActionBtn buy = new GameObject("Buy").AddComponent<UIActionBtn>();
		UIActionBtn play = new GameObject("Play").AddComponent<UIActionBtn>();
		SpriteText name = new GameObject("Name").AddComponent<SpriteText>();
		iapLock.visibleSpritesWhenLocked = new[] { chain };
		iapLock.visibleSpritesWhenUnlocked = new[] { open };
		iapLock.visibleButtonsWhenLocked = new[] { buy };
		iapLock.visibleButtonsWhenUnlocked = new[] { play };
		iapLock.visibleSpriteTextsWhenLocked = iapLock.visibleSpriteTextsWhenUnlocked = new SpriteText[0];
		// Two labels get the product's data; only the name label is checked below.
		iapLock.iapLabelsToUpdate = new[] { name, new GameObject("Price").AddComponent<SpriteText>() };
		iapLock.iapProductId = Unlock;
		widget.SetActive(true);
		// One frame lets the lock read the product's state and update its parts.
		EngineDriver.Frame();

		Assert.True(iapLock.IsLocked);
		// Parts for the locked state are shown with alpha 1 and those for the unlocked state
		// hidden with alpha 0.
		Assert.Equal(1f, chain.color.a);
		Assert.Equal(0f, open.color.a);
		Assert.True(buy.controlIsEnabled);
		Assert.False(play.controlIsEnabled);
		// The disabled unlocked-state button is also moved to a local y of -10.
		Assert.Equal(-10f, play.transform.localPosition.y);
		Assert.Equal(IAPManager.Current.GetIAPFromProductIdentifier(Unlock).displayName, name.Text);
	}
}

public class GameServicesTests : ServicesTest
{
	/// <summary>
	/// Every sync and achievement check below is made against this one service.
	/// </summary>
	const GameServiceType Google = GameServiceType.GooglePlayGameServices;

	static GameServicesManager Services
	{
		get { return GameServicesManager.Current; }
	}

	/// <summary>The menu's start: game services set up, signed in and the first sync done.</summary>
	static void SignIn()
	{
		// true signs in as well; InitGameServices(false) in the other tests leaves the player
		// signed out.
		AppManager.Current.InitGameServices(true);
		RunUntil(() => Services.IsAuthenticated());
		RunSeconds(2f);
	}

	static GPGAchievementMetadata OnService(string achievementGameId)
	{
		// Maps the game's achievement id to the service's id and returns the service's metadata
		// for it, or null when the service has none.
		string id = Services.GetAchievement(achievementGameId).GetGameServiceId(Google);
		return PlayGameServices.getAllAchievementMetadata().FirstOrDefault(a => a.achievementId == id);
	}

	[Fact]
	public void Completed_level_score_goes_to_its_leaderboard_on_the_service()
	{
		SignIn();

		AppManager.Current.currentPlayerProfile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Normal, ChallengeMode.None, false, 60f, 1234);
		Leaderboard board = Services.GetLeaderboard(GameLeaderboards.GetLeaderboardIdForLevel(Level.Level1, DifficultyMode.Normal));
		// Waits until the score has been uploaded to the service.
		RunUntil(() => board.IsSynced(Google));

		Assert.Equal(1234f, board.GetBestScoreIfAny());
		// A lower score later is no new best and leaves the board as it is.
		AppManager.Current.currentPlayerProfile.RegisterCompletedLevel(Level.Level1, DifficultyMode.Normal, ChallengeMode.None, false, 60f, 100);
		Assert.Equal(1234f, board.GetBestScoreIfAny());
		// Still synced straight after the lower score, without a frame run: it left nothing to
		// send.
		Assert.True(board.IsSynced(Google));
	}

	[Fact]
	public void Showing_achievements_signs_in_first()
	{
		AppManager.Current.InitGameServices(false);
		Assert.False(Services.IsAuthenticated());
		GenericGameServiceStatus shown = null;

		// Showing needs a signed-in player, so the call signs in first and reports success after
		// that.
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
		// Half a second of frames for the unlock to reach the service.
		RunSeconds(0.5f);

		Assert.True(Services.GetAchievement(GameAchievements.CompleteTutorial).IsSynced(Google));
		GPGAchievementMetadata unlocked = OnService(GameAchievements.CompleteTutorial);
		// Every step completed: unlocked in full.
		Assert.Equal(unlocked.numberOfSteps, unlocked.completedSteps);
	}

	[Fact]
	public void Achievement_earned_offline_is_kept_over_a_restart_and_sent_at_the_next_sign_in()
	{
		AppManager.Current.InitGameServices(false);
		// Earned while signed out, so it is only held locally.
		GameAchievementsManager.Current.TutorialCompleted();

		Restart();
		// The restart dropped the services, so they are set up again, still signed out.
		AppManager.Current.InitGameServices(false);
		Achievement kept = Services.GetAchievement(GameAchievements.CompleteTutorial);
		Assert.True(kept.completed);
		Assert.False(kept.IsSynced(Google));

		// Signing in sends the achievement kept from before the restart.
		Services.Authenticate();
		RunUntil(() => kept.IsSynced(Google));
		Assert.NotNull(OnService(GameAchievements.CompleteTutorial));
	}

	[Fact]
	public void Watched_replay_completes_its_achievement()
	{
		AppManager.Current.InitGameServices(false);

		// No sign-in needed: completion is local state.
		GameAchievementsManager.Current.WatchedReplay();

		Assert.True(Services.GetAchievement(GameAchievements.WatchReplay).completed);
	}

	static void Sync()
	{
		bool done = false;
		// Waits for the callback whatever its result.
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
		// Lets the sync started by sign-in finish before asking for another.
		RunSeconds(2f);
		Sync();

		// One step each: the offline progress was sent once, neither lost nor sent again by the
		// second sync.
		foreach (string id in ids)
			Assert.Equal(1, OnService(id).completedSteps);
	}

	[Fact]
	public void A_sync_asked_for_while_one_runs_is_refused()
	{
		SignIn();
		bool? first = null, second = null;

		// Both asked for in the same frame, so the first is still running when the second arrives.
		Services.SyncAchievementsAndLeaderboards(result => first = result);
		Services.SyncAchievementsAndLeaderboards(result => second = result);
		RunUntil(() => first != null && second != null);

		Assert.True(first);
		// The first completes with true; the second is refused with false.
		Assert.False(second);
	}
}

public class AdsTests : ServicesTest
{
	[Fact]
	public void Without_a_received_ad_the_display_call_goes_on_at_once()
	{
		InterstitialAdsManager ads = new GameObject("Ads").AddComponent<InterstitialAdsManager>();
		// Two ad systems; the post-game space is fetched, then half a second passes without an ad
		// received.
		ads.Initialize(new[] { AdSystem.Flurry, AdSystem.ChartBoost }, true);
		ads.FetchAdForSpace(AdSpaces.POST_GAME_INTERSTITIAL);
		RunSeconds(0.5f);
		bool resumed = false;

		Assert.False(ads.IsAdAvailableForSpace(AdSpaces.POST_GAME_INTERSTITIAL));
		// With nothing to show, the continuation runs inside the call: resumed is true without a
		// frame run.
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

		// The success callback fails the test; only the error path may run.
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
		// Both subscribed, then EnergyFull dropped, so only DailyReward should remain.
		notifications.SubscribeToNotification("DailyReward");
		notifications.SubscribeToNotification("EnergyFull");
		notifications.UnsubscribeToNotification("EnergyFull");

		Restart();
		// A new manager after the restart has to read the choices back from the saved state.
		notifications = new GameObject("Notifications").AddComponent<LocalNotificationsManager>();
		notifications.Initialize(available);

		Assert.True(notifications.IsSubscribedToNotification("DailyReward"));
		Assert.False(notifications.IsSubscribedToNotification("EnergyFull"));
	}

	static BribetiaTransactionManager Transactions(int batchSize = 10, long lastSyncTime = 0L)
	{
		BribetiaTransactionManager transactions = new GameObject("Transactions").AddComponent<BribetiaTransactionManager>();
		// Batch size, player id, the batch endpoint path, the source of the last sync time and a
		// decoder that turns each stored hashtable back into a MatchScore.
		transactions.Initialize(batchSize, "player-7", "/batch", () => lastSyncTime, (data, type) => MatchScore.CreateFromHashtable(data));
		return transactions;
	}

	/// <summary>
	/// Merge callback for every register: it marks the item as not new and asks for it to be
	/// stored, returning false.
	/// </summary>
	static bool Keep(ref IHashable added, ref IHashable stored, string type, out bool isNew, out bool store)
	{
		isNew = false;
		store = true;
		return false;
	}

	/// <summary>
	/// Asks for the config and runs frames until the callback, returning the error it reported.
	/// </summary>
	static BribetiaHTTPError Config()
	{
		bool done = false;
		BribetiaHTTPError error = null;
		GameBribetiaManager.Current.GetConfig((e, o) => { error = e; done = true; });
		RunUntil(() => done);
		return error;
	}

	[Fact]
	public void Match_results_wait_over_a_restart_until_they_are_sent()
	{
		Transactions().Register(new MatchScore("castleraid2.level1.normal", 1234), TransactionType.SCORE_KEY, Keep);

		Restart();
		// A new manager reads the unsent score back through the decoder given in Transactions.
		List<MatchScore> waiting = Transactions().GetUnsyncedTransactionsDataObjects<MatchScore>(TransactionType.SCORE_KEY);

		Assert.Single(waiting);
		Assert.Equal("castleraid2.level1.normal", waiting[0].key);
		Assert.Equal(1234, waiting[0].score);
	}

	[Fact]
	public void Match_results_go_to_the_server_in_batches_of_the_set_size()
	{
		// Batch size 2 for three scores gives two batches: levels 1 and 2, then level 3.
		BribetiaTransactionManager transactions = Transactions(2, long.MaxValue);
		// Scores 100, 200 and 300 for levels 1 to 3.
		foreach (int level in new[] { 1, 2, 3 })
			transactions.Register(new MatchScore("castleraid2.level" + level + ".normal", level * 100), TransactionType.SCORE_KEY, Keep);
		int batches = 0;
		Callback onSynced = () => batches++;
		// Counts BatchSyncedMessage broadcasts, one per batch sent.
		Messenger.AddListener(BribetiaTransactionManager.BatchSyncedMessage, onSynced);
		try
		{
			// The manager sends what waits every 5 seconds.
			RunSeconds(5f);
			RunUntil(() => batches == 1);
			// After the first batch one score is still waiting.
			Assert.Single(transactions.GetUnsyncedTransactionsDataObjects<MatchScore>(TransactionType.SCORE_KEY));
			RunSeconds(5f);
			RunUntil(() => batches == 2);
		}
		finally
		{
			Messenger.RemoveListener(BribetiaTransactionManager.BatchSyncedMessage, onSynced);
		}

		Assert.Empty(transactions.GetUnsyncedTransactionsDataObjects<MatchScore>(TransactionType.SCORE_KEY));
		// Only the batch posts, in the order sent: level 2 goes with level 1 in the first, level 3
		// alone in the second.
		string[] sent = server.Requests.Where(r => r.StartsWith("POST /batch")).ToArray();
		Assert.Equal(2, sent.Length);
		Assert.Contains("castleraid2.level2.normal", sent[0]);
		Assert.Contains("castleraid2.level3.normal", sent[1]);
	}

	[Fact]
	public void Device_token_reaches_the_server_once_the_cached_login_is_back()
	{
		// A cached login token is in place before the backend objects exist.
		EncryptedPlayerPrefs.SetString(BribetiaManager.CACHED_AUTHENTICATION_TOKEN_KEY, "token-1");
		GameObject backend = new GameObject("Backend");
		backend.AddComponent<FacebookAuthenticationManager>();
		BribetiaManager manager = backend.AddComponent<BribetiaManager>();
		backend.AddComponent<BribetiaPushNotificationsManager>();
		// The native plug-in hands the device token over by message.
		backend.SendMessage("OnRemoteRegistrationDidSucceed", "device-7", SendMessageOptions.RequireReceiver);

		// Initialize logs in from the cached token; only after that does the device token go to
		// the server.
		manager.Initialize(new[] { "email" }, new[] { "publish_actions" }, "friends", false);
		RunUntil(() => server.Requests.Any(r => r.StartsWith("POST /devicetokens")));

		Assert.True(manager.IsLoggedIn);
		Assert.Contains("device-7", server.Requests.First(r => r.StartsWith("POST /devicetokens")));
	}

	[Fact]
	public void Signed_answers_keep_the_session_and_a_not_logged_in_answer_ends_it()
	{
		BribetiaAuthManager session = BribetiaAuthManager.Current;
		// The constructor's boot left the session logged in and connected.
		Assert.True(session.IsLoggedIn);
		Assert.True(session.IsConnected);
		bool loggedOut = false;
		Callback onLoggedOut = () => loggedOut = true;
		Messenger.AddListener("NotifyLoggedOut", onLoggedOut);
		// With ErrorCode 1 every answer is a not-logged-in error.
		server.ErrorCode = 1;
		try
		{
			Assert.Equal("NotLoggedIn", Config().type);
		}
		finally
		{
			Messenger.RemoveListener("NotifyLoggedOut", onLoggedOut);
		}

		// That answer ends the session and broadcasts NotifyLoggedOut.
		Assert.False(session.IsLoggedIn);
		Assert.True(loggedOut);
	}

	[Fact]
	public void An_answer_signed_with_another_secret_is_refused()
	{
		// The server signs its answers with a different secret, so the client rejects them with
		// this message.
		server.Secret = "someone else";

		Assert.Equal("bad or no signature from bribetia", Config().message);
	}

	[Fact]
	public void Offline_requests_fail_at_once_without_reaching_the_server()
	{
		// Request count before going offline, to show that nothing is sent.
		int before = server.Requests.Count;
		EngineDriver.InternetReachability = NetworkReachability.NotReachable;

		Assert.Equal(BribetiaHTTPError.Type.InternetNotReachable, Config().type);
		Assert.False(BribetiaAuthManager.Current.IsConnected);
		Assert.Equal(before, server.Requests.Count);
	}

	[Fact]
	public void Undecodable_config_answer_is_reported_as_a_failed_reload()
	{
		// A patch file that is not valid JSON, served as the config.
		string bad = Path.Combine(stateFolder, "bad-config.json");
		File.WriteAllText(bad, "{ not json");
		server.PatchFilePath = bad;
		bool? reloaded = null;

		CRGameSettingsManager.Current.LoadSettingsFromSR(ok => reloaded = ok);
		RunUntil(() => reloaded != null);

		Assert.False(reloaded);
		// The failed reload keeps the version from the boot.
		Assert.Equal("2", CRGameSettingsManager.Current.GetActiveGameSettings().configVersion);
	}
}

public class ReviewTests : ServicesTest
{
	[Fact]
	public void Review_prompt_opens_the_store_page_or_stops_asking_for_good()
	{
		AskForReview review = AppManager.Current.askForReview;
		// Asks on the first try.
		review.askAfterNumberOfTimes = 1;
		review.androidPackageId = "com.example.game";

		Assert.True(AppManager.Current.TryToShowAskForReview());
		// The alert's entries after the first two are its buttons.
		Assert.Equal(new[] { "Yes, rate it!", "Don't ask again" }, EtceteraAndroid.TestAlerts.Last().Skip(2));
		EtceteraAndroid.TestPressAlertButton("Yes, rate it!");
		// Yes opens the store page for the package id.
		Assert.Contains("https://play.google.com/store/apps/details?id=com.example.game&reviewId=0", EngineDriver.OpenedUrls);

		// The refusal is saved, so after the restart the try count no longer matters.
		EtceteraAndroid.TestPressAlertButton("Don't ask again");
		Restart();
		// One try is counted already: without the choice the second try would ask.
		AppManager.Current.askForReview.askAfterNumberOfTimes = 2;
		Assert.False(AppManager.Current.TryToShowAskForReview());
	}
}

public class ExpansionFileTests : EngineTest
{
	[Fact]
	public void Boot_scene_finds_the_expansion_file_and_loads_Init()
	{
		GameObject scene = new GameObject("OBB Downloader");
		// Inactive until every field is set, as with the other scene objects here.
		scene.SetActive(false);
		OBBDownloader downloader = scene.AddComponent<OBBDownloader>();
		downloader.obbScreen = new GameObject("Screen");
		downloader.obbText = new GameObject("Text");
		downloader.obbStorageNotAvailableText = new GameObject("No Storage");
		downloader.obbLoadingText = new GameObject("Loading");
		downloader.downloadOBBButton = new GameObject("Download").AddComponent<UIButton>();
		downloader.mediumTexture = new Texture2D(4, 4);
		downloader.material = new Material((Shader)null);
		downloader.sprites = new SpriteRoot[0];
		scene.SetActive(true);

		// One frame: the downloader hides its screen, gives the material its medium texture and
		// loads Init.
		EngineDriver.Frame();

		Assert.False(downloader.obbScreen.activeSelf);
		Assert.Same(downloader.mediumTexture, downloader.material.mainTexture);
		Assert.Equal("Init", Application.loadedLevelName);
	}
}

/// <summary>The services' debug screens, each in a scene of its own, pressed through their OnGUI.</summary>
public class ServicesDebugScreenTests : EngineTest
{
	[Fact]
	public void IAP_testing_test_buy_ends_unpaid()
	{
		IAPTesting screen = new GameObject("IAP Testing").AddComponent<IAPTesting>();
		screen.iapManager = new GameObject("IAP Manager").AddComponent<IAPManager>();
		RunUntil(() => screen.iapManager.IsInitialized);

		// The label must match the button's text exactly, newlines included.
		EngineDriver.ClickGui("\nTEST BUY\n");
		// The screen's private log is read by reflection until the purchase result appears in it.
		FieldInfo log = typeof(IAPTesting).GetField("_logText", BindingFlags.Instance | BindingFlags.NonPublic);
		RunUntil(() => ((string)log.GetValue(screen)).Contains("Success: False"));

		Assert.False(screen.iapManager.GetIAPFromProductIdentifier(GameIAPs.UnlockAllLevels).isPurchased);
	}

	[Fact]
	public void Game_services_testing_shows_the_achievements()
	{
		new GameObject("Game Services Testing").AddComponent<GameServicesTesting>();
		EngineDriver.Frame();

		EngineDriver.ClickGui("\n\n\nShow Achievements\n\n\n");
		EngineDriver.Frame();

		// The button opened the achievements view.
		Assert.Equal(new[] { "achievements" }, PlayGameServices.TestShownViews);
	}
}

public class MatchStatsTests : GameTest
{
	[Fact]
	public void Trained_units_and_kills_count_for_their_side()
	{
		Match();
		StatsManager stats = new GameObject("StatsManager").AddComponent<StatsManager>();
		stats.Initialize();
		new GameObject("RegisterStatManager").AddComponent<RegisterStatManager>();

		// Right builds a peasant and two footmen, left an archer.
		List<LivingUnit> blue = Spawn(right, new Vector3(3f, 0f, 1f), UnitType.Peasant, UnitType.Footman, UnitType.Footman);
		List<LivingUnit> red = Spawn(left, new Vector3(-3f, 0f, 1f), UnitType.Archer);
		// The archer dies to blue[1], a right-side footman.
		red[0].Damage(10000f, 0f, false, blue[1], null);
		// One frame for the builds and the death to be counted.
		EngineDriver.Frame();

		Assert.Equal(1, stats.GetStatIntValue(GameStats.PeasantsBuilt, -1, "Right"));
		Assert.Equal(2, stats.GetStatIntValue(GameStats.FootmenBuilt, -1, "Right"));
		Assert.Equal(1, stats.GetStatIntValue(GameStats.ArchersBuilt, -1, "Left"));
		// The one kill counts for the killer's side, Right; Left has none.
		Assert.Equal(1, stats.GetStatIntValue(GameStats.UnitsKilled, -1, "Right"));
		Assert.Equal(0, stats.GetStatIntValue(GameStats.UnitsKilled, -1, "Left"));
	}
}
