/*
 * Adapts Google Play Game Services, through Prime31's PlayGameServices calls and GPGManager
 * events, to IGameServiceManager, and reports each outcome to a caller-supplied callback as a
 * status object. Initialize should run first: it sets toast settings, subscribes the long-lived
 * handler that raises Authenticated, and can start sign-in. Each asynchronous operation follows
 * one pattern: a pair of lambdas is subscribed to the plugin's static success and failure events,
 * the plugin call is made, and whichever lambda fires first unsubscribes both and invokes the
 * callback once. The show calls and the achievement metadata read answer synchronously. Two flags
 * hold the shared state: whether Initialize ran and whether a sign-in has succeeded.
 */
using System;
using Prime31;
using System.Collections.Generic;

public class GoogleGameServiceManager : IGameServiceManager
{
	/// <summary>
	/// Set by the first Initialize call; every later call only reports AlreadyInitialized.
	/// </summary>
	bool _initialized = false;
	/// <summary>
	/// Becomes true only in the one-shot success handler of InitializeOrAuthenticate; while false,
	/// each attempt calls PlayGameServices.init again before authenticating.
	/// </summary>
	bool _playGameServicesInitialized =false;
	/// <summary>
	/// Passed to PlayGameServices.init on each attempt made before the first successful sign-in.
	/// </summary>
	string _clientId = string.Empty;

	public GoogleGameServiceManager (string clientId)
	{
		_clientId = clientId;
	}

	#region IGameServiceManager implementation

	public event Action<IGameServiceManager> Authenticated;

	/// <summary>
	/// The callback always receives Success and no plugin view is opened; non-release builds also
	/// show a message box first.
	/// </summary>
	public void ShowDefaultView (Action<GenericGameServiceStatus> showDefaultViewCallback)
	{
		if(!MelneVelManager.Current.releaseBuild)
		{
			MsgBox.Show("Implement so we can show a view with both leaderboards or achievement on Android",true);
		}
		showDefaultViewCallback(new GenericGameServiceStatus("Show default view",GenericGameServiceStatusType.Success, string.Empty, string.Empty));
	}


	/// <summary>
	/// When already signed in, the callback gets Success with "Already authenticated" at once;
	/// otherwise the result arrives later from the plugin's events.
	/// </summary>
	public void AuthenticateIfNotAlready (Action<GenericGameServiceStatus> authenticateCallback)
	{
		if(IsAuthenticated()==true)
		{
			authenticateCallback(new GenericGameServiceStatus("Authenticating (if not already)",GenericGameServiceStatusType.Success, "Already authenticated", string.Empty));
		}
		else
		{
			InitializeOrAuthenticate(authenticateCallback);
		}
	}

	/// <summary>
	/// Subscribed once, in Initialize, and kept for the object's lifetime. It raises Authenticated
	/// on every successful sign-in, including ones started by the failure retry, apart from the
	/// one-shot handlers.
	/// </summary>
	void authenticationSucceededEvent (string arg)
	{
		if(Authenticated!=null)
		{
			Authenticated(this);
		}
	}

	/// <summary>
	/// The callback is either invoked before this returns, when authenticate is false or on a
	/// repeat call, or later, when the plugin reports the sign-in result.
	/// </summary>
	public void Initialize (bool authenticate, Action<GenericGameServiceStatus> initializeCallback)
	{
		if(!_initialized)
		{
			_initialized = true;

			PlayGameServices.setWelcomeBackToastSettings(default(GPGToastPlacement), 0);
			PlayGameServices.setAchievementToastSettings(default(GPGToastPlacement), 0);


			// The _initialized guard keeps this from being added twice, which would raise
			// Authenticated twice per sign-in.
			GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;

			if(authenticate==true)
			{
				InitializeOrAuthenticate(initializeCallback);
			}
			else
			{
				initializeCallback(new GenericGameServiceStatus("Initialize",GenericGameServiceStatusType.Success,string.Empty, string.Empty));
			}
		}
		else
		{
			initializeCallback(new GenericGameServiceStatus("Initialize",GenericGameServiceStatusType.AlreadyInitialized,string.Empty, string.Empty));
		}
	}

