using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZMobile;
using EZReplayKit;

//	General Idea:
//
//	Screens should be initialized when a Go to Screen method is called, passing in any variables needed to initialize them
//	Screens should not persist information... only Managers should...

public class MenuScreenManager : MonoBehaviour
{
	public OptionsMenuScreen optionsMenuScreen;
	public WorldMapScreen worldMapScreen;
	public MsgBoxScreen msgBoxScreen;
	public SinglePlayerDifficultyScreen singlePlayerDifficultyScreen;
	public SelectUnitsScreen selectUnitsScreenBlue;
	public SelectUnitsScreen selectUnitsScreenRed;
	public UnitInfoScreen unitInfoScreen;
	public ChallengeModeScreen challengeModeScreen;
	public UnlockLevelsScreen unlockLevelsScreen;
	public MainScreen mainScreen;
	public MultiPlayerSideSelectScreen sideSelectScreen;
	public LoadingScreen loadingLevelScreen;
	public AnimateItIn moneyBarAnimateItIn;
	public Transform woodBg;
	public Transform transitionUIBlocker;

	Stack<MenuScreen>[] _activeMenuScreens;
	Vector3 _woodBgOffPosition;
	bool _transitionInProgress = false;
	Vector3 _transitionUIBlockerOffPosition;
	Vector3 _transitionUIBlockerOnPosition;

	const string HAVE_TRIED_TO_AUTO_LOGIN_GAME_SERVICES_KEY = "HAVE_TRIED_TO_AUTO_LOGIN_GAME_SERVICES";

	static MenuScreenManager _current = null;
	public static MenuScreenManager Current {
		
		get {
			return _current;
		}
	}

	#region animate money bar

	public void ShowMoneyBar ()
	{
		moneyBarAnimateItIn.BringIn ();
	}

	public void CloseMoneyBar ()
	{
		moneyBarAnimateItIn.BringOut ();
	}

	#endregion

	#region Unity Overrides

	void Awake ()
	{
		_transitionUIBlockerOnPosition = transitionUIBlocker.position;
		_transitionUIBlockerOffPosition = new Vector3 (_transitionUIBlockerOnPosition.x + 30, _transitionUIBlockerOnPosition.y, _transitionUIBlockerOnPosition.z);
		transitionUIBlocker.position = _transitionUIBlockerOffPosition;
		_woodBgOffPosition = woodBg.position;
		_current = this;
	}

	void OnDestroy ()
	{
		_current = null;
	}

	void Start ()	
	{
		_activeMenuScreens = new Stack<MenuScreen>[ 4 ] {
			new Stack<MenuScreen>(),
			new Stack<MenuScreen>(),
			new Stack<MenuScreen>(),
			new Stack<MenuScreen>()
			};

		CloseMoneyBar ();

		//init game services first time in app start

		AppManager.Current.InitGameServices (true);

		if (AppManager.Current.menuLoadedFromLevel != Level.None) {
			//coming back from a level: keep the main screen underneath and return to the map they came from
			mainScreen.Initialize (true);
			if (AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer) {
				AddScreenOnStackDepthWithoutShowing (mainScreen, 1);
				OpenSinglePlayerWorldMap ();
			} else {
				AddScreenOnStackDepthWithoutShowing (mainScreen, 1);
				OpenMultiPlayerWorldMap ();
			}
		} else {
			mainScreen.Initialize (false);
			GoToMenuScreen (mainScreen, 1);
		}

		InvokeUtility.RunActionDelayed (() => MusicManager.Current.StartMenuMusic (), 0.2f, this);
	}

	#endregion

	#region Open Menu Screen Methods	(should only be called by MenuScreen objects)

	public void OpenOptions ()
	{
		MenuScreenManager.Current.GoToMenuScreen (optionsMenuScreen, 1);	//1 will be the menu depth for option to be added on (the current menu depth)
	}

	void CloseOptions ()
	{
		MenuScreenManager.Current.GoBackToPreviousMenuScreen (1);	//1 will be the menu depth for option to be removed from (the menu depth for the open option screen)
	}

	public void OpenSinglePlayerWorldMap ()
	{
		AppManager.Current.activeGameSessionMode = GameSessionMode.SinglePlayer;
		worldMapScreen.Initialize (false);	
		GoToMenuScreen (worldMapScreen, 1);
	}

