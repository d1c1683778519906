using UnityEngine;
using System.Collections.Generic;

public class GameServicesManager : MonoBehaviour 
{
	public GameServicesManager()
	{
	}
	
	private static GameServicesManager _current = null;
	
	/// <summary>
	/// Empty until Initialize replaces it with the services passed in.
	/// </summary>
	private List<IGameServiceManager> _gameServiceManagers = new List<IGameServiceManager>();
	
	// The local player achievements
	private List<Achievement> _achievements = new List<Achievement>();
	
	private List<Leaderboard> _leaderboards = new List<Leaderboard>();
	
	public List<Achievement> Achievements
	{
		get
		{
			return _achievements;
		}
	}
	
	public List<Leaderboard> Leaderboards
	{
		get
		{
			return _leaderboards;
		}
	}
	
	private bool _syncInProgress = false;
	
	private bool _initialized = false;
	
	private void Start()
	{
	}
	
	private void Awake()
	{
		// Current points to whichever instance ran Awake last.
		_current = this;
	}
	
	public static GameServicesManager Current
	{
		get
		{
			return _current;
		}
	}
	
	public void Authenticate()
	{
		foreach(IGameServiceManager gameServiceManager in _gameServiceManagers)
		{
			// The status of each authentication is ignored here. Any success still starts a sync
			// through the Authenticated event.
			gameServiceManager.AuthenticateIfNotAlready(delegate(GenericGameServiceStatus status) {});
		}
	}
	
	/// <summary>
	/// Returns null when no registered service has this type.
	/// </summary>
	private IGameServiceManager GetGameServiceManager(GameServiceType gameServiceType)
	{
		foreach(IGameServiceManager gameServiceManager in _gameServiceManagers)
		{
			if(gameServiceManager.GameService == gameServiceType)
				return gameServiceManager;
		}
		
		return null;
	}
	
	/// <summary>
	/// True when at least one registered service is authenticated.
	/// </summary>
	public bool IsAuthenticated()
	{
		foreach(IGameServiceManager gameServiceManager in _gameServiceManagers)
		{
			if(gameServiceManager.IsAuthenticated() == true)
				return true;
		}
		
		return false;
	}
	
	private bool _showingAchievements = false;
	public void ShowAchievements(GameServiceType gameServiceType, System.Action<GenericGameServiceStatus> showAchievementsCallback = null)
	{
		if(_showingAchievements == false)
		{
			IGameServiceManager gameServiceManager = GetGameServiceManager(gameServiceType);	
			
			// Do self-authentication
			gameServiceManager.AuthenticateIfNotAlready(delegate(GenericGameServiceStatus result)
			{
				// Authenticated
				if(result.success == true)
				{
					if(gameServiceManager != null)
					{
						gameServiceManager.ShowAchievements(
							delegate(GenericGameServiceStatus status) 
							{
								if(showAchievementsCallback != null)
									showAchievementsCallback(status);
								
								// The flag is cleared after the caller's callback has run.
								_showingAchievements = false;
							}
						);
					}
				}
				else if(showAchievementsCallback != null)
					showAchievementsCallback(new GenericGameServiceStatus("Showing achievements", result.statusType, string.Empty, string.Empty));
			});
		}
		else if(showAchievementsCallback != null)
			showAchievementsCallback(new GenericGameServiceStatus("Showing achievements", GenericGameServiceStatusType.AlreadyInProgress, string.Empty, string.Empty));
	}
	
	private bool _showingLeaderboards = false;
	public void ShowLeaderboards(GameServiceType gameServiceType, GameServicesTimeScope timeScope, System.Action<GenericGameServiceStatus> showLeaderboardsCallback)
	{
		if(_showingLeaderboards == false)
		{
			IGameServiceManager gameServiceManager = GetGameServiceManager(gameServiceType);
			gameServiceManager.AuthenticateIfNotAlready(delegate(GenericGameServiceStatus result)
			{
				if(gameServiceManager != null)
				{
					Debug.Log("*** Authentication done: " + result.success + "->" + result.statusType + "->" + result.serverResponseMessage + "->" + result.serverResponseCode);	
				}
				// Authenticated
				if(gameServiceManager != null && result.success == true)
				{
					gameServiceManager.ShowLeaderboards(
						timeScope,
						delegate(GenericGameServiceStatus status) 
						{
							// The flag is cleared before the caller's callback runs.
							_showingLeaderboards = false;
							
							if(showLeaderboardsCallback != null)
								showLeaderboardsCallback(status);
						}
					);
				}
				else if(showLeaderboardsCallback != null)
				{
					// When authentication fails, the raw authentication status is passed back to
					// the caller.
					showLeaderboardsCallback(result);
				}
			});
		}
		else if(showLeaderboardsCallback != null)
			showLeaderboardsCallback(new GenericGameServiceStatus("Showing leaderboards", GenericGameServiceStatusType.AlreadyInProgress, string.Empty, string.Empty));
	}
	
