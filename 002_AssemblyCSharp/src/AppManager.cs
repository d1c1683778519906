/*
 * Holds app-wide session state as a scene singleton: the chosen level, difficulty, player colors,
 * each side's unit roster, and the Everyplay recording toggle kept in PlayerPrefs. Awake publishes
 * the instance through Current and reads the toggle. Start then runs Initialize, which brings up
 * the other managers in a fixed order and takes the first stored player profile. Roster helpers
 * build SelectedUnit lists with no upgrades, with the current profile's upgrades, or with given
 * upgrade levels, and random rosters always lead with a Peasant. Level unlock checks, scene
 * changes and tracking calls also run here, mostly through the shared Current instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a unit type with the upgrade settings it plays with; Serializable so Unity can show and
/// store lists of it in the inspector.
/// </summary>
[Serializable]
public class SelectedUnit {
	public UnitType unitType;
	public UnitUpgradeSettings unitUpgradeSettings;
}

public class AppManager : AppManagerBase
{
	
	#region SETTINGS
		
	private const string EVERYPLAY_ENABLED_KEY = "EVERYPLAY_ENABLED";
	private const string HAVE_STARTED_FIRST_LEVEL_ONCE_IN_SP_KEY = "HAVE_PLAYED_ONCE";
	private const string GOOGLE_PLUS_CLIENT_ID = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
	
	public string facebookAppId = "YOUR_FACEBOOK_APP_ID";
	public string facebookLinkToGame = string.Empty;
	
	public GameSessionMode activeGameSessionMode;
	
	public Level currentLevel;
	public PlayerColor rightPlayerColor;
	public PlayerColor leftPlayerColor = PlayerColor.Red;
	
	public DifficultyMode currentLevelDifficulty;
	public ChallengeMode currentLevelChallenge;
	public DifficultyMode lastSinglePlayerDifficultyMode = DifficultyMode.None;
	
	public Level menuLoadedFromLevel;
	public bool clearTutorialProgress;
	
	/// <summary>
	/// Assigning a list stores that same list and sorts it in place by the offline settings' unit
	/// sort index, so the caller's list is reordered too; items added later through the getter are
	/// not re-sorted.
	/// </summary>
	private List<SelectedUnit> _leftPlayerSelectedUnits = new List<SelectedUnit>();
	public List<SelectedUnit> LeftPlayerSelectedUnits {
		get {
			return _leftPlayerSelectedUnits; 
		}
		set {
			this._leftPlayerSelectedUnits = value;
			SortUnitSelection(this._leftPlayerSelectedUnits);
		}
	}
	
	private List<SelectedUnit> _rightPlayerSelectedUnits = new List<SelectedUnit>();
	public List<SelectedUnit> RightPlayerSelectedUnits {
		get {
			return _rightPlayerSelectedUnits; 
		}
		// Same rule as the left side: the assigned list is kept by reference and sorted in place.
		set {
			this._rightPlayerSelectedUnits= value;
			SortUnitSelection(this._rightPlayerSelectedUnits);
		}
	}
	
	/// <summary>
	/// Linear scan that matches on unit type only and ignores upgrade settings; an empty list
	/// returns false.
	/// </summary>
	public bool IsUnitSelected(UnitType unitType,  List<SelectedUnit> selectedUnits) {
		foreach (SelectedUnit selectedUnit in selectedUnits) {
			if (selectedUnit.unitType == unitType) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Each type gets a newly constructed UnitUpgradeSettings, so duplicate types in the input
	/// yield separate entries, each with its own settings object.
	/// </summary>
	public List<SelectedUnit> GetSelectedUnitsListWithNoUpgradesBasedOnUnitTypes(UnitType[] unitTypes) {
		List<SelectedUnit> list = new List<SelectedUnit>();
		foreach (UnitType type in unitTypes) {
			SelectedUnit item = new SelectedUnit();
			item.unitType = type;
			item.unitUpgradeSettings = new UnitUpgradeSettings();
			list.Add(item);
		}
		return list;
	}
	
	public List<SelectedUnit> GetSelectedUnitsListWithPlayerUpgradesBasedOnUnitTypes(UnitType[] unitTypes) {
		List<SelectedUnit> list = new List<SelectedUnit>();
		foreach (UnitType type in unitTypes) {
			
			SelectedUnit item = new SelectedUnit();
			item.unitType = type;
			// The upgrade level comes from the current player profile and is mapped to settings
			// through the active game settings, so Current and its currentPlayerProfile must
			// already be set.
			int upgradeLevel = Current.currentPlayerProfile.GetUpgradeLevelForUnit(item.unitType);
			item.unitUpgradeSettings = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitUpgradeSettingsForUpgradeLevel(item.unitType, upgradeLevel);
			list.Add(item);
		}
		return list;
	}
	
	public List<SelectedUnit> GetSelectedUnitsListBasedOnSelectedUnitSettings(List<SelectedUnitSetting> selectedUnitSettings) {
			List<SelectedUnit> list = new List<SelectedUnit>();
		foreach (SelectedUnitSetting setting in selectedUnitSettings) {
			
			SelectedUnit item = new SelectedUnit();
			item.unitType = setting.unitType;
			// Uses the upgrade level stored in each setting rather than the player's profile, so
			// the roster reflects whatever levels the caller supplies.
			item.unitUpgradeSettings = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitUpgradeSettingsForUpgradeLevel(item.unitType, setting.upgradeLevel);
			list.Add(item);
		}
		return list;
	}
		
	#endregion
	
	#region PROPERTIES
	
	private static AppManager _current = null;
	public static AppManager Current {
		get { return _current; }
	}
	
	private string _everyplayLastThumbnailPath = string.Empty;
	public string EveryplayLastThumbnailPath {
		get {
			// The flag is read through Current, so the path is empty whenever recording is
			// disabled or unsupported, even if a thumbnail path was stored earlier.
			if (AppManager.Current.EveryplayEnabled) {
				return _everyplayLastThumbnailPath;
			} else {
				return string.Empty;
			}
		}
	}
	
	private bool _everyplayEnabled;
	public bool EveryplayEnabled {
		get {
			// Requires both device support and the stored preference, so enabling the preference
			// with SetEveryplayEnabled does not make an unsupported device report enabled.
			if (AppManager.Current.EveryplaySupported && _everyplayEnabled) {
				return true;
			} else {
				return false;
			}
		}
	}
	
	public bool EveryplaySupported {
		get {
			// Support needs a shared Everyplay instance that reports itself supported, and also a
			// high-end device.
			if (Everyplay.SharedInstance != null && Everyplay.SharedInstance.IsSupported()) {
				return IsHighEndDevice;
			} else {
				return false;
			}		
		}
	}

	public bool IsHighEndDevice {
		get {
			// Fixed to true, so every device passes the high-end checks in EveryplaySupported and
			// Awake.
			bool isHighEndDevice = true;
			
			return isHighEndDevice;
		}
	}
	
	#endregion
	
	#region MONOBEHAVIOUR
	
	private void Awake()
	{
		// Current must be set first, because the next line already reads the device check through
		// it.
		_current = this;
		
		if (AppManager.Current.IsHighEndDevice) {
			// A missing key defaults to 1, so recording starts enabled; any stored value other
			// than 1 disables it.
			int everyplayEnabled = PlayerPrefs.GetInt(EVERYPLAY_ENABLED_KEY, 1);
		
			if (everyplayEnabled == 1) {
				_everyplayEnabled = true;
			} else {
				_everyplayEnabled = false;
			}
		} else {
			_everyplayEnabled = false;
		}
	}
	
	/// <summary>
	/// Any side other than Right gets the left color.
	/// </summary>
	public PlayerColor GetPlayerColorForSide(PlayerSide playerSide) {
		if (playerSide == PlayerSide.Right) {
			return rightPlayerColor;
		} else {
			return leftPlayerColor;
		}
	}
	
	private void OnEnable()
	{
		if (Everyplay.SharedInstance.IsSupported()) {
			Everyplay.SharedInstance.ThumbnailReadyAtFilePath += this.OnEveryplayThumbnailReadyAtFilePath;
		}
	}
	
	private void OnDisable()
	{
	}
	
	private void OnDestroy()
	{
		// Unsubscribes the thumbnail handler and clears Current, so code reading the singleton
		// after destruction gets null rather than this object.
		if (Everyplay.SharedInstance != null && Everyplay.SharedInstance.IsSupported()) {
            Everyplay.SharedInstance.ThumbnailReadyAtFilePath -= this.OnEveryplayThumbnailReadyAtFilePath;
        }
		
		_current = null;
	}
	
	private void Start()
	{
		Initialize();
	}
	
	#endregion
	
	private void Initialize() 
	{
		if (AppManager.Current.EveryplaySupported) {
			Everyplay.SharedInstance.ThumbnailReadyAtFilePath += this.OnEveryplayThumbnailReadyAtFilePath;
		}
		
		// The encrypted prefs store is set up here, ahead of the profile, options and purchase
		// managers that follow.
		EncryptedPlayerPrefs.Initialize(new string[] {"ENCRYPTION_KEY_1", "ENCRYPTION_KEY_2", "ENCRYPTION_KEY_3",
		"ENCRYPTION_KEY_4", "ENCRYPTION_KEY_5", "ENCRYPTION_KEY_6", "ENCRYPTION_KEY_7",
        "ENCRYPTION_KEY_8", "ENCRYPTION_KEY_9", "ENCRYPTION_KEY_10"});
		
		IdManager.Current.Initialize();
		FacebookCombo.init();
		BribetiaHTTP.Current.Initialize(gameNameIdentifier, gameVersionNumber);
		
		// The profile is cleared and then taken from the first entry already in
		// PlayerProfileManager's list, before that manager's own Initialize runs; the as cast
		// leaves it null when that entry is not a CastleRaidPlayerProfile.
		this.currentPlayerProfile = null;
		if (PlayerProfileManager.Current.playerProfiles.Count > 0) {
			this.currentPlayerProfile = PlayerProfileManager.Current.playerProfiles[0] as CastleRaidPlayerProfile;
		}
		PlayerProfileManager.Current.Initialize();

		MultiPlayerOptionsManager.Current.Initialize();
		
		GameIAPs gameIAPs = new GameIAPs();
		// Purchase validation is pointed at the host held by GameBribetiaManager, with the
		// /iap/validate path.
		IAPVerificationChecker iapChecker = new IAPVerificationChecker(true, GameBribetiaManager.Current.host, "/iap/validate");
		
		IAPManager.Current.Initialize(gameIAPs, true, iapChecker, null, null);
		
		// A missing profile only raises a warning box; initialization still continues.
		if (this.currentPlayerProfile == null) {
			MsgBox.Show("Warning! Could not get a player profile!");
		}

		GameBribetiaManager.Current.Initialize();
		// Tracking data is posted through GameBribetiaManager, which is initialized on the line
		// before.
		HummingbirdTracker.Current.Initialize(this.gameNameIdentifier, 
			this.testAds, 
			jsonData => GameBribetiaManager.Current.PostTrack(jsonData)
		);
		CRGameSettingsManager.Current.Initialize();
		this.askForReview.Initialize(this.gameVersionNumber);
		
		SoundManager.Current.Initialize();		
		FadeToBlack.Current.Initialize(7.5f);
	}
	
	private bool _gameServicesInited = false;
	/// <summary>
	/// Runs at most once per instance: the flag is set before the managers are created, so a later
	/// call returns at once even if this first run failed partway. Only the Google game service is
	/// registered.
	/// </summary>
	public void InitGameServices(bool autologin)
	{
		if (_gameServicesInited) return;
		
		_gameServicesInited = true;
		
		var gameAchievements = new GameAchievements();
		var gameLeaderboards = new GameLeaderboards();
		
		IGameServiceManager[] gameServices = new IGameServiceManager[]{new GoogleGameServiceManager(GOOGLE_PLUS_CLIENT_ID)};
		GameServicesManager.Current.Initialize(autologin, gameAchievements, gameLeaderboards, gameServices);
	}
	
	/// <summary>
	/// Writes and saves the preference only when the value actually changes; repeated calls with
	/// the same value do nothing.
	/// </summary>
	public void SetEveryplayEnabled(bool enabled)
	{
		if (enabled && _everyplayEnabled == false) { // Enabling
			_everyplayEnabled = true;
			PlayerPrefs.SetInt(EVERYPLAY_ENABLED_KEY, 1);
			PlayerPrefs.Save();
		} else if (!enabled && _everyplayEnabled == true){
			_everyplayEnabled = false;
			PlayerPrefs.SetInt(EVERYPLAY_ENABLED_KEY, 0);
			PlayerPrefs.Save();
		}
	}
	
	public bool HaveStartedFirstLevelOnceInSingleplayer()
	{
		// Only a stored 1 counts as started; a missing key defaults to 0.
		int haveStarted = PlayerPrefs.GetInt(HAVE_STARTED_FIRST_LEVEL_ONCE_IN_SP_KEY, 0);
		
		if (haveStarted == 1) {
			return true;
		} else {
			return false;
		}
	}
	
	public void SetHaveStartedFirstLevelOnceInSingleplayer() 
	{
		PlayerPrefs.SetInt(HAVE_STARTED_FIRST_LEVEL_ONCE_IN_SP_KEY, 1);
		PlayerPrefs.Save();
	}
	
	public bool TryToShowAskForReview() {
		return this.askForReview.TryToAsk();
	}
	
	// ASK FOR REVIEW		
	public AskForReview askForReview;
		
	// LAST GAME RESULT
	public GameSessionResult lastGameSessionResult;
	
	// PLAYER PROFILE 
	public CastleRaidPlayerProfile currentPlayerProfile;
	
	#region CASTLE RAID SPECIFIC
	
	/// <summary>
	/// Orders units by ascending sort index from the offline game settings; List.Sort is not
	/// stable, so units with equal indices may swap places.
	/// </summary>
	private void SortUnitSelection( List<SelectedUnit> selectedUnits) {
		selectedUnits.Sort(
			delegate (SelectedUnit u1, SelectedUnit u2) {
				int unitSortIndexA = CRGameSettingsManager.Current.offlineGameSettings.GetUnitSortIndex(u1.unitType);
				int unitSortIndexB = CRGameSettingsManager.Current.offlineGameSettings.GetUnitSortIndex(u2.unitType);
				return unitSortIndexA.CompareTo(unitSortIndexB);
			}
		);
	}
	
	/// <summary>
	/// Time scale is reset to 1 before leaving so a paused level does not leave the menu frozen,
	/// and the level being left is recorded in menuLoadedFromLevel.
	/// </summary>
	public void GoToMenu() {
		MusicManager.Current.StopAndResetMusic();
		Time.timeScale = 1f;
		AppManager.Current.menuLoadedFromLevel = AppManager.Current.currentLevel;
		Application.LoadLevel("Menu");
	}
		
	/// <summary>
	/// The target level is stored before its scene name is resolved, so currentLevel already names
	/// the new level while it loads.
	/// </summary>
	public void GoToLevel(Level level) {
		MusicManager.Current.StopAndResetMusic();
		Time.timeScale = 1f;
		AppManager.Current.currentLevel = level;
		string levelScene = Levels.GetLevelSceneName(AppManager.Current.currentLevel);
		Application.LoadLevel(levelScene);
	}	
		
	#endregion
	
	#region EVERYPLAY 
	
	/// <summary>
	/// Keeps only the latest path; the getter hides it while recording is disabled.
	/// </summary>
	private void OnEveryplayThumbnailReadyAtFilePath(string path)
    {
        _everyplayLastThumbnailPath = path;
    }
	
	#endregion
	
	#region MISC
	
	/// <summary>
	/// Tags use the current player's profile upgrade level, not each SelectedUnit's own upgrade
	/// settings, and are then sorted as strings. Example: Knight at level 2 and Archer at level 0
	/// give Archer_0 then Knight_2.
	/// </summary>
	public string[] GetUnitUpgrades (List<SelectedUnit> units) {
		List<string> everyPlayTags = new List<string>();
			
		foreach (SelectedUnit unit in units) {
			
			UnitProfile unitProfile = AppManager.Current.currentPlayerProfile.GetUnitProfileByUnitType(unit.unitType);
			var roster = unit.unitType.ToString();
			roster += "_" + unitProfile.upgradeLevel.ToString(); 
			everyPlayTags.Add(roster);
		}
		
		everyPlayTags.Sort();
		
		return everyPlayTags.ToArray();
	}
	
	/// <summary>
	/// Joins those tags with commas, for example Archer_0,Knight_2.
	/// </summary>
	public string GetSortedRosterWithUnitUpgrades(List<SelectedUnit> selected) {
		string[] everyPlayTags = GetUnitUpgrades(selected);
		return string.Join(",", everyPlayTags);
	}
	
	public UnitType[] GetAvailableUnitTypes() {
		// The fixed pool used for random rosters; Peasant is in it but is handled separately
		// there.
		UnitType[] acceptedUnitTypes = new UnitType[] { UnitType.Peasant, UnitType.Footman, UnitType.Archer, UnitType.Knight, UnitType.Wizard, UnitType.Tank, UnitType.Rogue, UnitType.Warlock, UnitType.Demolition };
		return acceptedUnitTypes;
	}
	
	public List<SelectedUnit> GetRandomRosterFromAvailableUnits() {
		return GetRandomRosterFromAllUnits(true);
	}
	
	/// <summary>
	/// Builds a Peasant plus up to four distinct other units drawn without replacement. With
	/// skipLockedAndNotPurchased set, only types passing IsUnitValidForSelection are eligible, and
	/// with fewer than four left the roster is shorter: two valid units give three entries. Every
	/// entry gets default UnitUpgradeSettings.
	/// </summary>
	public List<SelectedUnit> GetRandomRosterFromAllUnits(bool skipLockedAndNotPurchased) {
		
		List<UnitType> remainingUnits = new List<UnitType>();
		UnitType[] availableUnitTypes = GetAvailableUnitTypes();
		foreach (UnitType currentUnitType in availableUnitTypes) {
			if (currentUnitType == UnitType.Peasant) {
				continue;
			}
			
			if (skipLockedAndNotPurchased == false) { // Add all
				remainingUnits.Add(currentUnitType);
			} else { // Only add available
				if (IsUnitValidForSelection(currentUnitType)) {
					remainingUnits.Add(currentUnitType);
				}
			}
		}
		
		List<SelectedUnit> randomRoster = new List<SelectedUnit>();
		
		/* MAKE SURE WE'RE USING THE PEASANT */
		SelectedUnit peasantSelectedUnitAll = new SelectedUnit();
		peasantSelectedUnitAll.unitType = UnitType.Peasant;
		peasantSelectedUnitAll.unitUpgradeSettings = new UnitUpgradeSettings();
		randomRoster.Add(peasantSelectedUnitAll);
		
		// Make sure we don't have the peasant available in the next choices
		remainingUnits.Remove(UnitType.Peasant);
		
		/* ADD 4 OTHER UNITS */
		for (int i = 0; i < 4; i++) {
			if (remainingUnits.Count <= 0) {
				break; // End of available units
			}
			
			// With int arguments Range excludes the upper bound, so the index is always inside the
			// list, and removing the pick prevents duplicates.
			int randomUnitIndex = UnityEngine.Random.Range(0, remainingUnits.Count);
			UnitType unitType = remainingUnits[randomUnitIndex];
			remainingUnits.RemoveAt(randomUnitIndex);
			
			SelectedUnit selectedUnitAll = new SelectedUnit();
			selectedUnitAll.unitType = unitType;
			selectedUnitAll.unitUpgradeSettings = new UnitUpgradeSettings();
			
			randomRoster.Add(selectedUnitAll);
		}

		return randomRoster;
	}
	
	/// <summary>
	/// A unit is valid when it is unlocked and purchased, or in a multiplayer session when it is
	/// unlocked for multiplayer.
	/// </summary>
	public bool IsUnitValidForSelection(UnitType unitType) {
		
		UnitProfile profile = currentPlayerProfile.GetUnitProfileByUnitType(unitType);
		
		if ( (profile.locked == false && profile.purchased == true) ||
			(AppManager.Current.activeGameSessionMode == GameSessionMode.MultiPlayer && profile.unlockedMultiplayer == true) ) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Like GetSortedRosterWithUnitUpgrades but with type names only: Knight and Archer give
	/// Archer,Knight.
	/// </summary>
	public string GetSortedRoster(List<SelectedUnit> selected) {
		List<string> everyPlayTags = new List<string>();
			
		foreach (SelectedUnit unit in selected) {
			everyPlayTags.Add(unit.unitType.ToString());
		}
		
		everyPlayTags.Sort();

		return string.Join(",", everyPlayTags.ToArray());
	}
	
	/// <summary>
	/// Completed levels, multiplayer-unlocked levels during a multiplayer session, Tutorial and
	/// Level1 are always unlocked; any other level unlocks once the progression entry it looks up
	/// is completed.
	/// </summary>
	public bool IsLevelUnlocked(LevelProgress levelProgress) {	
		if (IsLevelCompleted(levelProgress) || IsLevelUnlockedInMulitplayer(levelProgress)) {
			return true;
		}
		if (levelProgress.level == Level.Tutorial || levelProgress.level == Level.Level1) {
			return true;
		} else {
			// Try to find the one before
			int currentLevelIndex = (int)levelProgress.level;
			// Looks up progression at the level's enum value minus two: a level whose value is 5
			// checks progression index 3.
			int progressionLevelIndex = currentLevelIndex-2;
			
			LevelProgress progression = this.currentPlayerProfile.GetLevelProgression(progressionLevelIndex);
			
			if (IsLevelCompleted(progression)) {
				return true;	
			}
		}
		return false;
	}
	
	/// <summary>
	/// Beating any single difficulty counts as completed; with no progression items the level is
	/// not completed.
	/// </summary>
	public bool IsLevelCompleted(LevelProgress levelProgress) {
		foreach (DifficultyItem progressionItem in levelProgress.progressionItems)
		{
			if (progressionItem.defeated) {
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsLevelUnlockedInMulitplayer(LevelProgress levelProgress) {
		foreach (DifficultyItem progressionItem in levelProgress.progressionItems)
		{
			// Only counts during a multiplayer session; otherwise the result is always false.
			if (progressionItem.unlockedMultiplayer && AppManager.Current.activeGameSessionMode == GameSessionMode.MultiPlayer) {
				return true;
			}
		}
		
		return false;
	}
	
	/**
	 * Assumes already defeated levels
	 */
	public DifficultyMode HighestBeatenDifficulty(LevelProgress levelProgress) {
		// Starts below any enum value so the first defeated item wins; with nothing defeated the
		// result stays None. Otherwise it returns whichever defeated mode has the larger integer
		// value.
		int highestDifficulty = -1;
		DifficultyMode highestDifficultyMode = DifficultyMode.None;
		
		foreach (DifficultyItem progressionItem in levelProgress.progressionItems) {
			if (progressionItem.defeated) {
				if ((int)progressionItem.difficultyMode > highestDifficulty) {
					highestDifficultyMode = progressionItem.difficultyMode;
					highestDifficulty = (int)progressionItem.difficultyMode;
				}
			}
		}
		return highestDifficultyMode; 
	}
	
	/// <summary>
	/// Sends a single key and value; non-release builds also tag the event with debug=true, which
	/// overwrites a caller key named debug.
	/// </summary>
	public void Track(TrackEvents ev, string key, string val) {
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		parameters[key] = val;
		
		if (!MelneVelManager.Current.releaseBuild) {
			parameters["debug"] = "true";
		}
				
		HummingbirdTracker.Current.TrackEvent(ev.ToString(), parameters);
	}
	
	/// <summary>
	/// Release builds send the event with no parameters; other builds go through the overload above
	/// with debug=true.
	/// </summary>
	public void Track(TrackEvents ev) {
		if (!MelneVelManager.Current.releaseBuild) {
			Track(ev, "debug", "true");
		}
		else {
			HummingbirdTracker.Current.TrackEvent(ev.ToString());
		}
	}
	
	/// <summary>
	/// Writes debug and confVersion into the caller's own dictionary, so it comes back modified and
	/// any existing entries under those keys are replaced.
	/// </summary>
	public void Track(TrackEvents ev, Dictionary<string, string> parameters) {
		if (!MelneVelManager.Current.releaseBuild) {
			parameters["debug"] = "true";
		}
		
		parameters["confVersion"] = CRGameSettingsManager.Current.GetActiveGameSettings().configVersion;
		
		HummingbirdTracker.Current.TrackEvent(ev.ToString(), parameters);
	}
	
	#endregion MISC
}
