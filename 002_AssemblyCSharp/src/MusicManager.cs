/*
 * Plays background music for one category at a time: menu, tutorial, game, game over or a numbered
 * slideshow track. All playback goes through a single current AudioSource, and the instance is
 * exposed as the static Current. Each Start*Music call sets the category flags and cancels running
 * coroutines. It then hands a swap to InvokeUtility.RunActionDelayed that stops the old source,
 * picks the new one and plays it at that category's volume. When playNewSongWhenOldWasFinished is
 * set, a polling coroutine restarts the same category once the clip stops. Pause/Resume, volume
 * and pitch fades, and an on/off switch persisted in PlayerPrefs all act on the current source.
 */
using System.Collections;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// On every start of the menu, game or tutorial category, one entry of that array is picked at
    /// random; slideshow entries are picked by index instead.
    /// </summary>
    public AudioSource[] menuAudioSources;
    public AudioSource[] gameAudioSources;
    public AudioSource[] tutorialAudioSources;
    public AudioSource[] slideshowAudioSources;
    public AudioSource gameOverAudioSource;
    /// <summary>
    /// The source currently in use; every play, pause, fade and stop acts on it, and each delayed
    /// Start*Music swap replaces it.
    /// </summary>
    private AudioSource _audioSource;

    /// <summary>
    /// When set, each fresh Play also starts the polling coroutine that restarts the current
    /// category after the clip stops.
    /// </summary>
    public bool playNewSongWhenOldWasFinished;

    public float menuVolume = 1.0f;
    public float tutorialVolume = 1.0f;
    public float gameVolume = 1.0f;
    public float gameOverVolume = 1.0f;
    public float slideshowVolume = 0.5f;
    
    /// <summary>
    /// Volume of the current category, copied in by the Start*Music swap before StartMusic applies
    /// it to the source.
    /// </summary>
    private float _playbackVolume;

    /// <summary>
    /// Every Start*Music call leaves exactly one of these five flags true, and StopAndResetMusic
    /// clears them all; SongFinished reads them to pick what to restart.
    /// </summary>
    private bool _isPlayingMenuMusic;
    private bool _isPlayingTutorialMusic;
    private bool _isPlayingGameMusic;
    private bool _isPlayingGameOverMusic;
    private bool _isPlayingStoryMusic;
    /// <summary>
    /// Stays -1 until a slideshow track starts; kept so SongFinished can replay the same index.
    /// </summary>
    private int _slideShowIndexPlaying = -1;

    private bool _isMusicEnabled = true;
    private bool _isPaused;
    /// <summary>
    /// Playback position captured by Pause and written back by Resume.
    /// </summary>
    private float _audioPauseTime;

    private static MusicManager _current;

    private bool _fadingMusic, _fadingPitch;

    public static MusicManager Current
    {
        get
        {
            return _current;
        }
    }

    private void Awake()
    {
        // The last Awake takes the static slot; OnDestroy clears it, so Current is null once the
        // instance is destroyed.
        _current = this;
        // Picks a game source up front so _audioSource is set before any Stop, Pause or fade
        // touches it.
        _audioSource = GetRandomGameAudioSource();
        _audioSource.playOnAwake = false;
        SetEnabledDisabledFromPlayerPrefs();
    }

    private AudioSource GetRandomTutorialAudioSource()
    {
        int randomMusicIndex = Random.Range(0, tutorialAudioSources.Length);
        return tutorialAudioSources[randomMusicIndex];
    }

    private AudioSource GetRandomMenuAudioSource()
    {
        int randomMusicIndex = Random.Range(0, menuAudioSources.Length);
        return menuAudioSources[randomMusicIndex];
    }

    private AudioSource GetRandomGameAudioSource()
    {
        int randomMusicIndex = Random.Range(0, gameAudioSources.Length);
        return gameAudioSources[randomMusicIndex];
    }

    private void SetEnabledDisabledFromPlayerPrefs()
    {
        // A missing key counts as enabled; any stored value other than 1 disables music.
        int musicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1);
        if (musicEnabled == 1)
        {
            _isMusicEnabled = true;
        }
        else
        {
            _isMusicEnabled = false;
        }
    }

    public void StartMenuMusic()
    {
        _isPlayingMenuMusic = true;
        _isPlayingTutorialMusic = false;
        _isPlayingGameMusic = false;
        _isPlayingGameOverMusic = false;
        _isPlayingStoryMusic = false;
        // StopAllCoroutines ends any running fade or end-of-song checker, so both fade flags must
        // be cleared here or later fade requests would be ignored for good.
        StopAllCoroutines();
        _fadingMusic = _fadingPitch = false;

        // The old source is stopped before the new one is picked, because the pick may be a
        // different AudioSource and the old one would keep playing otherwise.
        InvokeUtility.RunActionDelayed(delegate
        {
            _audioSource.Stop();
            _audioSource = GetRandomMenuAudioSource();
            _playbackVolume = menuVolume;
            StartMusic();
        }, 0.5f, this);

    }

    public void StartTutorialMusic()
    {
        _isPlayingMenuMusic = false;
        _isPlayingTutorialMusic = true;
        _isPlayingGameMusic = false;
        _isPlayingGameOverMusic = false;
        _isPlayingStoryMusic = false;
        StopAllCoroutines();
        _fadingMusic = _fadingPitch = false;

        InvokeUtility.RunActionDelayed(delegate
        {
            _audioSource.Stop();
            _audioSource = GetRandomTutorialAudioSource();
            _playbackVolume = tutorialVolume;
            StartMusic();
        }, 0.5f, this);

    }

    public void StartGameMusic()
    {
        _isPlayingMenuMusic = false;
        _isPlayingTutorialMusic = false;
        _isPlayingGameMusic = true;
        _isPlayingGameOverMusic = false;
        _isPlayingStoryMusic = false;
        StopAllCoroutines();
        _fadingMusic = _fadingPitch = false;

        InvokeUtility.RunActionDelayed(delegate
        {
            _audioSource.Stop();
            _audioSource = GetRandomGameAudioSource();
            _playbackVolume = gameVolume;
            StartMusic();
        }, 0.5f, this);

    }

    public void StartGameOverMusic()
    {
        _isPlayingMenuMusic = false;
        _isPlayingTutorialMusic = false;
        _isPlayingGameMusic = false;
        _isPlayingGameOverMusic = true;
        _isPlayingStoryMusic = false;
        StopAllCoroutines();
        _fadingMusic = _fadingPitch = false;

        InvokeUtility.RunActionDelayed(delegate
        {
            _audioSource.Stop();
            // Game over has one source, so every restart replays the same clip.
            _audioSource = gameOverAudioSource;
            _playbackVolume = gameOverVolume;
            StartMusic();
        }, 0.5f, this);
    }

    public void StartSlideshowMusic(int slideshowMusicIndex)
    {
        // Out-of-range indices are logged and change nothing; the current flags and track stay as
        // they were.
        if (slideshowMusicIndex >= slideshowAudioSources.Length || slideshowMusicIndex < 0)
        {
            Debug.LogError("Storyslideshow music does not exist: " + slideshowMusicIndex);
            return;
        }

        _isPlayingMenuMusic = false;
        _isPlayingTutorialMusic = false;
        _isPlayingGameMusic = false;
        _isPlayingGameOverMusic = false;
        _isPlayingStoryMusic = true;
        _slideShowIndexPlaying = slideshowMusicIndex;
        StopAllCoroutines();
        _fadingMusic = _fadingPitch = false;

        InvokeUtility.RunActionDelayed(delegate
        {
            _audioSource.Stop();
            _audioSource = slideshowAudioSources[slideshowMusicIndex];
            _playbackVolume = slideshowVolume;
            StartMusic();
        }, 0.5f, this);
    }

    private void StartMusic()
    {
        // When music is disabled nothing plays, but the source has already been swapped, so a
        // later EnableMusic(true) runs PlayMusic on the new source.
        if (_isMusicEnabled)
        {
            _audioSource.volume = _playbackVolume;
            // Rewinds so a reused source starts from the top instead of where it last stopped.
            _audioSource.time = 0;
            PlayMusic();
        }
    }

    private IEnumerator CheckIfSongHasEndedCR()
    {
        // Polls every 3 s and falls through only when the clip has stopped while music is enabled
        // and not paused, so pausing or disabling never counts as the song ending.
        while (_audioSource.isPlaying || _isPaused || !_isMusicEnabled)
        {
            yield return new WaitForSeconds(3.0f);
        }
        
        // Song has finished
        SongFinished();
    }

    /// <summary>
    /// Restarts the same category: menu, game and tutorial pick a new random track, while game over
    /// and slideshow replay the same one. With no flag set, as after StopAndResetMusic, the checker
    /// is stopped instead.
    /// </summary>
    private void SongFinished()
    {
        if (_isPlayingMenuMusic)
        {
            StartMenuMusic();
        }
        else if (_isPlayingGameMusic)
        {
            StartGameMusic();
        }
        else if (_isPlayingTutorialMusic)
        {
            StartTutorialMusic();
        }
        else if (_isPlayingGameOverMusic)
        {
            StartGameOverMusic();
        }
        else if (_isPlayingStoryMusic)
        {
            StartSlideshowMusic(_slideShowIndexPlaying);
        }
        else
        {
            StopCoroutine("CheckIfSongHasEndedCR");
        }
    }

    public void StopAndResetMusic()
    {
        // Stop is skipped while music is disabled, but the pitch reset and the flag clearing
        // always happen.
        if (_isMusicEnabled)
        {
            _audioSource.Stop();
            _audioSource.time = 0;
        }

        if (_audioSource != null)
        {
            _audioSource.pitch = 1;
        }

        _isPlayingMenuMusic = false;
        _isPlayingTutorialMusic = false;
        _isPlayingGameMusic = false;
        _isPlayingGameOverMusic = false;
        _isPlayingStoryMusic = false;
    }

    public bool IsPaused
    {
        get
        {
            return _isPaused;
        }
    }

    public void Pause()
    {
        if (_isMusicEnabled && _audioSource != null)
        {
            _isPaused = true;
            // Resume calls PlayMusic, which issues a fresh Play, so the saved position is written
            // back right after it.
            _audioPauseTime = _audioSource.time;
            _audioSource.Pause();
        }
    }

    public void Resume()
    {
        if (_isMusicEnabled && _audioSource != null)
        {
            _isPaused = false;
            PlayMusic();
            _audioSource.time = _audioPauseTime;
        }
    }

    public bool IsPlayingMusic()
    {
        // Only tutorial, game and menu music count; game-over and slideshow flags are not checked.
        if (IsPlayingTutorialMusic() || IsPlayingGameMusic() || IsPlayingMenuMusic())
        {
            return true;
        }

        return false;
    }

    public bool IsPlayingTutorialMusic()
    {
        return _isPlayingTutorialMusic;
    }

    public bool IsPlayingMenuMusic()
    {
        return _isPlayingMenuMusic;
    }

    public bool IsPlayingGameMusic()
    {
        return _isPlayingGameMusic;
    }

    public bool IsPlayingGameOverMusic()
    {
        return _isPlayingGameOverMusic;
    }

    public bool IsPlayingStoryMusic()
    {
        return _isPlayingStoryMusic;
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        _current = null;
    }

    /// <summary>
    /// A request made while a volume fade is running is ignored. The flag is cleared when that
    /// fade coroutine finishes or a track switch stops it.
    /// </summary>
    public void FadeVolume(float newVolume, float duration)
    {
        if (!_fadingMusic)
        {
            _fadingMusic = true;
            StartCoroutine(FadeVolumeCR(newVolume, duration));
        }
    }

    public void FadePitch(float newPitch, float duration)
    {
        // Uses the same single-fade guard as FadeVolume but with its own flag, so a pitch fade and
        // a volume fade can run at the same time.
        if (!_fadingPitch)
        {
            _fadingPitch = true;
            StartCoroutine(FadePitchCR(newPitch, duration));
        }
    }

    public void FadeOutAndStop(float newVolume, float duration)
    {
        // The stop is scheduled for duration even when FadeVolume ignores the request because
        // another fade is running.
        FadeVolume(newVolume, duration);
        InvokeUtility.RunActionDelayed(delegate
        {
            StopAndResetMusic();
        }, duration, this);
    }

    /// <summary>
    /// Lerps pitch in 0.1 s steps from its current value; 1 to 0.5 over 2 s gives 0.875 after 0.5
    /// s. A duration of 0 or less skips the loop, so there is no division, and the target is set at
    /// once.
    /// </summary>
    IEnumerator FadePitchCR(float newPitch, float duration)
    {
        float startPitch = _audioSource.pitch;
        float endPitch = newPitch;
        float startTime = Time.time;
        float endTime = Time.time + duration;

        float t = 0;

        while (Time.time < endTime)
        {
            float passedTime = Time.time - startTime;
            t = passedTime / duration;
            _audioSource.pitch = Mathf.Lerp(startPitch, endPitch, t);
            yield return new WaitForSeconds(0.1f);
        }

        // Snaps to the target because the last stepped value falls short of t = 1.
        _audioSource.pitch = endPitch;

        _fadingPitch = false;
        yield return null;
    }

    /// <summary>
    /// Uses the same stepping as FadePitchCR, applied to volume; 1 to 0 over 2 s gives 0.75 after
    /// 0.5 s.
    /// </summary>
    IEnumerator FadeVolumeCR(float newVolume, float duration)
    {
        float startVolume = _audioSource.volume;
        float endVolume = newVolume;
        float startTime = Time.time;
        float endTime = Time.time + duration;

        float t = 0;

        while (Time.time < endTime)
        {
            float passedTime = Time.time - startTime;
            t = passedTime / duration;
            _audioSource.volume = Mathf.Lerp(startVolume, endVolume, t);
            yield return new WaitForSeconds(0.1f);
        }

        _audioSource.volume = endVolume;

        _fadingMusic = false;
        yield return null;
    }

    void PlayMusic()
    {
        // Play is called only when the source is not already playing, so calling this on a running
        // track does not restart it.
        if (!_audioSource.isPlaying)
        {
            _audioSource.Play();
            if (playNewSongWhenOldWasFinished)
            {
                // Started by name so that the named StopCoroutine just before it can cancel an
                // earlier checker, keeping at most one running.
                StopCoroutine("CheckIfSongHasEndedCR");
                StartCoroutine("CheckIfSongHasEndedCR");
            }
        }

        // The pause flag is cleared even if the source was already playing.
        _isPaused = false;
    }

    /// <summary>
    /// Pauses rather than stops, and persists the choice under the same key Awake reads.
    /// </summary>
    public void DisableMusic()
    {
        if (_isMusicEnabled)
        {
            _isMusicEnabled = false;
            _audioSource.Pause();
            PlayerPrefs.SetInt("MusicEnabled", 0);
        }
    }

    /// <summary>
    /// The setting is persisted only on a real change, but startPlaying calls PlayMusic either way.
    /// </summary>
    public void EnableMusic(bool startPlaying)
    {
        if (!_isMusicEnabled)
        {
            _isMusicEnabled = true;
            PlayerPrefs.SetInt("MusicEnabled", 1);
        }

        if (startPlaying)
        {
            PlayMusic();
        }
    }

    public bool IsMusicEnabled
    {
        get
        {
            return _isMusicEnabled;
        }
    }
}
