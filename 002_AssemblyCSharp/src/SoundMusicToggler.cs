/*
 * Shows and flips the music and sound settings. Start sets both on/off buttons from the managers,
 * and each toggle switches its setting and sends a matching track event.
 */
using UnityEngine;

public class SoundMusicToggler : MonoBehaviour
{
    public OnOffButton musicOnOffButton;
    public OnOffButton soundOnOffButton;

	// Use this for initialization
	void Start ()
	{
        // The button states are read only here; the toggles below change only the managers.
        musicOnOffButton.SetButtonState(MusicManager.Current.IsMusicEnabled);
        soundOnOffButton.SetButtonState(SoundManager.Current.IsSoundEnabled);
	}

	void ToggleMusic()
	{
		if (MusicManager.Current.IsMusicEnabled)
		{
			MusicManager.Current.DisableMusic();
			AppManager.Current.Track(TrackEvents.DisableMusic);
		}
		else
		{
			MusicManager.Current.EnableMusic(true);
			AppManager.Current.Track(TrackEvents.EnableMusic);
		}
	}

	void ToggleSound()
	{
		if (SoundManager.Current.IsSoundEnabled)
		{
			SoundManager.Current.DisableSound();
			AppManager.Current.Track(TrackEvents.DisableSound);
		}
		else
		{
			SoundManager.Current.EnableSound();
			AppManager.Current.Track(TrackEvents.EnableSound);
		}
	}
}