	private bool _showingDefaultView = false;
	public void ShowDefaultView(GameServiceType gameServiceType, System.Action<GenericGameServiceStatus> showDefaultViewCallback)
	{
		if(_showingDefaultView == false)
		{
			IGameServiceManager gameServiceManager = GetGameServiceManager(gameServiceType);	
			
			// Do self-authentication
			gameServiceManager.AuthenticateIfNotAlready(delegate(GenericGameServiceStatus result)
			{
				// Authenticated
				if(result.success == true)
				{
					if(gameServiceManager != null)
					{
						gameServiceManager.ShowDefaultView(
							delegate(GenericGameServiceStatus status) 
							{
								if(showDefaultViewCallback != null)
									showDefaultViewCallback(status);
								
								_showingDefaultView = false;
							}
						);
					}
				}
				else if(showDefaultViewCallback != null)
					showDefaultViewCallback(new GenericGameServiceStatus("Showing default view", result.statusType, string.Empty, string.Empty));
			});
		}
		else if(showDefaultViewCallback != null)
			showDefaultViewCallback(new GenericGameServiceStatus("Showing default view", GenericGameServiceStatusType.AlreadyInProgress, string.Empty, string.Empty));
	}
	
	public void ShowLeaderboards(GameServiceType gameServiceType, GameServicesTimeScope timeScope, string leaderboardGameId, System.Action<GenericGameServiceStatus> showLeaderboardsCallback)
	{
		if(_showingLeaderboards == false)
		{
			// The caller passes the game's own id, which is mapped here to the id for the chosen
			// service.
			Leaderboard leaderboard = GetLeaderboard(leaderboardGameId);
			if(leaderboard != null)
			{
				IGameServiceManager gameServiceManager = GetGameServiceManager(gameServiceType);
				gameServiceManager.AuthenticateIfNotAlready(delegate(GenericGameServiceStatus result)
				{
					// Authenticated
					if(gameServiceManager != null)
					{
						gameServiceManager.ShowLeaderboards(
							timeScope,
							leaderboard.GetGameServiceId(gameServiceType),
							delegate(GenericGameServiceStatus status) 
							{
								_showingLeaderboards = false;
								
								if(showLeaderboardsCallback != null)
									showLeaderboardsCallback(status);
							}
						);
					}
				});
			}
			else if(showLeaderboardsCallback != null)
				showLeaderboardsCallback(new GenericGameServiceStatus("Showing leaderboards", GenericGameServiceStatusType.InvalidId, "No leaderboard exists with id: " + leaderboardGameId, string.Empty));
		}
		else if(showLeaderboardsCallback != null)
			showLeaderboardsCallback(new GenericGameServiceStatus("Showing leaderboards", GenericGameServiceStatusType.AlreadyInProgress, string.Empty, string.Empty));
	}
	
	// Load the leaderboard and achievement state from your local JSON based store. This is your local source of truth for the game
	private void LoadAndMergeLocallySavedLeaderboardsAndAchievements()
	{
		_DebugLog("LoadAndMergeLocallySavedLeaderboardsAndAchievements");			
				
		LoadAndMergeLocallySavedAchievements();
		
		_DebugLog("LoadAndMergeLocallySavedLeaderboards");			
		LoadAndMergeLocallySavedLeaderboards();
	}
	
	// Synchronize all leaderboards and achievements, across all game services
	public void SyncAchievementsAndLeaderboards(System.Action<bool> syncAchievementsAndLeaderboardsCallback = null)
	{
		if(_syncInProgress == false)
		{
			List<System.Action> syncActions = new List<System.Action>(2);

			// Achievement sync and leaderboard sync run in parallel. The done delegate fires once
			// both have called ProcessingFinished, and it always reports true.
			AsyncParallelActionsOperation syncOperation = new AsyncParallelActionsOperation(
				// Call done!
				delegate
				{
					_syncInProgress = false;
					
					if(syncAchievementsAndLeaderboardsCallback != null)
						syncAchievementsAndLeaderboardsCallback(true);
				},
				// Actions to be performed
				delegate(AsyncParallelActionsOperation asyncOperation)
				{
					SyncAchievements(
						delegate()
						{
							// Signal that this task has finished
							asyncOperation.ProcessingFinished();
						}
					);
				},
				
				delegate(AsyncParallelActionsOperation asyncOperation)
				{
					SyncLeaderboards(
						delegate()
						{
							// Signal that this task has finished
							asyncOperation.ProcessingFinished();
						}
					);
				}
			);
			
			// Start processing!
			_syncInProgress = true;
			syncOperation.StartProcessing();
		}
		else
		{
			_DebugLog("Sync is already in progress!");
			
			if(syncAchievementsAndLeaderboardsCallback != null)
				syncAchievementsAndLeaderboardsCallback(false);
		}
	}
	