	/// <summary>
	/// The operation name is captured by the lambdas when they are created. A call made before any
	/// successful sign-in reports "Initializing"; a later call reports "Authenticating (if not
	/// already)".
	/// </summary>
	void InitializeOrAuthenticate (Action<GenericGameServiceStatus> authenticateCallback)
	{
		// Both locals are declared before either lambda is assigned, so each lambda can
		// unsubscribe itself and its partner.
		Action<string> authenticationSucceededEvent = null;
		Action<string> authenticationFailedEvent = null;

		string genericGameServiceStatusOperationName = "Initializing";

		if(_playGameServicesInitialized == true)
		{
			genericGameServiceStatusOperationName = "Authenticating (if not already)";
		}

		authenticationSucceededEvent = (arg) => 
		{
			GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
			GPGManager.authenticationFailedEvent -= authenticationFailedEvent;

			_DebugLog("======== AUTHENTICATION SUCEEDED ======== ");
			_playGameServicesInitialized = true;
			authenticateCallback(new GenericGameServiceStatus(genericGameServiceStatusOperationName,GenericGameServiceStatusType.Success,arg, string.Empty));
		};

		authenticationFailedEvent = (arg) => 
		{
			GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
			GPGManager.authenticationFailedEvent -= authenticationFailedEvent;

			_DebugLog("======== AUTHENTICATION FAILED ======== ");
			authenticateCallback(new GenericGameServiceStatus(genericGameServiceStatusOperationName,GenericGameServiceStatusType.Failed,arg, string.Empty));
			// Both one-shot handlers are already removed, so this retry's result reaches no
			// callback from this call. A success still raises Authenticated if Initialize
			// subscribed its handler, but _playGameServicesInitialized stays false.
			if(_playGameServicesInitialized==false)
			{
				PlayGameServices.authenticate();
			}
		};

		// The handlers are attached before init and authenticate run, so a result raised during
		// those calls still reaches them.
		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;

		_DebugLog("======== CALLING INIT ======== "+_clientId);
		// Before the first successful sign-in the plugin is initialized with the client id and
		// then asked to authenticate; afterwards only authenticate is called.
		if(_playGameServicesInitialized==false)
		{
			_DebugLog("======== PlayGameServices.init (_clientId, false); ======== " + _clientId);
			PlayGameServices.init(_clientId, false, true, true);
			
			PlayGameServices.authenticate();
		}
		else
		{
			PlayGameServices.authenticate();
		}
	}

	/// <summary>
	/// Success is reported right after the request, so the status does not show whether the view
	/// actually opened.
	/// </summary>
	public void ShowAchievements (Action<GenericGameServiceStatus> showAchievementsCallback)
	{

		PlayGameServices.showAchievements();

		showAchievementsCallback(new GenericGameServiceStatus("Showing achievements", GenericGameServiceStatusType.Success, string.Empty, string.Empty));
	}


	/// <summary>
	/// The timeScope argument is not used in this overload; the plugin's all-leaderboards view is
	/// requested.
	/// </summary>
	public void ShowLeaderboards (GameServicesTimeScope timeScope, Action<GenericGameServiceStatus> showLeaderboardsCallback)
	{
		PlayGameServices.showLeaderboards();
		showLeaderboardsCallback(new GenericGameServiceStatus("Showing leaderboards", GenericGameServiceStatusType.Success, string.Empty, string.Empty));
	}

	public void ShowLeaderboards (GameServicesTimeScope timeScope, string leaderboardgameServiceId, Action<GenericGameServiceStatus> showLeaderboardsCallback)
	{
		PlayGameServices.showLeaderboard(leaderboardgameServiceId, ConvertTimeScope(timeScope));
		showLeaderboardsCallback(new GenericGameServiceStatus("Showing leaderboards", GenericGameServiceStatusType.Success, string.Empty, string.Empty));
	}


