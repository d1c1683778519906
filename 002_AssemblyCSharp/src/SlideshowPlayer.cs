/*
 * Plays an ordered array of SlideshowSlide components one after another over a black background
 * sprite, using coroutines for all timing. PlaySlideshow resets state through Initialize, then
 * runs PlaySlideshowCR, which waits on one NextSlideCR after another. Each step hides the previous
 * slide, advances _slideIndex, and then either shows the next slide for its totalShowTime or, past
 * the last slide, fades out and raises SlideshowFinished. The public skip methods share
 * _slideIndex, _activeSlideIsFullyVisible and _currentSlideEndTime with the coroutines in order to
 * end the current slide early or to step within it. StopSlideshow halts playback, stops the music,
 * hides everything and deactivates the GameObject.
 */
using UnityEngine;
using System;
using System.Collections;

public class SlideshowPlayer : MonoBehaviour {
    #region Properties/Variables exposed in inspector
    public SlideshowSlide[] slideshowSlides;
    #endregion

    #region Private vars
    /// <summary>
    /// -1 means no slide is current. NextSlideCR increments the index before showing a slide, so
    /// the first slide shown is index 0.
    /// </summary>
    private int _slideIndex = -1;
    private bool _activeSlideIsFullyVisible = false;
    #endregion

    #region Additional vars exposed in inspector
    [SerializeField]
    public bool unloadNonVisibleSlideTextures = true;
    
    public bool playSlideshowMusic = true;
    public int slideshowMusicIndex = 100;
    
    public SpriteFader blackBackground;
    
    public SlideshowTransitionEffect transitionEffect = SlideshowTransitionEffect.CrossFade;
    public float transitionTime = 1f;
    #endregion

    #region Private vars
    private bool _playingSlideShow = false;
    private bool _firstSlide = false;
    
    private bool _fadeInFirstBlack;
    private bool _fadeOutLastBlack;
    #endregion

    #region Events
    public event Action SlideshowFinished;
    public event Action SlideshowSlideStarted;
    public event Action SlideshowSlideFinished;
    #endregion

    #region Properties
    public bool PlayingSlideShow {
        get {
            return _playingSlideShow;
        }
    }