	// Synchronize in achievements from across all registered services
	private void SyncInAchievements(System.Action syncInAchievementsCallback = null)
	{
		// Services are processed one after another. Every path inside the per-service delegate
		// must reach ProcessNext, or the remaining services and the final callback never run.
		AsyncListOperation<IGameServiceManager> asyncOperation = new AsyncListOperation<IGameServiceManager>(_gameServiceManagers,
			delegate(IGameServiceManager currentGameService, AsyncListOperation<IGameServiceManager> asyncListOperation)
			{
				// Changes made to the local data?
				bool changesMade = false;	
					
				currentGameService.GetAchievementGameServiceInfo(
					delegate(GetAchievementGameServiceInfoStatus result)
					{
						// Successful?
						if(result.success == true)
						{
							foreach(AchievementGameServiceInfo achievementGameServiceInfo in result.achievementGameServiceInfo)
							{
								Achievement achievement = GetAchievementByGameServiceId(achievementGameServiceInfo.gameServiceId, currentGameService.GameService);
								if(achievement != null)
								{
									_DebugLog("Syncing in achievement: " + achievement.gameId + " for gameService: " + currentGameService.GameService + " with progress: " + achievementGameServiceInfo.completedSteps + "/" + achievement.maxSteps);							
												
									// Flag that will be used to decide if we should sync the achievement back to the game service, 
									// Because the local user has made progress on the achievement while the game was offline
									bool syncOutAchievement = false;
					
									// The game service(s) flags it as completed locally, if the game service flagged it as un-completed, local data always wins
									if(achievementGameServiceInfo.completed == true && achievement.completed == false)
									{
										achievement.completed = achievementGameServiceInfo.completed;
										changesMade = true;
									}
									else if(achievement.completed == true && achievementGameServiceInfo.completed == false)
									{
										syncOutAchievement = true;
									}
					
									// -1 means the service gave no step count higher than the
									// local one. Any local count of zero or more then compares as
									// higher and flags the achievement for sync out.
									int completedSteps = -1;
									if(achievementGameServiceInfo.completedSteps != null)
									{
										// A service step count is only taken when it is strictly
										// higher than the local count, so local progress is never
										// lowered here.
										if(achievementGameServiceInfo.completedSteps > achievement.completedSteps)		
											completedSteps = (int)achievementGameServiceInfo.completedSteps;			
									}
									else if(achievementGameServiceInfo.percentComplete != null)
									{
										float percentComplete = (float)achievementGameServiceInfo.percentComplete;
										// Converts the service's percentage into local steps and
										// rounds to the nearest step. For example, 45 percent of a
										// 20-step achievement gives 9 steps.
										completedSteps = Mathf.RoundToInt((percentComplete / 100f) * achievement.maxSteps);
									}
									else
									{
										_DebugLog("Warning! Achievement gameService info has no progress data! (" + achievement.gameId + ")");
									}
									
									// The game service has a higher progress, set the local user data to the progress if its higher
									if(completedSteps > achievement.completedSteps)
									{
										achievement.completedSteps = completedSteps;
										changesMade = true;
									}
									// Local user has higher progress, flag it for sync out
									else if(achievement.completedSteps > completedSteps)
									{
										syncOutAchievement = true;
									}
					
									// Local user data on achievement only unlocked partially, or worse than what the game service says
									// Sync this achievement back out
									if(syncOutAchievement == true)
									{
										_DebugLog("Local achievement data had a better progress, setting achievement (" + achievement.gameId + ") to out of sync");
										
										if(achievement.SetSyncInfo(currentGameService.GameService, GameServicesSyncState.OutOfSync) == true)
											changesMade = true;
									}
					
									// Both data sources are in sync
									else
									{
										if(achievement.SetSyncInfo(currentGameService.GameService, GameServicesSyncState.Synced) == true)
											changesMade = true;
									}
								}
								else
								{
									_DebugLog("Didn't find an achievement with the gameService id: " + achievementGameServiceInfo.gameServiceId);
								}
							}
						}
										
						// Saves once per service, after all of that service's entries are merged,
						// and only when something changed.
						if(changesMade == true)
						{
							SaveAchievementsLocally();
						}
										
						// Signal that we're done, so the next one can be processed
						asyncListOperation.ProcessNext();
					}
				);
			},
			
			// SyncIn Done
			delegate
			{
				if(syncInAchievementsCallback != null)
					syncInAchievementsCallback();
			}
		);
		
		// Start processing!
		asyncOperation.StartProcessing();	
	}
	