	public void OpenMultiPlayerWorldMap ()
	{
		AppManager.Current.activeGameSessionMode = GameSessionMode.MultiPlayer;
		worldMapScreen.Initialize (true);	
		GoToMenuScreen (worldMapScreen, 1);
	}

	public void ShowMsgBox (string title, string text, int screenDepth, string buttonText = "Gotya!")
	{
		msgBoxScreen.Initialize (title, text, screenDepth, buttonText);
		GoToMenuScreen (msgBoxScreen, screenDepth);
	}

	public void ShowMsgBox (string title, string text, int screenDepth, System.Action doneCallback, string buttonText = "Gotya!")
	{
		msgBoxScreen.Initialize (title, text, screenDepth, buttonText, doneCallback);
		GoToMenuScreen (msgBoxScreen, screenDepth);
	}

	public void OpenUnitInfoScreen (UnitType forUnitType, PlayerColor playerColor)
	{
		ShowMoneyBar ();
		unitInfoScreen.Initialize (forUnitType, playerColor);
		GoToMenuScreen (unitInfoScreen, 2);
	}

	public void OpenChallengeModeScreen (System.Action<ChallengeMode> callback)
	{
		challengeModeScreen.Initialize (callback);	
		GoToMenuScreen (challengeModeScreen, 2);
	}

	public void GoToMapsScreen ()
	{
		//go back to the map screen they came from
		if (AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer) { 
			OpenSinglePlayerWorldMap ();
		} else {
			OpenMultiPlayerWorldMap ();	
		}
	}

	public void GoToSinglePlayerDifficultyScreen (Level level)
	{
		singlePlayerDifficultyScreen.Initialize (level);
		GoToMenuScreen (singlePlayerDifficultyScreen, 1);
	}

	public void GoToSelectUnitsScreen (PlayerSide forPlayerSide, bool multiplayer)
	{
		if (AppManager.Current.GetPlayerColorForSide (forPlayerSide) == PlayerColor.Blue) {
			selectUnitsScreenBlue.Initialize (forPlayerSide, multiplayer);
			GoToMenuScreen (selectUnitsScreenBlue, 1);
		} else {
			selectUnitsScreenRed.Initialize (forPlayerSide, multiplayer);
			GoToMenuScreen (selectUnitsScreenRed, 1);
		}
	}

	public void GoToUnlockLevelsScreen ()
	{
		unlockLevelsScreen.Initialize ();
		GoToMenuScreen (unlockLevelsScreen, 2);
	}

	public void GoToMultiplayerSelectSidesScreen (Level level)
	{
		sideSelectScreen.Initialize (level);
		GoToMenuScreen (sideSelectScreen, 1);
	}

	#endregion

	#region Transition to a menu screen

	void BlockTurnOnBlocker (bool on)
	{
		if (on) {
			transitionUIBlocker.position = _transitionUIBlockerOnPosition;
		} else {
			transitionUIBlocker.position = _transitionUIBlockerOffPosition;
		}
	}
	
	void GoToMenuScreen (MenuScreen menuScreen, int depth)
	{
		if (_transitionInProgress) {
			return;
		}

		Stack<MenuScreen> menuScreenStackOnDepth = _activeMenuScreens [depth];
		if (menuScreenStackOnDepth != null) {
			_transitionInProgress = true;
			BlockTurnOnBlocker (true);

			MenuScreen oldMenuScreen = null;

			//hide the old one

			if (menuScreenStackOnDepth.Count > 0) {
				oldMenuScreen = menuScreenStackOnDepth.Peek ();
			}

			//if the new screen is the top one on the screen stack... just exit

			if (oldMenuScreen == menuScreen) {
				BlockTurnOnBlocker (false);
				_transitionInProgress = false;
				return;
			}
		
			//push the new screen on the menu stack
			//menu should only be shown if they exist

			menuScreenStackOnDepth.Push (menuScreen);

			if (oldMenuScreen != null) {
				//Want to wait until the activating screen is done to call OnTransitionFrom... 
				//then run the call back

				oldMenuScreen.OnBringOut (() => { 
					//now activate the new screen

					if (menuScreen != null) { 
						UpdateWoodBg (menuScreen, oldMenuScreen);
						menuScreen.OnBringIn ();
						BlockTurnOnBlocker (false);
						_transitionInProgress = false;
					} else {
						BlockTurnOnBlocker (false);
						_transitionInProgress = false;

					}
				});
			
				//initiate the transition out
			
			} else {
				if (menuScreen != null) {
					UpdateWoodBg (menuScreen, oldMenuScreen);
					menuScreen.OnBringIn ();
					BlockTurnOnBlocker (false);
					_transitionInProgress = false;
				}
			}

		}
	}

