// Stand-in for Prime31's Play Game Services plug-in (PlayGameServices, GPGManager, GPGScore, GPGAchievementMetadata, GPG enums): a local player, progress kept in memory, the views it shows recorded.
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps a Play Game Services player and its progress in memory on P31Runner.Current. The calls
/// authenticate, unlockAchievement, incrementAchievement, submitScore and loadScoresForLeaderboard
/// answer on a later frame through P31Runner.Later. Except authenticate, each raises its GPGManager
/// failed event with "not signed in" unless authenticate has answered and signOut hasn't run since.
/// An achievement counts as unlocked once numberOfSteps leaves int.MaxValue: unlocking sets both
/// counts to at least 1, so 3 incremented steps give 3 of 3, and later increments change nothing.
/// The show calls only record a view name, and init and the toast settings ignore their arguments.
/// </summary>
public enum GPGToastPlacement { Top }

public enum GPGLeaderboardTimeScope { INVALID, TODAY, THIS_WEEK, ALL_TIME }

public class GPGScore
{
	public string leaderboardId;
	public string playerId;
	public string displayName;
	public string formattedScore;
	public long value;
}

public class GPGAchievementMetadata
{
	public string achievementId;
	public int completedSteps;
	/// <summary>The total is unknown here until the achievement is unlocked, so it stays int.MaxValue until then.</summary>
	public int numberOfSteps = int.MaxValue;
}

public static class PlayGameServices
{
	const string PlayerId = "local-player";
	const string NotSignedIn = "not signed in";

	public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews) { }
	public static void enableDebugLog(bool shouldEnable) { }
	public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset) { }
	public static void setAchievementToastSettings(GPGToastPlacement placement, int offset) { }
	public static void showAchievements() { P31Runner.Current.views.Add("achievements"); }
	public static void showLeaderboards() { P31Runner.Current.views.Add("leaderboards"); }
	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope) { P31Runner.Current.views.Add(leaderboardId); }

	/// <summary>Test-only: the views shown so far: "achievements", "leaderboards" or a leaderboard's id.</summary>
	public static List<string> TestShownViews
	{
		get { return P31Runner.Current.views; }
	}

	/// <summary>Signs the local player in and answers on a later frame.</summary>
	public static void authenticate()
	{
		P31Runner.Later(() =>
		{
			P31Runner.Current.gpgSignedIn = true;
			GPGManager.RaiseAuthenticationSucceeded(PlayerId);
		});
	}

	public static bool isSignedIn()
	{
		return P31Runner.Current.gpgSignedIn;
	}

	public static void signOut()
	{
		P31Runner.Current.gpgSignedIn = false;
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		P31Runner.Later(() =>
		{
			if (!P31Runner.Current.gpgSignedIn)
			{
				GPGManager.RaiseUnlockAchievementFailed(achievementId, NotSignedIn);
				return;
			}
			GPGAchievementMetadata a = Achievement(achievementId);
			bool newlyUnlocked = a.numberOfSteps == int.MaxValue;
			a.completedSteps = a.numberOfSteps = Math.Max(a.completedSteps, 1);
			GPGManager.RaiseUnlockAchievementSucceeded(achievementId, newlyUnlocked);
		});
	}

	public static void incrementAchievement(string achievementId, int numSteps)
	{
		P31Runner.Later(() =>
		{
			if (!P31Runner.Current.gpgSignedIn)
			{
				GPGManager.RaiseIncrementAchievementFailed(achievementId, NotSignedIn);
				return;
			}
			GPGAchievementMetadata a = Achievement(achievementId);
			if (a.numberOfSteps == int.MaxValue)
				a.completedSteps += numSteps;
			GPGManager.RaiseIncrementAchievementSucceeded(achievementId, false);
		});
	}

	/// <summary>The achievements this player has unlocked or incremented.</summary>
	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		return new List<GPGAchievementMetadata>(P31Runner.Current.achievements.Values);
	}

	public static void submitScore(string leaderboardId, long score)
	{
		P31Runner.Later(() =>
		{
			if (!P31Runner.Current.gpgSignedIn)
			{
				GPGManager.RaiseSubmitScoreFailed(leaderboardId, NotSignedIn);
				return;
			}
			P31Runner.Current.scores.Add(new GPGScore { leaderboardId = leaderboardId, playerId = PlayerId, displayName = PlayerId, value = score, formattedScore = score.ToString() });
			GPGManager.RaiseSubmitScoreSucceeded(leaderboardId, new Dictionary<string, object> { { "leaderboardId", leaderboardId }, { "score", score } });
		});
	}

	/// <summary>Answers with every score the local player submitted to that leaderboard.</summary>
	public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
	{
		P31Runner.Later(() =>
		{
			if (!P31Runner.Current.gpgSignedIn)
				GPGManager.RaiseLoadScoresFailed(leaderboardId, NotSignedIn);
			else
				GPGManager.RaiseLoadScoresSucceeded(P31Runner.Current.scores.FindAll(s => s.leaderboardId == leaderboardId));
		});
	}

	static GPGAchievementMetadata Achievement(string achievementId)
	{
		GPGAchievementMetadata a;
		if (!P31Runner.Current.achievements.TryGetValue(achievementId, out a))
			P31Runner.Current.achievements[achievementId] = a = new GPGAchievementMetadata { achievementId = achievementId };
		return a;
	}
}

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action<string, bool> incrementAchievementSucceededEvent;
	public static event Action<string, string> incrementAchievementFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static event Action<string, string> submitScoreFailedEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;
	public static event Action<string, string> loadScoresFailedEvent;

	internal static void RaiseAuthenticationSucceeded(string playerId) { authenticationSucceededEvent?.Invoke(playerId); }
	internal static void RaiseIncrementAchievementSucceeded(string id, bool newlyUnlocked) { incrementAchievementSucceededEvent?.Invoke(id, newlyUnlocked); }
	internal static void RaiseIncrementAchievementFailed(string id, string error) { incrementAchievementFailedEvent?.Invoke(id, error); }
	internal static void RaiseUnlockAchievementSucceeded(string id, bool newlyUnlocked) { unlockAchievementSucceededEvent?.Invoke(id, newlyUnlocked); }
	internal static void RaiseUnlockAchievementFailed(string id, string error) { unlockAchievementFailedEvent?.Invoke(id, error); }
	internal static void RaiseSubmitScoreSucceeded(string id, Dictionary<string, object> result) { submitScoreSucceededEvent?.Invoke(id, result); }
	internal static void RaiseSubmitScoreFailed(string id, string error) { submitScoreFailedEvent?.Invoke(id, error); }
	internal static void RaiseLoadScoresSucceeded(List<GPGScore> scores) { loadScoresSucceededEvent?.Invoke(scores); }
	internal static void RaiseLoadScoresFailed(string id, string error) { loadScoresFailedEvent?.Invoke(id, error); }
}