	// Synchronize in leaderboards from across all registered services
	private void SyncInLeaderboards(System.Action syncInAchievementsCallback = null)
	{
		AsyncListOperation<IGameServiceManager> syncInLeaderboardsOperation = new AsyncListOperation<IGameServiceManager>(_gameServiceManagers,
			delegate(IGameServiceManager currentGameService, AsyncListOperation<IGameServiceManager> asyncListOperation)
			{
				// Changes made to the local data?
				bool changesMade = false;
					
				// One service query is made per local leaderboard, using that leaderboard's id on
				// the current service.
				AsyncListOperation<Leaderboard> loadInLeaderboardsOperation = new AsyncListOperation<Leaderboard>(_leaderboards,
					delegate(Leaderboard currentLeaderboard, AsyncListOperation<Leaderboard> asyncListOperation2)
					{
						currentGameService.GetLeaderboardGameServiceInfo(
							currentLeaderboard.GetGameServiceId(currentGameService.GameService),
							delegate(GetLeaderboardGameServiceInfoStatus result)
							{
								// Successful?
								if(result.success == true)
								{
									foreach(LeaderboardGameServiceInfo leaderboardGameServiceInfo in result.leaderboardGameServiceInfo)
									{
										Leaderboard leaderboard = GetLeaderboardByGameServiceId(leaderboardGameServiceInfo.gameServiceId, currentGameService.GameService);
										if(leaderboard != null)
										{
											_DebugLog("Syncing in Leaderboard: " + leaderboard.gameId + " for gameService: " + currentGameService.GameService + " with best score: " + leaderboardGameServiceInfo.bestScore);							
												
											// Flag that will be used to decide if we should sync the leaderboard back to the game service, 
											// Because the local user has made a better score on the leaderboard while game was offline
											bool syncOutLeaderboard = false;
							
											// IsNewScoreHigher decides the direction of "better",
											// so lower-is-better boards work too. When the
											// service's best wins, the local best is rebuilt from
											// the service score alone.
											if(leaderboard.IsNewScoreHigher(leaderboardGameServiceInfo.bestScore, leaderboard.GetBestScoreIfAny()))
											{
												// Reset the leaderboard
												leaderboard.bestScore = new LeaderboardScore();
												leaderboard.bestScore.score = leaderboardGameServiceInfo.bestScore;
												changesMade = true;
											}	
											// Local user has higher score, flag it for sync out
											else if(leaderboard.IsNewScoreHigher(leaderboard.GetBestScoreIfAny(), leaderboardGameServiceInfo.bestScore))
											{
												syncOutLeaderboard = true;
											}
							
											// Local user data on leaderboard only unlocked partially, or worse than what the game service says
											// Sync this leaderboard back out
											if(syncOutLeaderboard == true)
											{
												_DebugLog("Local leaderboard data had a better progress, setting leaderboard (" + leaderboard.gameId + ") to out of sync");
												
												if(leaderboard.SetSyncInfo(currentGameService.GameService, GameServicesSyncState.OutOfSync) == true)
													changesMade = true;
											}
											else
											{
												// A leaderboard that is not better locally is marked
												// Pending rather than Synced, which differs from the
												// achievement path.
												if(leaderboard.SetSyncInfo(currentGameService.GameService, GameServicesSyncState.Pending) == true)
													changesMade = true;
											}
										}
										else
										{
											_DebugLog("Didn't find a leaderboard with the gameService id: " + leaderboardGameServiceInfo.gameServiceId);
										}
									}
								}
								// Signal that we're done, so the next one can be processed
								asyncListOperation2.ProcessNext();
							}
						);
					},
					
					// Finish operation
					delegate
					{
						// Runs after every leaderboard for this service has been queried. Changes
						// are saved once here and the next service is started.
						if(changesMade == true)
						{
							SaveLeaderboardsLocally();
						}
										
						// Signal that we're done, so the next one can be processed
						asyncListOperation.ProcessNext();
					}
				);
				
				// Start processing!
				loadInLeaderboardsOperation.StartProcessing();
			},
			
			// SyncIn Done
			delegate
			{
				if(syncInAchievementsCallback != null)
					syncInAchievementsCallback();
			}
		);
		
		// Start processing!
		syncInLeaderboardsOperation.StartProcessing();
	}
	