    public int SlideIndex {
        get {
            return _slideIndex;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Resets all per-run state, then hides every slide and the background before activating the
    /// GameObject. PlaySlideshow calls this before it starts the coroutine.
    /// </summary>
    public void Initialize() {
        if (transitionEffect == SlideshowTransitionEffect.CrossFade) {
            MsgBox.Show("Crossfade support needs to be reimplemented");
        }
        
        _slideIndex = -1;
        blackBackground.Initialize(true);
        _firstSlide = true;
        _activeSlideIsFullyVisible = false;
        // -1 is below any Time.time, so a wait loop that reads this value ends immediately.
        _currentSlideEndTime = -1f;
        
        HideAllSlides();

        gameObject.SetActive(true);
        
        if (playSlideshowMusic) {
            MusicManager.Current.StartSlideshowMusic(slideshowMusicIndex);
        }
    }
    
    public void StopSlideshow() {
        StopPlayingSlideshowCR();
        StopMusic();
        HideAllSlides();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clearing _playingSlideShow ends the loop in PlaySlideshowCR. StopCoroutine with a string
    /// matches the string-based StartCoroutine call in PlaySlideshow.
    /// </summary>
    private void StopPlayingSlideshowCR() {
        _playingSlideShow = false;
        _slideIndex = -1;

        StopCoroutine("PlaySlideshowCR");
    }

    public float GetTotalSlideshowTimeForAllSlides() {
        float totalTime = 0f;
        foreach(SlideshowSlide slide in slideshowSlides) {
            totalTime += slide.totalShowTime;
        }
        
        return totalTime;
    }

    /// <summary>
    /// Adds one full transitionTime per slide. For example, three slides of 4 s with transitionTime
    /// 1 give 12 + 3 = 15 s.
    /// </summary>
    public float GetTotalSlideshowTimeForAllSlidesInclTransitions() {
        return (GetTotalSlideshowTimeForAllSlides() + (transitionTime * slideshowSlides.Length));
    }
    
    /// <summary>
    /// Returns 0 when no slide is current (index -1 or past the end) or when the slot is null.
    /// </summary>
    public float GetTotalSlideshowTimeForActiveSlide() {
        if (slideshowSlides.Length > 0) {
            if (_slideIndex < slideshowSlides.Length && _slideIndex >= 0) {
                SlideshowSlide slide = slideshowSlides[_slideIndex];
                if (slide != null) {
                    return slide.totalShowTime;
                }
            }
        }
        return 0f;
    }

    private void StopMusic() {
        if (playSlideshowMusic) {
            MusicManager.Current.FadeOutAndStop(0, 1);
        }
    }
    
    public void PlaySlideshow(bool fadeInFirstBlack, bool fadeOutLastBlack) {
        Initialize();
        _fadeInFirstBlack = fadeInFirstBlack;
        _fadeOutLastBlack = fadeOutLastBlack;
        StartCoroutine("PlaySlideshowCR");    
    }

    /// <summary>
    /// The _playingSlideShow guard makes a second start while the show is running do nothing. Each
    /// loop pass waits for one whole NextSlideCR, and the loop ends when
    /// AnimateOutSlideShowPlayerCR clears the flag.
    /// </summary>
    private IEnumerator PlaySlideshowCR() {
        if (!_playingSlideShow) {
            _playingSlideShow = true;

            while (_playingSlideShow) {
                yield return StartCoroutine(NextSlideCR());
            }
        }
    }

    private void HideAllSlides() {
        blackBackground.Hide();
        for(int i=0; i<slideshowSlides.Length; i++) {
            HideSlide(i, false);
        }
    }

    /// <summary>
    /// Delegates to the current slide and returns false when no slide is current. True means the
    /// slide moved its next pending sound earlier.
    /// </summary>
    public bool SkipToNextStepWithinSlide() {
        if (_slideIndex >= 0 && _slideIndex < slideshowSlides.Length) {
            return slideshowSlides[_slideIndex].SkipToNextStepWithinSlide();
        }
                
        return false;
    }
    
    /// <summary>
    /// Takes effect only after the current slide's fade-in has finished. Setting the end time to -1
    /// makes the wait loop in ShowSlideCR exit on its next frame, so NextSlideCR moves on.
    /// </summary>
    public bool SkipToNextSlide() {
        if (_activeSlideIsFullyVisible) {
            _currentSlideEndTime = -1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only FadeToBlack animates between slides; any other effect switches slides instantly.
    /// </summary>
    private IEnumerator NextSlideCR() {
        bool animateBetweenSlides = false;
        
        if (transitionEffect == SlideshowTransitionEffect.FadeToBlack) {
            animateBetweenSlides = true;
        }
                        
        // The first step has no previous slide to hide, so it fades in or shows the background
        // instead, and the fade takes 0.5 s.
        if (_firstSlide) {
                        
            if (_fadeInFirstBlack) {
                blackBackground.FadeIn(0.5f);
                yield return new WaitForSeconds(0.5f);
            }
            else {
                blackBackground.Show();
            }
        }
        else if (_slideIndex != -1) {
            // HideSlide starts its own coroutine and returns at once, so the wait below is what
            // holds back the next slide until the old one has faded.
            HideSlide(_slideIndex, animateBetweenSlides);
            if (animateBetweenSlides) {
                yield return new WaitForSeconds(GetSingleSlideTransitionTime());
            }
            
            if (SlideshowSlideFinished != null) {
                SlideshowSlideFinished();
            }
        }
        
        _firstSlide = false;
        
        _slideIndex++;
        
        // When the index passes the last slide, the run ends through AnimateOutSlideShowPlayerCR
        // instead of showing another slide.
        if (_slideIndex < slideshowSlides.Length) {
            yield return StartCoroutine(ShowSlideCR(_slideIndex, animateBetweenSlides));            
        }
        else {
            yield return StartCoroutine(AnimateOutSlideShowPlayerCR());
        }
    }
    
    private IEnumerator AnimateOutSlideShowPlayerCR() {
        if (_fadeOutLastBlack) {
            blackBackground.FadeOut(0.5f);
            yield return new WaitForSeconds(0.5f);
        }
        
        _playingSlideShow = false;
        
        if (SlideshowFinished != null) {
            SlideshowFinished();
        }
    }

    /// <summary>
    /// FadeToBlack splits the transition into a fade-out and a fade-in of half the time each, so
    /// transitionTime 1 gives 0.5 s out plus 0.5 s in.
    /// </summary>
    private float GetSingleSlideTransitionTime() {
        if(transitionEffect == SlideshowTransitionEffect.FadeToBlack) {
            return transitionTime / 2f;
        }
        return transitionTime;
    }

    /// <summary>
    /// Absolute Time.time at which the current slide's display ends. SkipToNextSlide sets it to -1
    /// to end the slide early.
    /// </summary>
    private float _currentSlideEndTime = -1f;
    
    private IEnumerator ShowSlideCR(int slideIndex, bool animate) {
        if (SlideshowSlideStarted != null) {
            SlideshowSlideStarted();
        }

        SlideshowSlide slide = slideshowSlides[slideIndex];
        slide.StartSlide(unloadNonVisibleSlideTextures, animate, GetSingleSlideTransitionTime());

        if (animate) {
            yield return new WaitForSeconds(GetSingleSlideTransitionTime());
        }
        
        _activeSlideIsFullyVisible = true;
        // The show time counts from the end of the fade-in, so a slide stays on screen for its
        // transition wait plus totalShowTime.
        _currentSlideEndTime = Time.time + slide.totalShowTime;

        while(Time.time < _currentSlideEndTime) {
            yield return new WaitForEndOfFrame();
        }
        
        _activeSlideIsFullyVisible = false;        
    }
    
    private void HideSlide(int slideIndex, bool animate) {
        StartCoroutine(HideSlideCR(slideIndex, animate));    
    }

    /// <summary>
    /// StopSlide(null) uses the slide's own stored animate flag. The optional wait only delays the
    /// end of this coroutine, and no caller awaits it.
    /// </summary>
    private IEnumerator HideSlideCR(int slideIndex, bool animate) {
        
        slideshowSlides[slideIndex].StopSlide(null);
    
        if (animate) {
            yield return new WaitForSeconds(GetSingleSlideTransitionTime());
        }
    }    
    #endregion

}