	/// <summary>
	/// Unknown maps to INVALID, and any value without its own case falls back to ALL_TIME.
	/// </summary>
	GPGLeaderboardTimeScope ConvertTimeScope (GameServicesTimeScope timeScope)
	{
		switch (timeScope)
		{
			
		case GameServicesTimeScope.Unknown: return GPGLeaderboardTimeScope.INVALID;
		case GameServicesTimeScope.Today: return GPGLeaderboardTimeScope.TODAY;
		case GameServicesTimeScope.ThisWeek: return GPGLeaderboardTimeScope.THIS_WEEK;
		case GameServicesTimeScope.AllTime: return GPGLeaderboardTimeScope.ALL_TIME;
		default: return GPGLeaderboardTimeScope.ALL_TIME;
		}
	}

	public GameServiceType GameService {
		get {
			return GameServiceType.GooglePlayGameServices;
		}
	}

	/// <summary>
	/// The choice between unlock and increment rests only on completedSteps versus maxSteps;
	/// incrementedSteps is the amount sent. Example: 5 of 10 with incrementedSteps 2 increments by
	/// 2. 10 of 10, or 12 of 10, unlocks whatever incrementedSteps is.
	/// </summary>
	public void ReportAchievementProgress (string achievementGameServiceId, int completedSteps, int incrementedSteps, int maxSteps, Action<GenericGameServiceStatus> reportAchievementCallback)
	{
		_DebugLog("REPORT ACHIEVEMENT: "+achievementGameServiceId+" "+completedSteps+"/"+maxSteps+", incremented steps: "+incrementedSteps);
		bool @unlock = false;

		if(completedSteps < maxSteps)
		{
			@unlock = false;
		}
		else
		{
			@unlock = true;
		}



		// One handler pair serves both paths. Each handler removes itself from all four increment
		// and unlock events, whichever pair was actually subscribed.
		Action<string,bool> unlockIncrementAchievementSucceededEvent = null;
		Action<string,string> unlockIncrementAchievementFailedEvent = null;
		
		unlockIncrementAchievementSucceededEvent = (arg1, arg2) =>
		{

			GPGManager.incrementAchievementSucceededEvent -= unlockIncrementAchievementSucceededEvent;
			GPGManager.incrementAchievementFailedEvent -= unlockIncrementAchievementFailedEvent;
			GPGManager.unlockAchievementSucceededEvent -= unlockIncrementAchievementSucceededEvent;
			GPGManager.unlockAchievementFailedEvent -= unlockIncrementAchievementFailedEvent;
			_DebugLog("unlockIncrementAchievementSucceededEvent "+arg1+", "+arg2);
			
			// The GPGManager events are static and shared, so a result for another achievement id
			// can land here. It is reported as InvalidId, and the handlers are already detached
			// either way.
			if(arg1 == achievementGameServiceId)
			{
				reportAchievementCallback(new GenericGameServiceStatus("Report achievement progress",GenericGameServiceStatusType.Success, string.Empty, string.Empty));
			}
			else
			{
				reportAchievementCallback(new GenericGameServiceStatus("Report achievement progress",GenericGameServiceStatusType.InvalidId, "Invalid id!", string.Empty));
			}
		};
		
		unlockIncrementAchievementFailedEvent = (arg1,arg2) =>
		{
			GPGManager.incrementAchievementSucceededEvent -= unlockIncrementAchievementSucceededEvent;
			GPGManager.incrementAchievementFailedEvent -= unlockIncrementAchievementFailedEvent;
			GPGManager.unlockAchievementSucceededEvent -= unlockIncrementAchievementSucceededEvent;
			GPGManager.unlockAchievementFailedEvent -= unlockIncrementAchievementFailedEvent;
			
			_DebugLog("unlockIncrementAchievementFailedEvent "+arg1+", "+arg2);
			
			if(arg1 == achievementGameServiceId)
			{
				reportAchievementCallback(new GenericGameServiceStatus("Report achievement progress",GenericGameServiceStatusType.Failed, arg2, string.Empty));
			}
			else
			{
				reportAchievementCallback(new GenericGameServiceStatus("Report achievement progress",GenericGameServiceStatusType.InvalidId, "Invalid id! Original response: "+arg2, string.Empty));
			}
		};
		
		if(@unlock == false)
		{
			GPGManager.incrementAchievementSucceededEvent += unlockIncrementAchievementSucceededEvent;
			GPGManager.incrementAchievementFailedEvent += unlockIncrementAchievementFailedEvent;
			int incrementWith = incrementedSteps;
			// With zero or negative steps, for example 3 of 10 with incrementedSteps 0, no API
			// call is made. The handlers are removed again and Success is reported at once with an
			// explanatory message.
			if(incrementWith>0)
			{
				_DebugLog("CALL API, INCREMENT ACHIEVEMENT: "+achievementGameServiceId+" INCREMENT WITH: "+incrementWith);
				
				PlayGameServices.incrementAchievement(achievementGameServiceId,incrementWith);
			}
			else
			{
				GPGManager.incrementAchievementSucceededEvent -= unlockIncrementAchievementSucceededEvent;
				GPGManager.incrementAchievementFailedEvent -= unlockIncrementAchievementFailedEvent;
				GPGManager.unlockAchievementSucceededEvent -= unlockIncrementAchievementSucceededEvent;
				GPGManager.unlockAchievementFailedEvent -= unlockIncrementAchievementFailedEvent;
				reportAchievementCallback(new GenericGameServiceStatus("Report achievement progress",GenericGameServiceStatusType.Success, "Success but really nothing changed because we incremented with 0 (or less)", string.Empty));
			}
		}
		else
		{
			GPGManager.unlockAchievementSucceededEvent += unlockIncrementAchievementSucceededEvent;
			GPGManager.unlockAchievementFailedEvent += unlockIncrementAchievementFailedEvent;
			
			_DebugLog("CALL API, UNLOCK ACHIEVEMENT: "+achievementGameServiceId);
			
			PlayGameServices.unlockAchievement(achievementGameServiceId, true);
		}


	}