	// Synchronize out unsynced achievements to all local game services
	private void SyncOutUnsyncedAchievements(System.Action syncOutUnsyncedAchievementsCallback = null)
	{
		AsyncListOperation<IGameServiceManager> syncOutUnsyncedAchievementsOperation = new AsyncListOperation<IGameServiceManager>(_gameServiceManagers,
			delegate(IGameServiceManager currentGameService, AsyncListOperation<IGameServiceManager> asyncListOperation)
			{
				bool changesMade = false;
				// One achievement at a time: the service's replies come on shared events, so a reply
				// would otherwise complete every request waiting at that moment.
				AsyncListOperation<Achievement> syncOutAchievementOperation = new AsyncListOperation<Achievement>(_achievements,
					delegate(Achievement currentAchievement, AsyncListOperation<Achievement> asyncListOperation2)
					{
						_DebugLog("ZZZZZZ ACHIEVEMENT SYNC STATE:" + currentAchievement._Debug_GetAchievementInfo());
							
						// Unsynced achievement
						if(currentAchievement.IsSynced(currentGameService.GameService) == false)
						{
							_DebugLog("@@@@@@@@@@ Reporting achievement: " + currentAchievement._Debug_GetAchievementInfo());
						
							// An achievement with zero steps that is not completed is never
							// reported. Its sync state is left unchanged, so it is checked again
							// on the next sync out.
							if(currentAchievement.completedSteps > 0 || currentAchievement.completed == true)
							{
								currentGameService.ReportAchievementProgress(
									currentAchievement.GetGameServiceId(currentGameService.GameService), 
									currentAchievement.completedSteps, 
									currentAchievement.GetUnreportedAccumulatedIncrementSteps(currentGameService.GameService), 
									currentAchievement.maxSteps, 
									delegate(GenericGameServiceStatus result)
									{
										if(result.success == true)
										{
											_DebugLog("@@@@@@@@@@ Sync for achievement: " + currentAchievement._Debug_GetAchievementInfo() + " was successful, setting synced to true!");
											currentAchievement.SetSyncInfo(currentGameService.GameService, GameServicesSyncState.Synced, System.DateTime.UtcNow);
											currentAchievement.ResetUnreportedAccumulatedIncrementSteps(currentGameService.GameService);
											changesMade = true;
										}
										else
											_DebugLog("@@@@@@@@@@  Sync for achievement: " + currentAchievement._Debug_GetAchievementInfo() + " failed... reson: " + result.statusDescription);
									
										// Every item must call ProcessNext, on success and failure
										// alike, or the per-service finish never runs.
										asyncListOperation2.ProcessNext();
									}
								);
							}
							else
							{
								// Moves on even though nothing is sent, so the operation can finish.
								asyncListOperation2.ProcessNext();
								_DebugLog("Achievement have no progress, nothing to report!");
							}
						}
						else
						{
							_DebugLog("@@@@@@@@@@ Achievement " + currentAchievement._Debug_GetAchievementInfo() + " already in sync!");
							asyncListOperation2.ProcessNext();
						}
					},
					delegate
					{
						// Runs once all achievements for this service have finished reporting.
						if(changesMade == true)
						{
							SaveAchievementsLocally();
						}
						
						
						// Signal that we're done, so the next game service can processed
						asyncListOperation.ProcessNext();
					}
				);
				
				// Start processing!
				syncOutAchievementOperation.StartProcessing();	
			},
			delegate
			{
				if(syncOutUnsyncedAchievementsCallback != null)
					syncOutUnsyncedAchievementsCallback();
			}
		);
		
		// Start processing!
		syncOutUnsyncedAchievementsOperation.StartProcessing();	
	}
	
	
	// Synchronize out unsynced leaderboards to all local game services
	private void SyncOutUnsyncedLeaderboards(System.Action syncOutUnsyncedLeaderboardsCallback = null)
	{
		_DebugLog("ZZZZZZZZZZZ SyncOutUnsyncedLeaderboards");

		AsyncListOperation<IGameServiceManager> syncOutUnsyncedLeaderboardsOperation = new AsyncListOperation<IGameServiceManager>(_gameServiceManagers,
			delegate(IGameServiceManager currentGameService, AsyncListOperation<IGameServiceManager> asyncListOperation)
			{
				bool changesMade = false;
				AsyncListOperation<Leaderboard> syncOutLeaderboardOperation = new AsyncListOperation<Leaderboard>(_leaderboards,
					delegate(Leaderboard currentLeaderboard, AsyncListOperation<Leaderboard> asyncListOperation2)
					{
						// Unsynced leaderboard
						if(currentLeaderboard.IsSynced(currentGameService.GameService) == false)
						{
							_DebugLog("@@@@@@@@@@ Reporting leaderboard: " + currentLeaderboard._Debug_GetLeaderboardInfo());
						
							currentGameService.ReportScore(
								currentLeaderboard.GetBestScoreIfAny(), 
								currentLeaderboard.GetGameServiceId(currentGameService.GameService), 
								delegate(GenericGameServiceStatus result)
								{
									if(result.success == true)
									{
										_DebugLog("@@@@@@@@@@ Sync for leaderboard: " + currentLeaderboard._Debug_GetLeaderboardInfo() + " was successful, setting synced to true!");
										currentLeaderboard.SetSyncInfo(currentGameService.GameService, GameServicesSyncState.Synced, System.DateTime.UtcNow);
										changesMade = true;
									}
									else
										_DebugLog("@@@@@@@@@@  Sync for leaderboard: " + currentLeaderboard._Debug_GetLeaderboardInfo() + " failed...");

									
									// Signal that we're done, so the next game service can processed
									asyncListOperation2.ProcessNext();
								}
							);
						}
						else
						{
							_DebugLog("@@@@@@@@@@ Leaderboard " + currentLeaderboard._Debug_GetLeaderboardInfo() + " already in sync!");
							asyncListOperation2.ProcessNext();
						}
					},
					
					delegate
					{
						if(changesMade == true)
						{
							SaveLeaderboardsLocally();
						}
						
						// Signal that we're done, so the next one can be processed
						asyncListOperation.ProcessNext();
					}
				);
				
				// Start processing!
				syncOutLeaderboardOperation.StartProcessing();	
			},
			delegate
			{
				if(syncOutUnsyncedLeaderboardsCallback != null)
					syncOutUnsyncedLeaderboardsCallback();
			}
		);
		
		// Start processing!
		syncOutUnsyncedLeaderboardsOperation.StartProcessing();	
	}
	
	private void MergeLeaderboards(Leaderboard originalLeaderboard, Leaderboard newLeaderboard)
	{
		_DebugLog("Found original leaderboard");				
		// The saved best score replaces whatever the default leaderboard held.
		originalLeaderboard.bestScore = newLeaderboard.bestScore;
		
		MergeSyncInfo(originalLeaderboard, newLeaderboard);
	}
		
	// Load the leaderboard state from your local JSON based store AND merge with current state (for real world, this would be equal to an offline progress merge technique)
	private void LoadAndMergeLocallySavedLeaderboards()
	{
		// Load the list of leaderboards as a serialized string
		string stateOfLeaderboardsAsString = EncryptedPlayerPrefs.GetString("GameServiceLeaderboards", null);
		_DebugLog(stateOfLeaderboardsAsString);
		
		// No saved data, or an empty string, leaves the default list untouched.
		if(stateOfLeaderboardsAsString != null && stateOfLeaderboardsAsString != string.Empty)
		{
			SerializeItem leaderboards = SerializeItem.Deserialize(stateOfLeaderboardsAsString);
			foreach(SerializeItem serializedItem in leaderboards.Items)
			{
				if(serializedItem != null)
				{
					// Deserialize the object into a game level object after we check if it didn't already exists in the initialized list of the GamerServicesManager(GSM)
					Leaderboard incomingLeaderboard = Leaderboard.Deserialize(serializedItem);
					
					Leaderboard gsmLeaderboard = GetLeaderboard(incomingLeaderboard.gameId);
					if(gsmLeaderboard != null)
					{
						// Merge: Leaderboard
						MergeLeaderboards(gsmLeaderboard, incomingLeaderboard);
					}
					else
					{
						_DebugLog("Found no original leaderboard");
					}
					
				}
			}
		}
	}
	