	void Update ()
	{
		if (_transitionInProgress == false) {
			if (Input.GetKeyUp (KeyCode.Escape)) {
				for (int i = 3; i >= 0; i--) {
					if (i < _activeMenuScreens.Length) {
						Stack<MenuScreen> msS = _activeMenuScreens [i];
						if (msS != null && msS.Count > 0 && msS.Peek () != mainScreen) {
							GoBackToPreviousMenuScreen (i);
							return;
						}
					}
				}
			}
		}
	}

	public void GoBackToPreviousMenuScreen (int depth)
	{
		if (_transitionInProgress) {
			return;
		}


		Stack<MenuScreen> menuScreenStackOnDepth = _activeMenuScreens [depth];
		if (menuScreenStackOnDepth != null) {
			_transitionInProgress = true;
			BlockTurnOnBlocker (true);
		
			//hide the old one
		
			MenuScreen oldMenuScreen = null;
			if (menuScreenStackOnDepth.Count > 0) {
				oldMenuScreen = menuScreenStackOnDepth.Pop ();
			}		
		

			//see if there is an older one on the stack... 
			//it should have been removed from the stack at some point to get it to top 

			MenuScreen newMenuScreen = null;
			if (menuScreenStackOnDepth.Count > 0) {
				newMenuScreen = menuScreenStackOnDepth.Peek ();
			}		

			if (oldMenuScreen == newMenuScreen) {
				BlockTurnOnBlocker (false);
				_transitionInProgress = false;
				return;
			}
		
			if (oldMenuScreen != null) {
				//Want to wait until the activating screen is done to call OnTransitionFrom... 
				//then run the call back
			
				oldMenuScreen.OnBringOut (() => { 
					//now activate the new screen
					if (newMenuScreen != null) { 
						UpdateWoodBg (newMenuScreen, oldMenuScreen);
						newMenuScreen.OnBringIn ();
						BlockTurnOnBlocker (false);
						_transitionInProgress = false;
					} else {
						BlockTurnOnBlocker (false);
						_transitionInProgress = false;
					}});
			} else {
				if (newMenuScreen != null) {
					UpdateWoodBg (newMenuScreen, oldMenuScreen);
					newMenuScreen.OnBringIn ();
					BlockTurnOnBlocker (false);
					_transitionInProgress = false;
				}
			}
		}
	}

	public void JumpToMenuScreenAndClearOthers (MenuScreen newMenuScreen, int depth)
	{
		Stack<MenuScreen> menuScreenStackOnDepth = _activeMenuScreens [depth];

		MenuScreen oldMenuScreen = menuScreenStackOnDepth.Pop ();
		menuScreenStackOnDepth.Clear ();

		menuScreenStackOnDepth.Push (mainScreen);

		if (oldMenuScreen != null && oldMenuScreen != newMenuScreen) {
			menuScreenStackOnDepth.Push (newMenuScreen);
		}

		if (oldMenuScreen != null) {
			menuScreenStackOnDepth.Push (oldMenuScreen);
		}

		GoBackToPreviousMenuScreen (depth);
	
	}

	void AddScreenOnStackDepthWithoutShowing (MenuScreen newMenuScreen, int depth)
	{
		Stack<MenuScreen> menuScreenStackOnDepth = _activeMenuScreens [depth];
		if (menuScreenStackOnDepth != null) {
			menuScreenStackOnDepth.Push (newMenuScreen);	
		}
	}

	#endregion

	void UpdateWoodBg (MenuScreen newMenuScreen, MenuScreen oldMenuScreen)
	{
		//should only change wood bg if it needs to be changed
		if (newMenuScreen.useWoodBg == true) {
			woodBg.transform.position = new Vector3 (0, _woodBgOffPosition.y, 0);
		} else {
			woodBg.transform.position = _woodBgOffPosition;
		}
	}

