/*
 * Presents the world map as a scroll list that holds one map item, and handles entering and
 * leaving it. Initialize creates the map item once, rebuilds its particle systems on every call
 * and scrolls to the current single-player level. OnBringIn initializes the banners, then either
 * plays a one-time reveal animation or restores the saved scroll position. Leaving through
 * OnBringOut or the back button stops the animation, resets the scroll, hides the banners and
 * turns controls back on. While the map is visible, a message listener refreshes the banners when
 * all levels are unlocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldMapScreen : MenuScreen
{
    /// <summary>
    /// Timings in seconds for the first-visit reveal: a pause, the forward scroll, a second pause,
    /// then the eased scroll back.
    /// </summary>
    private const float SCROLL_START_DELAY = 0.5f;
    private const float SCROLL_DURATION = 5f;
    private const float SCROLL_BACK_DELAY = 0.5f;
    private const float SCROLL_BACK_DURATION = 1f;

    /// <summary>
    /// PlayerPrefs key set to 1 once the reveal has started. A missing key reads as 0, so the
    /// reveal runs only on the first visit.
    /// </summary>
    private const string HAS_SHOWN_MAP_KEY = "HAS_SHOWN_MAP_KEY";


    /**** Editor Variables ****/
    public UIScrollList mapScrollList;
    public GameObject worldMapPrefab;
	public UIButton backButton;    
	public UIButton leaderboardsButton;

    public DeviceModifier[] scrollListPaddingsAtEnd;
		
    /**** Private Variables ****/
    private WorldMapListContainer _worldmap;
    private bool _initialized = false;
    private bool _multiplayer;
    private bool _worldMapIsVisible;
    /// <summary>
    /// Scroll position restored by OnBringIn when no reveal runs. Initialize sets it from the
    /// current level, and OnBringOut sets it from the list.
    /// </summary>
    private float _exitScrollPos;


    /**** Functions ****/
    void OnEnable()
    {
        Messenger.AddListener("NotifyAllLevelsUnlocked", OnNotifyAllLevelsUnlocked);
    }

    void OnDisable()
    {
        // Removing the listener here means a disabled screen receives no unlock notifications.
        Messenger.RemoveListener("NotifyAllLevelsUnlocked",OnNotifyAllLevelsUnlocked);
    }

    void OnNotifyAllLevelsUnlocked()
    {
        // Ignored while the map is hidden; the next OnBringIn initializes every banner again
        // anyway.
        if (_worldMapIsVisible && _worldmap != null)
        {
            foreach (LevelBanner banner in _worldmap.GetAllLevelBanners())
            {
                banner.Initialize(AppManager.Current.activeGameSessionMode == GameSessionMode.MultiPlayer);
                banner.UpdateBanner(false);
            }
        }
    }

    void Start()
    {
        if (MelneVelManager.IsLoaded)
        {
            Initialize(false);
        }
    }

    public void Initialize(bool multiplayer)
    {
        _worldMapIsVisible = false;

        _multiplayer = multiplayer;
        _exitScrollPos = 0;
        
        if (_multiplayer)
        {
            AppManager.Current.Track(TrackEvents.OpenWorldMapMultiPlayer);
        }
        else
        {
            AppManager.Current.Track(TrackEvents.OpenWorldMapSinglePlayer);
        }

        if (!_initialized)
        {
            // Done once, together with the map item, because the padding and the list item persist
            // across calls.
            SetupScrollListEndSpacing();

            UIListItemContainer newListItem = InstantiateUtility.Instantiate<UIListItemContainer>(worldMapPrefab, false);
            mapScrollList.AddItem(newListItem);
            
            _worldmap = newListItem.GetComponent<WorldMapListContainer>();
            
            backButton.actionToInvoke = OnBackButtonClicked;
            
            leaderboardsButton.actionToInvoke = OnGameCenterButtonClicked;

            _initialized = true;
        }

        // Runs on every call: the banners are built only once, but particle systems destroyed on
        // the last exit are created again here.
        _worldmap.Initialize();

        // Scroll to current level
        DifficultyMode mode = AppManager.Current.lastSinglePlayerDifficultyMode;
        int level = (int)AppManager.Current.currentLevel;

        // Only single-player levels 1 to 20 with a difficulty set give a position, scaled to the 0
        // to 1 range. Example: level 5 gives 5 / 20 = 0.25, and level 20 gives 1. In every other
        // case the list starts at the top and the saved position stays 0.
        if (AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer
            && mode != DifficultyMode.None && level > 0 && level <= 20)
        {
            _exitScrollPos = level / 20.0f;
            mapScrollList.ScrollListTo(_exitScrollPos);
        }
        else
        {
            mapScrollList.ScrollListTo(0);
        }
    }

    /// <summary>
    /// The first modifier whose family name matches the device wins. With no match, the list keeps
    /// its current end spacing.
    /// </summary>
    private void SetupScrollListEndSpacing()
    {
        DeviceType deviceType = MelneVelManager.GetUsedDeviceType();
        foreach (DeviceModifier deviceModifier in scrollListPaddingsAtEnd)
        {
            if (ScreenDevicePlacementModifier.GetDeviceFamilyNameFromDeviceType(deviceType) == deviceModifier.deviceFamily.ToString())
            {
                mapScrollList.extraEndSpacing = deviceModifier.xOffset;
                mapScrollList.UpdateCamera();
                break;
            }
        }
    }

    public override void OnBringIn()
    {
        _worldMapIsVisible = true;

        // reset the multiplayer options
        if (MultiPlayerOptionsManager.Current != null)
        {
            MultiPlayerOptionsManager.Current.ResetAllOptions();
        }
        
        ShowScrollAnimationIfNeeded();

        SoundManager.Current.Play(GameSounds.WindLoop);

        base.OnBringIn();
    }
    
    public override void OnBringOut(Action doneCallback)
    {
        // Captured before StopAndCleanup resets the list to 0, so it holds the position the user
        // left at.
        _exitScrollPos = mapScrollList.ScrollPosition;
        StopAndCleanup();
        base.OnBringOut(doneCallback);
    }

    private void StopAndCleanup()
    {
        // Stops a reveal in progress. Controls are turned back on below because the reveal turns
        // them off.
        StopAllCoroutines();
        mapScrollList.ScrollListTo(0); // reset scrollposition
        _worldmap.StopAllAnimationsAndParticleSystem();
        _worldmap.HideAllBannersAndDots();
        EnableBannerControls(true);
        SoundManager.Current.Stop(GameSounds.WindLoop, 0.5f);
        _worldMapIsVisible = false;
    }

    private void EnableBannerControls(bool enable)
    {
        mapScrollList.controlIsEnabled = enable;
        _worldmap.EnableBannerControls(enable);
    }

    private void ShowScrollAnimationIfNeeded()
    {
        foreach (LevelBanner banner in _worldmap.GetAllLevelBanners())
        {
            banner.Initialize(AppManager.Current.activeGameSessionMode == GameSessionMode.MultiPlayer);
        }

        // The flag is saved before the coroutine starts, so a reveal that is interrupted is not
        // played again.
        int hasShownMap = PlayerPrefs.GetInt(HAS_SHOWN_MAP_KEY, 0);
        if (hasShownMap == 0) // show animation
        {
            PlayerPrefs.SetInt(HAS_SHOWN_MAP_KEY, 1);
            PlayerPrefs.Save();
            StartCoroutine(ScrollMapAndPopupDotsCR());
        }
        else // show screen as is
        {
            foreach (LevelBanner banner in _worldmap.GetAllLevelBanners())
            {
                banner.UpdateBanner(false);
            }

            mapScrollList.ScrollPosition = _exitScrollPos;
        }
    }

    private IEnumerator ScrollMapAndPopupDotsCR()
    {
        if (_worldMapIsVisible)
        {

            EnableBannerControls(false);
            
            _worldmap.HideAllBannersAndDots();
            
            List<LevelBanner> banners = _worldmap.GetAllLevelBanners();
            int bannerCount = banners.Count;
            
            yield return new WaitForSeconds(SCROLL_START_DELAY);
            
            float scrollStartedTime = Time.time;
            float scrollEndTime = scrollStartedTime + SCROLL_DURATION;
            // t runs from 0 to 1 across SCROLL_DURATION and drives both the scroll position and
            // which banner appears.
            float t = Mathf.InverseLerp(scrollStartedTime, scrollEndTime, Time.time);
            int lastShownBannersIndex = -1;
            
            while (t < 1)
            {
                // Example: with 20 banners, t = 0.26 gives index 5. A banner is updated when its
                // index first comes up, and the last index, 19, comes up once t reaches 0.95.
                int bannerIndex = Mathf.FloorToInt(t * bannerCount);
                
                if (bannerIndex != lastShownBannersIndex && bannerIndex >= 0 && bannerIndex < bannerCount)
                {
                    lastShownBannersIndex = bannerIndex;
                    banners[bannerIndex].UpdateBanner(true);
                }
                
                mapScrollList.ScrollPosition = t;
                
                t = Mathf.InverseLerp(scrollStartedTime, scrollEndTime, Time.time);
                yield return new WaitForEndOfFrame();
            }
            
            yield return new WaitForSeconds(SCROLL_BACK_DELAY);
            
            // The list eases back to the first item over SCROLL_BACK_DURATION, and banner and list
            // controls are turned back on after that call.
            mapScrollList.ScrollToItem(0, SCROLL_BACK_DURATION, EZAnimation.EASING_TYPE.QuarticOut);
            
            EnableBannerControls(true);
        }
    }

    public void OnGameCenterButtonClicked()
    {
        GameServicesManager.Current.ShowLeaderboards(GameServiceType.GooglePlayGameServices, GameServicesTimeScope.AllTime, null);
    }

    private void OnBackButtonClicked()
    {
        // back event for tracking
        Dictionary<string, string> backInfo = new Dictionary<string, string>
        {
            { "fromScreen", "WorldMapScreen" }
        };

        AppManager.Current.Track(TrackEvents.BackButton, backInfo);

        // Cleans up before going back one screen, so no reveal, particles or wind sound carry
        // over.
        StopAndCleanup();

        MenuScreenManager.Current.GoBackToPreviousMenuScreen(1);
    }
}