	private void MergeAchievements(Achievement originalAchievement, Achievement newAchievement)
	{
		_DebugLog("Found original achievement");				
		originalAchievement.completed = newAchievement.completed;
		// Saved progress replaces the default progress outright rather than taking the higher of
		// the two.
		originalAchievement.completedSteps = newAchievement.completedSteps;
		
		// Set the unreported accumulated achievements, so this current game session doesnt have to start from 0
		foreach(UnreportedIncrementSteps unreportedIncrementSteps in originalAchievement.unreportedIncrementSteps)
		{
			int accumulatedIncrementSteps = newAchievement.GetUnreportedAccumulatedIncrementSteps(unreportedIncrementSteps.gameServiceType);
			// Only a positive saved count overwrites the in-memory count, and only for service
			// types already present in the default list. Saved counts for other services are
			// ignored.
			if(accumulatedIncrementSteps > 0)
				unreportedIncrementSteps.accumulatedIncrementSteps = accumulatedIncrementSteps;
		}
		
		MergeSyncInfo(originalAchievement, newAchievement);
	}
	
	// Load the achievement state from your local JSON based store AND merge with current state (for real world, this would be equal to an offline progress merge technique)
	private void LoadAndMergeLocallySavedAchievements()
	{
		// Load the list of achievements as a serialized string
		string stateOfAchievementsAsString = EncryptedPlayerPrefs.GetString("GameServiceAchievements", null);
		_DebugLog(stateOfAchievementsAsString);
		
		// No saved data, or an empty string, leaves the default list untouched.
		if(stateOfAchievementsAsString != null && stateOfAchievementsAsString != string.Empty)
		{
			SerializeItem achievements = SerializeItem.Deserialize(stateOfAchievementsAsString);
			foreach(SerializeItem serializedItem in achievements.Items)
			{
				if(serializedItem != null)
				{
					// Deserialize the object into a game level object after we check if it didn't already exists in the initialized list of the GamerServicesManager(GSM)
					Achievement incomingAchievement = Achievement.Deserialize(serializedItem);


					Achievement gsmAchievement = GetAchievement(incomingAchievement.gameId);
					if(gsmAchievement != null)
					{
						// Merge: Achievement
						MergeAchievements(gsmAchievement, incomingAchievement);
					}
					else
					{
						_DebugLog("Found no original achievement (" + incomingAchievement.gameId + ")");
					}
					
				}
			}
		}
		
		_DebugLog("LoadAndMergeLocallyStoredAchievements done!");
	}
	
	// Merge corresponding sync info objects

	private void MergeSyncInfo(GameServiceEntity originalEntity, GameServiceEntity newEntity)
	{
		// Sync info is copied only for service types present in both entities. Types found only in
		// the saved data are not added.
		if(originalEntity.syncInfo != null)
		{
			// Find the corresponding sync info and overwrite the data
			foreach(GameServicesSyncInfo originalSyncInfo in originalEntity.syncInfo)
			{
				if(newEntity.syncInfo != null)
				{
					foreach(GameServicesSyncInfo incomingSyncInfo in newEntity.syncInfo)
					{
						if(originalSyncInfo.gameServiceType == incomingSyncInfo.gameServiceType)
						{
							originalSyncInfo.syncState = incomingSyncInfo.syncState;
							originalSyncInfo.lastSynced = incomingSyncInfo.lastSynced;
						}
					}
				}
			}
		}
	}
	
	
	public void SaveAchievementsLocally()
	{
		// Save the list of achievements as a serialized string
		SerializeItem achievementsAsSerializeItem = new SerializeItem("achievements", null, "1.0");
		foreach(Achievement achievement in _achievements)
		{
			achievementsAsSerializeItem.AddItem(achievement.Serialize());
		}
		
		// These keys must match the ones read in LoadAndMergeLocallySavedAchievements and
		// LoadAndMergeLocallySavedLeaderboards.
		EncryptedPlayerPrefs.SetString("GameServiceAchievements", achievementsAsSerializeItem.Serialize());
		EncryptedPlayerPrefs.Save();

		_DebugLog("Serializing achievements: \n\n" + achievementsAsSerializeItem.Serialize());			
	}
	
	public void SaveLeaderboardsLocally()
	{
		// Save the list of leaderboards as a serialized string
		SerializeItem leaderboardsAsSerializeItem = new SerializeItem("leaderboards", null, "1.0");
		foreach(Leaderboard leaderboard in _leaderboards)
		{
			leaderboardsAsSerializeItem.AddItem(leaderboard.Serialize());
		}
		
		// This key must match the one read in LoadAndMergeLocallySavedLeaderboards.
		EncryptedPlayerPrefs.SetString("GameServiceLeaderboards", leaderboardsAsSerializeItem.Serialize());
		EncryptedPlayerPrefs.Save();

		_DebugLog("Serializing leaderboards: \n\n" + leaderboardsAsSerializeItem.Serialize());			
	}
	