	void GoToCompanySite ()
	{
		AppManager.Current.Track (TrackEvents.OpenWebsite);
		string url = "http://www.studio.example";
		Application.OpenURL (url);
	}

	void GoToFacebookSite ()
	{
		AppManager.Current.Track (TrackEvents.OpenFacebook);
		string url = "http://www.facebook.com/000000000000000";
		Application.OpenURL (url);
	}

	void GoToTwitterSite ()
	{
		AppManager.Current.Track (TrackEvents.OpenTwitter);
		string url = "http://www.twitter.com/ExampleStudio";
		Application.OpenURL (url);
	}

	void GoToEveryplay ()
	{
		if (Everyplay.SharedInstance.IsSupported ()) {
			AppManager.Current.Track (TrackEvents.OpenEveryplay);

			//track achievement
			GameAchievementsManager.Current.WatchedReplay ();

			Everyplay.SharedInstance.Show ();
		}
	}

	void GoToLeaderboardsView ()
	{
		AppManager.Current.Track (TrackEvents.OpenLeaderboardsView);

		GameServiceType currentGameServiceType = GameServiceType.Unknown;
		#if UNITY_ANDROID
		currentGameServiceType = GameServiceType.GooglePlayGameServices;
		#endif
		GameServicesManager.Current.ShowLeaderboards (currentGameServiceType, GameServicesTimeScope.AllTime, null);
	}

	void GoToAchievementsView ()
	{
		AppManager.Current.Track (TrackEvents.OpenAchievementsView);

		GameServiceType currentGameServiceType = GameServiceType.Unknown;
		#if UNITY_ANDROID
		currentGameServiceType = GameServiceType.GooglePlayGameServices;
		#endif
		GameServicesManager.Current.ShowAchievements (currentGameServiceType, null);
	}

	void GoToAppleGameCenter ()
	{
	}

	void GoToAndroidGameServices ()
	{
		Debug.Log ("Open game services leaderboards");
		AppManager.Current.Track (TrackEvents.OpenGameServices);
		GameServicesManager.Current.ShowLeaderboards (GameServiceType.GooglePlayGameServices, GameServicesTimeScope.AllTime, null);
	}

	#region User did something


	#region Start Tutorial Level

	public void StartTutorial ()
	{
		AppManager.Current.clearTutorialProgress = true;
		AppManager.Current.currentLevel = Level.Level1;
		AppManager.Current.activeGameSessionMode = GameSessionMode.SinglePlayer;
		AppManager.Current.currentLevelDifficulty = DifficultyMode.Casual;
		AppManager.Current.currentLevelChallenge = ChallengeMode.None;

		AppManager.Current.leftPlayerColor = PlayerColor.Red;
		AppManager.Current.LeftPlayerSelectedUnits = AppManager.Current.GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes (new UnitType[] {
			UnitType.Peasant,
			UnitType.Footman,
			UnitType.Archer,
			UnitType.Knight
		});

		AppManager.Current.rightPlayerColor = PlayerColor.Blue;
		AppManager.Current.RightPlayerSelectedUnits = AppManager.Current.GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes (new UnitType[] {
			UnitType.Peasant,
			UnitType.Footman,
			UnitType.Archer,
			UnitType.Knight
		});

		StartGame ();
	}

	#endregion

	#region Start Current Level from Current Level Settings


	//should be called from select units screen
	public void StartGame ()
	{
		StartCoroutine (StartGameCR ());
	}

	IEnumerator StartGameCR ()
	{
		loadingLevelScreen.Initialize (CRGameSettingsManager.Current.GetActiveGameSettings ().GetRandomTip ());
		GoToMenuScreen (loadingLevelScreen, 1);

		float musicFadeoutTime = 0.3f;
		MusicManager.Current.FadeVolume (0, musicFadeoutTime);

		//wait for above screen to transition + attack posture transition time
		float waitTime = loadingLevelScreen.bottomAnimateIn.animateInDuration * 2;
		yield return new WaitForSeconds (waitTime);

		AppManager.Current.GoToLevel (AppManager.Current.currentLevel);
	}

	#endregion
	#endregion
}