	/// <summary>
	/// The body is empty, so every diagnostic string built in this class is built and then
	/// discarded.
	/// </summary>
	void _DebugLog (string log)
	{
	}

	/// <summary>
	/// The float score is cast to long, which truncates toward zero: 12.9 is submitted as 12. On
	/// failure, the plugin's second argument becomes the status message.
	/// </summary>
	public void ReportScore (float score, string leaderboardgameServiceId, Action<GenericGameServiceStatus> reportScoreCallback)
	{
		_DebugLog("REPORT SCORE "+score+" for leaderboard: "+leaderboardgameServiceId);
		Action<string,Dictionary<string,object>> submitScoreSucceededEvent = null;
		Action<string,string> submitScoreFailedEvent = null;
		submitScoreSucceededEvent = (arg1, arg2) =>
		{
			GPGManager.submitScoreSucceededEvent -= submitScoreSucceededEvent;
			GPGManager.submitScoreFailedEvent -= submitScoreFailedEvent;
			_DebugLog("submitScoreSucceededEvent "+arg1+", "+arg2);
			reportScoreCallback(new GenericGameServiceStatus("Report score",GenericGameServiceStatusType.Success, string.Empty, string.Empty));
		};
		
		submitScoreFailedEvent = (arg1, arg2) =>
		{
			GPGManager.submitScoreSucceededEvent -= submitScoreSucceededEvent;
			GPGManager.submitScoreFailedEvent -= submitScoreFailedEvent;
			_DebugLog("submitScoreFailedEvent "+arg1+", "+arg2);
			reportScoreCallback(new GenericGameServiceStatus("Report score", GenericGameServiceStatusType.Failed, arg2, string.Empty));
		};
		
		GPGManager.submitScoreSucceededEvent += submitScoreSucceededEvent;
		GPGManager.submitScoreFailedEvent += submitScoreFailedEvent;
		
		_DebugLog("CALL API, SUBMIT SCORE FOR LEADERBOARD: "+leaderboardgameServiceId+" SCORE: "+score);

		PlayGameServices.submitScore(leaderboardgameServiceId,(long)score);

	}