	public void _DEBUG_WIPE_LOCAL_DATA(IGameAchievements gameAchievements, IGameLeaderboards gameLeaderboards)
	{
		// Wipe legacy leaderboard and achievement internal state... overwrite with current local master data version
		EncryptedPlayerPrefs.DeleteKey("GameServiceLeaderboards");
		EncryptedPlayerPrefs.DeleteKey("GameServiceAchievements");
		
		_achievements = new List<Achievement>(gameAchievements.GetAvailableAchievements());
		_leaderboards = new List<Leaderboard>(gameLeaderboards.GetAvailableLeaderboards());
	}
	
	private void SaveLeadersboardsAndAchievementsLocally()
	{
		SaveLeaderboardsLocally();
		SaveAchievementsLocally();
	}
	
	public void ReportAchievementCompleted(string achievementGameId, bool syncToDisk = true, bool autoSyncCompletedAchievements = true)
	{
		Achievement achievement = GetAchievement(achievementGameId);
		// An increment of -1 means no step count is added to the unreported increments.
		ReportAchievementProgress(achievementGameId, achievement.maxSteps, -1, syncToDisk, autoSyncCompletedAchievements);
	}
	
	public void _Debug_PrintAchievements()
	{
		_DebugLog("Achievements:");
		foreach(Achievement achievement in _achievements)
		{
			_DebugLog(achievement._Debug_GetAchievementInfo());
		}
	}
	
	public void _Debug_PrintLeaderboards()
	{
		_DebugLog("Leaderboards:");
		foreach(Leaderboard leaderboard in _leaderboards)
		{
			_DebugLog(leaderboard._Debug_GetLeaderboardInfo());
		}
	}
	
	public Leaderboard GetLeaderboard(string leaderboardGameId)
	{
		foreach(Leaderboard leaderboard in _leaderboards)
		{
			if(leaderboard.gameId == leaderboardGameId)
				return leaderboard;
		}
		
		return null;
	}
	
