/*
 * Plays keyed slideshow chapters one at a time and reports their progress to analytics.
 * PlayChapter creates the chapter's player under this object on first use, subscribes to its slide
 * and finish events, shows the UI blocker and keeps the screen awake; each left mouse release then
 * advances the active player. When the player finishes, the chapter is marked as shown in
 * PlayerPrefs, listeners and the caller's callback are notified, and the player is stopped and
 * destroyed unless stopManually was set. StopActiveSlideshow undoes this setup, and PlayChapter
 * calls it before starting another chapter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SlideshowChapterManager : MonoBehaviour
{
    /// <summary>
    /// Prefix of the PlayerPrefs key holding each chapter's shown flag, so chapter "intro" is
    /// stored as "CHAPER_intro"; changing it leaves flags stored under the old prefix unread.
    /// </summary>
    const string SLIDE_SHOW_CHAPTER_KEY = "CHAPER_";
    public bool __DEBUG_ClearAllKeysOnStart = false;
    public SlideshowChapter[] chapters;
    public BoxCollider uiBlocker;
    public bool dontDestroyOnSceneChange = true;

    private static SlideshowChapterManager _current = null;
    public static SlideshowChapterManager Current
    {
        get
        {
            return _current;
        }
    }

    public event Action<string> ActiveSlideshowFinished;
    public event Action ActiveSlideshowSlideSkipped;
    public event Action ActiveSlideshowSlideStarted;
    public event Action ActiveSlideshowSlideFinished;

    /// <summary>
    /// Time.time at the start of the whole slideshow and of the current slide, used for the
    /// time-viewed figures sent to analytics.
    /// </summary>
    float _activeSlideshowStarted;
    float _activeSlideshowSlideStarted;
    /// <summary>
    /// Counts slide-start events since the slideshow began, so the first slide reports 1.
    /// </summary>
    int _slideIndex;
    bool _manuallyStarted;
    Action _slideshowShownCallback;
    bool _stopActiveSlideshowManually;

    SlideshowChapter _activeSlideshowChapter;
    public SlideshowPlayer SlideshowPlayer
    {
        get
        {
            if(_activeSlideshowChapter == null)
            {
                return null;
            }
            return _activeSlideshowChapter.slideshowPlayer;
        }
    }

    void Awake()
    {
        // The most recent instance wins. OnDestroy clears the reference only when it is still this
        // instance.
        _current = this;
        if (dontDestroyOnSceneChange && MelneVelManager.IsLoaded == true)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Puts the manager in its idle state at start, with the blocker hidden and the sleep timeout
    /// restored; uiBlocker must be assigned, since StopActiveSlideshow uses it.
    /// </summary>
    void Initialize()
    {
        StopActiveSlideshow();
    }

    /// <summary>
    /// Reads the flag OnActiveSlideshowFinished stores under the prefixed key.
    /// </summary>
    public bool HaveShownChapter(string chapterKey)
    {
        bool wasPreviouslyShown = false;
        PlayerPrefsUtility.TryToGetBool(SLIDE_SHOW_CHAPTER_KEY + chapterKey, out wasPreviouslyShown);
        return wasPreviouslyShown;
    }

    /// <summary>
    /// Any active chapter is stopped first, so only one plays. Only the first chapter with an
    /// exactly equal key is used; its player is instantiated on first play, or again after
    /// UnloadChapter destroyed it, and placed at this object's origin.
    /// </summary>
    public void PlayChapter(string chapterKey, bool manuallyStarted, bool fadeInBlack, bool fadeOutBlack, Action slideshowShownCallback, bool stopManually = false)
    {
        StopActiveSlideshow();
        _stopActiveSlideshowManually = stopManually;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        foreach (SlideshowChapter chapter in chapters)
        {
            if(chapter.key == chapterKey)
            {
                if (chapter.slideshowPlayer == null)
                {
                    chapter.slideshowPlayer = InstantiateUtility.Instantiate<SlideshowPlayer>(chapter.slideshowPlayerPrefab, false);
                    chapter.slideshowPlayer.transform.parent = transform;
                    chapter.slideshowPlayer.transform.localPosition = Vector3.zero;
                }	

                PlayChapterSlideshow(chapter, manuallyStarted, fadeInBlack, fadeOutBlack, slideshowShownCallback);
                break;                
            }
        }
    }

    /// <summary>
    /// The callback is cleared first so a stopped slideshow never calls it, and handlers are
    /// removed before UnloadChapter destroys the player. With nothing active it only hides the
    /// blocker and restores the sleep timeout.
    /// </summary>
    public void StopActiveSlideshow()
    {
        _slideshowShownCallback = null;

        if (_activeSlideshowChapter != null)
        {
            _activeSlideshowChapter.slideshowPlayer.SlideshowFinished -= OnActiveSlideshowFinished;
            _activeSlideshowChapter.slideshowPlayer.SlideshowSlideStarted -= OnActiveSlideshowSlideStarted;
            _activeSlideshowChapter.slideshowPlayer.SlideshowSlideFinished -= OnActiveSlideshowSlideFinished;
            UnloadChapter(_activeSlideshowChapter.key);
            _activeSlideshowChapter = null;
        }

        uiBlocker.gameObject.SetActive(false);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    private void PlayChapterSlideshow(SlideshowChapter slideshowChapter, bool manuallyStarted, bool fadeInBlack, bool fadeOutBlack, Action slideshowShownCallback)
    {
        uiBlocker.gameObject.SetActive(true);

        _slideshowShownCallback = slideshowShownCallback;

        // Timing, slide index and start mode are reset for each run; OnActiveSlideshowSlideStarted
        // then increments the index.
        _activeSlideshowStarted = Time.time;
        _slideIndex = 0;
        _manuallyStarted = manuallyStarted;

        _activeSlideshowChapter = slideshowChapter;
        _activeSlideshowChapter.slideshowPlayer.gameObject.SetActive(true);
        _activeSlideshowChapter.slideshowPlayer.SlideshowFinished += OnActiveSlideshowFinished;
        _activeSlideshowChapter.slideshowPlayer.SlideshowSlideStarted += OnActiveSlideshowSlideStarted;
        _activeSlideshowChapter.slideshowPlayer.SlideshowSlideFinished += OnActiveSlideshowSlideFinished;
        _activeSlideshowChapter.slideshowPlayer.PlaySlideshow(fadeInBlack, fadeOutBlack);

        AppManager.Current.Track(TrackEvents.SlideShowStarted, "chapter", _activeSlideshowChapter.key);
    }

    /// <summary>
    /// Destroys the player of every chapter with this key, not just the first, and clears the
    /// active chapter if it is one of them.
    /// </summary>
    public void UnloadChapter(string chapterKey)
    {
        foreach (SlideshowChapter chapter in chapters)
        {
            if(chapter.key == chapterKey)
            {
                UnloadChapterSlideshow(chapter);
            }
        }
    }

    void Update()
    {
        if(_activeSlideshowChapter != null)
        {
            // Any left-button release anywhere on screen advances the slideshow.
            if (Input.GetMouseButtonUp(0))
            {
                NextSlideButtonPressed();
            }
        }
    }

    private void NextSlideButtonPressed()
    {
        if (_activeSlideshowChapter == null || !_activeSlideshowChapter.slideshowPlayer.PlayingSlideShow)
            return;

        if (ActiveSlideshowSlideSkipped != null) ActiveSlideshowSlideSkipped();

        if(_activeSlideshowChapter != null)
        {
            string chapter = _activeSlideshowChapter.key;
            // Time and completion are measured before skipping, since the skip changes the active
            // slide. Example: 3 s viewed of a 6 s slide gives completion 0.50.
            float timeViewed = Time.time - _activeSlideshowSlideStarted;
            float completionPercent = timeViewed / Current.SlideshowPlayer.GetTotalSlideshowTimeForActiveSlide();

            string totalTime = Current.SlideshowPlayer.GetTotalSlideshowTimeForActiveSlide().ToString("F2");
            // A press first advances to the next step inside the slide; only when none is left
            // does it move to the next slide, and only a successful slide skip is tracked.
            if (_activeSlideshowChapter.slideshowPlayer.SkipToNextStepWithinSlide() == false &&
                    _activeSlideshowChapter.slideshowPlayer.SkipToNextSlide() == true)
            {
                
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["chapter"] = chapter;
                parameters["slide"] = _slideIndex.ToString();
                parameters["manuallyStarted"] = _manuallyStarted.ToString();
                parameters["totalTime"] = totalTime;
                parameters["completion"] = completionPercent.ToString("F2");
                parameters["skipped"] = "true";
                parameters["timeViewed"] = timeViewed.ToString("F2");
                AppManager.Current.Track(TrackEvents.SlideShowSlideSkipped, parameters);
            }
        }
    }

    private void UnloadChapterSlideshow(SlideshowChapter slideshowChapter)
    {
        if (_activeSlideshowChapter == slideshowChapter)
            _activeSlideshowChapter = null;
        if(slideshowChapter.slideshowPlayer != null)
        {
            // Handlers are removed before StopSlideshow, so any event raised while stopping is not
            // handled by this manager.
            slideshowChapter.slideshowPlayer.SlideshowFinished -= OnActiveSlideshowFinished;
            slideshowChapter.slideshowPlayer.SlideshowSlideStarted -= OnActiveSlideshowSlideStarted;
            slideshowChapter.slideshowPlayer.SlideshowSlideFinished -= OnActiveSlideshowSlideFinished;
            slideshowChapter.slideshowPlayer.StopSlideshow();

            InstantiateUtility.Destroy(slideshowChapter.slideshowPlayer.gameObject);	
        }
        // Set to null even when the player was already gone, so PlayChapter instantiates a fresh
        // one next time.
        slideshowChapter.slideshowPlayer = null;
    }



    /// <summary>
    /// The index and start time set here feed the skip and slide-finished reports.
    /// </summary>
    void OnActiveSlideshowSlideStarted()
    {
        if (ActiveSlideshowSlideStarted != null) ActiveSlideshowSlideStarted();
        _slideIndex++;
        _activeSlideshowSlideStarted = Time.time;
    }

    /// <summary>
    /// A slide counts as skipped when viewed for less than 80% of its total time: 3.9 s of 5 s
    /// gives 0.78 and is skipped; 4 s gives 0.80 and is not.
    /// </summary>
    void OnActiveSlideshowSlideFinished()
    {
        if (ActiveSlideshowSlideFinished != null) ActiveSlideshowSlideFinished();

        float timeViewed = Time.time - _activeSlideshowSlideStarted;
        float completionPercent = timeViewed / Current.SlideshowPlayer.GetTotalSlideshowTimeForActiveSlide();

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["chapter"] = _activeSlideshowChapter.key;
        parameters["slide"] = _slideIndex.ToString();
        parameters["manuallyStarted"] = _manuallyStarted.ToString();
        parameters["totalTime"] = Current.SlideshowPlayer.GetTotalSlideshowTimeForActiveSlide().ToString("F2");
        parameters["completion"] = completionPercent.ToString("F2");
        if (completionPercent < 0.8f)
        {
            parameters["skipped"] = "true";
        }
        else
        {
            parameters["skipped"] = "false";
        }
        parameters["timeViewed"] = timeViewed.ToString("F2");
        AppManager.Current.Track(TrackEvents.SlideShowSlideFinished, parameters);
    }

    /// <summary>
    /// Measures the whole run against the total time of all slides including transitions, with the
    /// same 80% rule: 24 s of 30 s gives 0.80, not skipped.
    /// </summary>
    void OnActiveSlideshowFinished()
    {
        float timeViewed = Time.time - _activeSlideshowStarted;
        float completionPercent = timeViewed / Current.SlideshowPlayer.GetTotalSlideshowTimeForAllSlidesInclTransitions();

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["chapter"] = _activeSlideshowChapter.key;
        parameters["manuallyStarted"] = _manuallyStarted.ToString();
        parameters["totalTime"] = Current.SlideshowPlayer.GetTotalSlideshowTimeForAllSlidesInclTransitions().ToString("F2");
        parameters["completion"] = completionPercent.ToString("F2");
        if (completionPercent < 0.8f)
        {
            parameters["skipped"] = "true";
        }
        else
        {
            parameters["skipped"] = "false";
        }
        parameters["timeViewed"] = timeViewed.ToString("F2");
        AppManager.Current.Track(TrackEvents.SlideShowEnded, parameters);

        if (_activeSlideshowChapter != null)
        {
            PlayerPrefsUtility.SetBool(SLIDE_SHOW_CHAPTER_KEY + _activeSlideshowChapter.key,true);
            // Saved at once so the shown flag persists even if the app exits before PlayerPrefs
            // would otherwise be written.
            PlayerPrefs.Save();
        }

        if (ActiveSlideshowFinished != null) ActiveSlideshowFinished(_activeSlideshowChapter.key);

        // The player is stopped before the callback, so the music it fades out cannot stop music
        // the callback starts. With stopManually set, the player and the screen-awake setting
        // stay in place until StopActiveSlideshow is called.
        Action shownCallback = _slideshowShownCallback;
        // The callback is copied first because StopActiveSlideshow clears _slideshowShownCallback.
        if(_stopActiveSlideshowManually == false)
        {
            StopActiveSlideshow();	
        }

        if (shownCallback != null)
            shownCallback();
    }

    void OnDestroy()
    {
        StopActiveSlideshow();
        // Clears the static reference only if it still points here, so destroying an older
        // instance does not unset a newer one.
        if (_current == this)
            _current = null;
    }
}
