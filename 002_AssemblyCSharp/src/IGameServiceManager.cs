/*
 * Contract for a platform game service: initialize and authenticate, show achievements,
 * leaderboards or a default view, report achievement progress and scores, and fetch achievement or
 * leaderboard info. Each operation reports through a status callback instead of returning a value;
 * only IsAuthenticated and GameService answer directly.
 */
using System;


public interface IGameServiceManager
{
	event Action<IGameServiceManager> Authenticated;						// service will broadcast this when it has been authenticated or has otherwise emerged from its authentication state

	void Initialize( bool authenticate, Action<GenericGameServiceStatus> initializeCallback );
	void AuthenticateIfNotAlready( Action<GenericGameServiceStatus> authenticateCallback );
	void ShowAchievements( Action<GenericGameServiceStatus> showAchievementsCallback );
	/// <summary>
	/// The callback defaults to null, so callers may omit it; the next overload adds a leaderboard
	/// ID.
	/// </summary>
	void ShowLeaderboards( GameServicesTimeScope timeScope, Action<GenericGameServiceStatus> showLeaderboardsCallback = null );
	void ShowLeaderboards( GameServicesTimeScope timeScope, string leaderboardgameServiceId, Action<GenericGameServiceStatus> showLeaderboardsCallback = null );
	void ShowDefaultView( Action<GenericGameServiceStatus> showDefaultViewCallback );
	/// <summary>
	/// Takes completed, incremented and maximum step counts together in a single call.
	/// </summary>
	void ReportAchievementProgress( string achievementGameServiceId, int completedSteps, int incrementedSteps, int maxSteps, Action<GenericGameServiceStatus> reportAchievementCallback );
	void ReportScore( float score, string leaderboardGameServiceId, Action<GenericGameServiceStatus> reportScoreCallback );
	void GetAchievementGameServiceInfo( Action<GetAchievementGameServiceInfoStatus> getAchievementGameServiceInfoCallback );
	void GetLeaderboardGameServiceInfo( string leaderboardGameServiceId, Action<GetLeaderboardGameServiceInfoStatus> getLeaderboardGameServiceInfoCallback );
	GameServiceType GameService { get; }
	bool IsAuthenticated();
}