	/// <summary>
	/// Matches both the id and the service type, because the same id string may be used by
	/// different services.
	/// </summary>
	private Leaderboard GetLeaderboardByGameServiceId(string leaderboardGameServiceId, GameServiceType gameServiceType)
	{
		foreach(Leaderboard leaderboard in _leaderboards)
		{
			foreach(GameServicesIdInfo gameServiceIdInfo in leaderboard.gameServiceIdInfo)
			{
				if(gameServiceIdInfo.gameServiceId == leaderboardGameServiceId && gameServiceIdInfo.gameServiceType == gameServiceType)
					return leaderboard;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Matches both the id and the service type, because the same id string may be used by
	/// different services.
	/// </summary>
	private Achievement GetAchievementByGameServiceId(string achievementgameServiceId, GameServiceType gameServiceType)
	{
		foreach(Achievement achievement in _achievements)
		{
			foreach(GameServicesIdInfo gameServiceIdInfo in achievement.gameServiceIdInfo)
			{
				if(gameServiceIdInfo.gameServiceId == achievementgameServiceId && gameServiceIdInfo.gameServiceType == gameServiceType)
					return achievement;
			}
		}
		
		return null;
	}
	
	public Achievement GetAchievement(string achievementGameId)
	{
		foreach(Achievement achievement in _achievements)
		{
			if(achievement.gameId == achievementGameId)
				return achievement;
		}
		
		return null;
	}
	
	// Public method used by client code to report score...
	public void ReportScore(float score, string leaderboardGameId, bool saveToDisk = true, bool autoSync = true)
	{
		Leaderboard leaderboard = GetLeaderboard(leaderboardGameId);
		if(leaderboard != null)
		{
			float existingBestScore = leaderboard.GetBestScoreIfAny();
			// Only a score better than the stored best is kept. Anything else is ignored without
			// saving or syncing.
			if(leaderboard.IsNewScoreHigher(score, existingBestScore))
			{
				if(leaderboard.HasBestScore() == false)
					leaderboard.bestScore = new LeaderboardScore();
				
				leaderboard.bestScore.score = score;
				
				// Set to out of sync, across all services... then save locally
				leaderboard.SetAllSyncInfo(GameServicesSyncState.OutOfSync);
				
				if(saveToDisk == true)
				{
					SaveLeaderboardsLocally();
				}
				
				if(autoSync == true)
				{
					_DebugLog("AUTO SYNC OUT LEADERBOARDS");
					// Pushes only the leaderboards still unsynced for each service, one service at
					// a time.
					SyncOutUnsyncedLeaderboards();
				}
			}
		}
	}
	
	public void IncrementAchievementProgress(string achievementGameId, int incrementBy = 1, bool syncToDisk = true, bool autoSyncCompletedAchievements = true)
	{
		Achievement achievement = GetAchievement(achievementGameId);
		// A completed achievement ignores further increments.
		if(achievement.completedSteps < achievement.maxSteps)
		{
			// The new total is capped at maxSteps. For example, 3 steps plus an increment of 4 on
			// a 5-step achievement gives 5.
			int incrementCompletedStepsBy = achievement.completedSteps;
			incrementCompletedStepsBy += incrementBy;
		
			if(incrementCompletedStepsBy > achievement.maxSteps)
				incrementCompletedStepsBy = achievement.maxSteps;
		
			ReportAchievementProgress(achievementGameId, incrementCompletedStepsBy, incrementBy, syncToDisk, autoSyncCompletedAchievements);
		}
	}
		
	private void ReportAchievementProgress(string achievementGameId, int completedSteps, int incrementedSteps, bool syncToDisk = true, bool autoSyncCompletedAchievements = true)
	{
		Achievement achievement = GetAchievement(achievementGameId);
		if(achievement != null)
		{
			bool completed = false;
			bool changesMade = false;
			
			// Reaching or passing maxSteps clamps the count and marks the achievement completed.
			if(completedSteps >= achievement.maxSteps)
			{
				completedSteps = achievement.maxSteps;
				completed = true;
			}
			
			// Every service's unreported count grows by the increment, so each service can be sent
			// the steps it has not yet received.
			if(incrementedSteps > 0)
			{
				// Accumulate the progress... so game services can be synced when game boots again
				// Each unreported achievement also has the game services type it has to be reported to, so specific leftover game services data can be synced to them
				foreach(UnreportedIncrementSteps overhangStepIncrement in achievement.unreportedIncrementSteps)
				{
					overhangStepIncrement.accumulatedIncrementSteps += incrementedSteps;
				}
			}
			
			// When neither steps nor completion change, nothing is notified, saved or synced.
			if(achievement.completedSteps != completedSteps)
				changesMade = true;
			
			if(achievement.completed != completed)
				changesMade = true;
			
			// Any changes? If so, set sync state and do recachage action
			if(changesMade == true)
			{
				achievement.completedSteps = completedSteps;
				achievement.completed = completed;
				// Any local change makes the achievement out of sync for every service until each
				// one confirms a report.
				achievement.SetAllSyncInfo(GameServicesSyncState.OutOfSync);
						
				// Send messages to clients for both progress and completion
				if(achievement.completed == true)
				{
					Messenger<Achievement>.Invoke("NotifyAchievementCompleted", achievement);
				}
				else
				{
					Messenger<Achievement>.Invoke("NotifyAchievementProgressChanged", achievement);
				}
						
				// If desired, syncToDisk calls...
				if(syncToDisk == true)
				{
					SaveAchievementsLocally();
				}
						
				// If auto sync is on, and the achievement is fully unlocked...
				if(achievement.completed == true && autoSyncCompletedAchievements == true)
				{
					// Auto sync runs only on completion; partial progress waits for the next full
					// sync.
					SyncOutUnsyncedAchievements();
				}
			}
		}
	}
	
	public void SyncAchievements(System.Action syncAchievementsCallback = null)
	{
		// Pulling in runs before pushing out, so the merged progress is what gets reported.
		SyncInAchievements(
			delegate()
			{
				SyncOutUnsyncedAchievements(
					delegate()
					{
						if(syncAchievementsCallback != null)
							syncAchievementsCallback();
					}
				);
			}
		);
	}
	
	public void SyncLeaderboards(System.Action syncLeaderboardsCallback = null)
	{
			// Follows the same order as SyncAchievements: merge service scores first, then report
			// whatever is still unsynced.
			SyncInLeaderboards(
				delegate()
				{
					SyncOutUnsyncedLeaderboards(
						delegate()
						{
							if(syncLeaderboardsCallback != null)
								syncLeaderboardsCallback();
						}
					);
				}
			);
	}
	
	private bool _autoSyncCompletedAchievements = true;
	private bool _autoSyncPostedLeaderboardScores = true;
	
	public void _DEBUG_TEST_SYNC()
	{
		SyncAchievementsAndLeaderboards(delegate(bool result)
		{
			// All sync done!
			MsgBox.Show("All sync done! Result: " + result, true);
		});
		
	}
	
	public void Initialize(bool authenticate, IGameAchievements gameAchievements, IGameLeaderboards gameLeaderboards, IGameServiceManager[] gameServiceManagers)
	{
		if(_initialized == false)
		{
			_gameServiceManagers = new List<IGameServiceManager>(gameServiceManagers);
			
			_achievements = new List<Achievement>(gameAchievements.GetAvailableAchievements());
			
			_leaderboards = new List<Leaderboard>(gameLeaderboards.GetAvailableLeaderboards());

			// Saved data is merged into the default lists built above. Saved entries whose gameId
			// is not in those lists are dropped, and defaults with no saved data keep their
			// initial values.
			LoadAndMergeLocallySavedLeaderboardsAndAchievements();
			
			// Set before the services are initialized, so a second call does not rebuild the lists
			// or subscribe to the Authenticated event twice.
			_initialized = true;
		
			// Initialize and subscribe to service managers
			foreach(IGameServiceManager gameServiceManager in _gameServiceManagers)
			{
				// The initialize callback is left empty; any follow-up work goes through the
				// Authenticated event.
				gameServiceManager.Initialize(// Auto authenticate
											  authenticate,
											  // Authentication callback
											  delegate(GenericGameServiceStatus status)
											  {
											  });
			
				// Every authentication with any service starts a full sync of achievements and
				// leaderboards.
				gameServiceManager.Authenticated += AuthenticatedWithGameService;
			}
		}
		else
		{
			_DebugLog("Already initialized! Call Authenticate() directly if you want to reauthenticate.");
		}
	}
	
	#region event listeners
	private void AuthenticatedWithGameService(IGameServiceManager gameServiceManager)
	{
		SyncAchievementsAndLeaderboards();
	}
	#endregion
	
	private void _DebugLog(string log)
	{
	}

}