	/// <summary>
	/// Reads the plugin's achievement metadata synchronously, and the callback always receives
	/// Success. An achievement counts as completed when completedSteps is at least numberOfSteps: 3
	/// of 5 is false, 5 of 5 is true.
	/// </summary>
	public void GetAchievementGameServiceInfo(Action<GetAchievementGameServiceInfoStatus> getAchievementGameServiceInfoCallback)
	{
		var achievements = PlayGameServices.getAllAchievementMetadata();
		List<AchievementGameServiceInfo> gameServiceInfoList = new List<AchievementGameServiceInfo>();

		foreach (var achievement in achievements) 
		{		

			AchievementGameServiceInfo gameServiceInfo = new AchievementGameServiceInfo();
			bool completed = false;
			if(achievement.completedSteps >= achievement.numberOfSteps)
			{
				completed = true;
			}
			_DebugLog("!!!!!!!!!!!!!!!!!!!!! COMPLETED STEPS ("+achievement.achievementId+") "+achievement.completedSteps+"!!!!!!!!!!!!");

			gameServiceInfo.completed = completed;
			gameServiceInfo.completedSteps = (int)achievement.completedSteps;
			gameServiceInfo.gameServiceId = achievement.achievementId;
			gameServiceInfoList.Add(gameServiceInfo);

		}

		getAchievementGameServiceInfoCallback(new GetAchievementGameServiceInfoStatus(GetAchievementGameServiceInfoStatusType.Success, gameServiceInfoList, string.Empty, string.Empty));
	}

	/// <summary>
	/// Requests all-time scores. On success, each returned GPGScore becomes one info entry holding
	/// its value and leaderboard id. On failure, the callback gets a null list and the plugin's
	/// message.
	/// </summary>
	public void GetLeaderboardGameServiceInfo (string leaderboardGameServiceId, Action<GetLeaderboardGameServiceInfoStatus> getLeaderboardGameServiceInfoCallback)
	{
		Action<List<GPGScore>> loadScoresSucceededEvent = null;
		Action<string, string> loadScoresFailedEvent = null;

		loadScoresSucceededEvent = (arg) => 
		{
			GPGManager.loadScoresSucceededEvent -= loadScoresSucceededEvent;
			GPGManager.loadScoresFailedEvent -= loadScoresFailedEvent;
			_DebugLog("Get leaderboards finished with response: "+arg);

			List<LeaderboardGameServiceInfo> leaderboardInfo = new List<LeaderboardGameServiceInfo>();
			foreach (var item in arg) 
			{
				LeaderboardGameServiceInfo info = new LeaderboardGameServiceInfo();
				info.bestScore = item.value;
				info.gameServiceId = item.leaderboardId;
				leaderboardInfo.Add(info);
				_DebugLog("Found leaderboard score: "+item.leaderboardId+"-->"+item.playerId+" --- "+item.displayName+" --- SCORE: "+item.formattedScore);
			}

			getLeaderboardGameServiceInfoCallback(new GetLeaderboardGameServiceInfoStatus(GetLeaderboardGameServiceInfoStatusType.Success, leaderboardInfo, string.Empty, string.Empty));
		};
		
		loadScoresFailedEvent = (arg1, arg2) => 
		{
			GPGManager.loadScoresSucceededEvent -= loadScoresSucceededEvent;
			GPGManager.loadScoresFailedEvent -= loadScoresFailedEvent;

			_DebugLog("Get leaderboards FAILED with response: "+arg2);
			getLeaderboardGameServiceInfoCallback(new GetLeaderboardGameServiceInfoStatus(GetLeaderboardGameServiceInfoStatusType.Failed, null, arg2, string.Empty));
			
		};
		
		GPGManager.loadScoresSucceededEvent += loadScoresSucceededEvent;
		GPGManager.loadScoresFailedEvent += loadScoresFailedEvent;



		// This value only ends up in the debug string below; it is not passed to the plugin.
		string playerId = "ERROR";
		_DebugLog("##### CALLING API: -- PlayGameServices.loadScoresForLeaderboard, player id: "+playerId+", leaderboard id: "+leaderboardGameServiceId);
		PlayGameServices.loadScoresForLeaderboard(leaderboardGameServiceId,GPGLeaderboardTimeScope.ALL_TIME,false,true);
	}



	/// <summary>
	/// Reflects the plugin's live sign-in state, independent of both initialization flags in this
	/// class.
	/// </summary>
	public bool IsAuthenticated ()
	{
		return PlayGameServices.isSignedIn();
	}

	#endregion
}
