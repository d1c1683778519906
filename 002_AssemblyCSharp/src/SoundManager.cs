/*
 * Keeps a catalogue of sounds grouped in categories and plays them through a fixed pool of
 * AudioSources created in Awake. Each SoundFile is tagged with the scene type it belongs to. Clips
 * are pulled from Resources by path when a matching scene loads and released for other scenes, and
 * a missing clip is also loaded on demand at play time. Each play takes the first free pool slot,
 * and a coroutine started by Initialize frees slots once their source stops. Other code reaches
 * the manager through the static Current reference, and a PlayerPrefs-backed on/off switch gates
 * the Play methods.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Group of sounds sharing a category name. In Awake, loadSoundsForSceneInheritedOption is copied
/// onto every member whose own scene setting is Inherit.
/// </summary>
[System.Serializable]
public class SoundCategory
{
		public GameSoundCategories categoryName;
		public SceneTypes loadSoundsForSceneInheritedOption;
		public SoundFile[] sounds;
}

/// <summary>
/// Per-sound settings. soundFile holds the clip only while it is loaded, audioClipLoaded tracks
/// that, and soundDynamicLoadPath is the Resources path used to reload it. lowerPitchValue and
/// upperPitchValue bound the random pitch in Play and the pitch range in PlayPitched.
/// </summary>
[System.Serializable]
public class SoundFile
{
		public GameSounds soundName;
		public AudioClip soundFile;
		public string soundDynamicLoadPath;
		public SceneTypes loadSoundForScene = SceneTypes.Inherit;
		public bool randomizePitch = false;
		public float playbackVolume = 1.0f;
		public float playbackPitch = 1.0f;
		public float lowerPitchValue = 1.0f;
		public float upperPitchValue = 1.0f;
		public bool looped = false;
		public bool audioClipLoaded = true;
}

/// <summary>
/// Pairs a pooled AudioSource with a busy flag. The flag is set when the slot is handed out and
/// cleared only by the one-second poll once the source is no longer playing.
/// </summary>
public class AudioSlot
{
		public bool isOccupied;
		public AudioSource audioSource;
}
	
public class SoundManager : MonoBehaviour
{
	
		public SoundCategory[] soundCategories;
		/// <summary>
		/// Size of the source pool. It is read once in Awake and never grown, so it caps how many
		/// sounds can play at once.
		/// </summary>
		public int initialAudioSources;
		/// <summary>
		/// Number of pool sources that were playing at the last poll, written for inspection only.
		/// </summary>
		public int __DEBUG_usedAudioSources;

		protected AudioSlot[] _audioSlots;
		protected bool _isSoundEnabled = true;

	
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so callers must null-check Current, as the button
		/// script does.
		/// </summary>
		protected static SoundManager _current = null;

		public static SoundManager Current {
				get {
						return _current;
				}
		}

		private void Awake ()
		{
		
				// configure the audio sources
				_audioSlots = new AudioSlot[initialAudioSources];
				for (int i = 0; i<initialAudioSources; i++) {
						AudioSlot newAudioSlot = new AudioSlot ();
						newAudioSlot.isOccupied = false;
						// Every pooled source is added to this same GameObject.
						newAudioSlot.audioSource = gameObject.AddComponent<AudioSource> ();
			
					
						_audioSlots [i] = newAudioSlot;
				}
		
				_current = this;
	
				SetEnabledDisabledFromPlayerPrefs ();
		
				SetInheritedOptionsOnSoundFiles ();
			
				// Runs after the inheritance pass and drops every clip, including any assigned in
				// the inspector. From then on a clip is held only when it is loaded from its
				// Resources path.
				ClearAllSoundFilesToPrepForDynamicLoad ();
		
				// Both managers are dereferenced without a null check, so their Current instances
				// must already exist when this Awake runs.
				MelneVelManager.Current.SceneLoaded += OnSceneLoaded;
				SlideshowChapterManager.Current.ActiveSlideshowFinished += OnActiveSlideshowFinished;
		}

		/// <summary>
		/// Must be called for slots ever to be released, because it starts the poll. It then loads
		/// every clip tagged All and unloads clips tagged for a specific scene type.
		/// </summary>
		public void Initialize ()
		{
				StartCoroutine (CheckForAudioSourcesToCleanUp ());

				LoadUnloadedAudioClipsForSceneType (SceneTypes.All, true);	
			
		}

		//prior to calling load for a scene (so that any sound that isn't in our next scene gets its memory freed)
		public void ClearAllSoundFilesToPrepForDynamicLoad ()
		{	
				// Unloads every clip, ignoring scene tags and DontAutoLoad.
				foreach (SoundCategory soundCategory in soundCategories) {	
						foreach (SoundFile soundFile in soundCategory.sounds) {
								UnloadAudioClipForSoundFile (soundFile);
						}
				}
		}

		/// <summary>
		/// Resolves Inherit once at startup. A file whose category option is also Inherit stays
		/// Inherit.
		/// </summary>
		private void SetInheritedOptionsOnSoundFiles ()
		{
				foreach (SoundCategory soundCategory in soundCategories) {	
						foreach (SoundFile soundFile in soundCategory.sounds) {
								if (soundFile.loadSoundForScene == SceneTypes.Inherit) {
										soundFile.loadSoundForScene = soundCategory.loadSoundsForSceneInheritedOption;
								}
						}
				}
		}

		/// <summary>
		/// Maps the loaded scene name to a scene type: exact names for Intro, Menu and GameOver,
		/// and any name containing Level, such as Level3, for Level. Other names change nothing.
		/// Each match also unloads clips tagged for other scene types.
		/// </summary>
		public void OnSceneLoaded (string sceneLoaded)
		{
				if (sceneLoaded == "Intro") {
						LoadUnloadedAudioClipsForSceneType (SceneTypes.Intro, true);
				} else if (sceneLoaded == "Menu") {
						LoadUnloadedAudioClipsForSceneType (SceneTypes.Menu, true);
					
				} else if (sceneLoaded == "GameOver") {
						LoadUnloadedAudioClipsForSceneType (SceneTypes.GameOver, true);

				} else if (sceneLoaded.Contains ("Level")) {
						LoadUnloadedAudioClipsForSceneType (SceneTypes.Level, true);				
				}
		}

		/// <summary>
		/// When a slideshow ends, force-unloads every clip of the first StoryVoices category,
		/// including DontAutoLoad ones. The chapter key is not used. Those clips load again on
		/// demand if they are played.
		/// </summary>
		public void OnActiveSlideshowFinished (string chapterKey)
		{
				foreach (SoundCategory soundCategory in soundCategories) {
						if (soundCategory.categoryName == GameSoundCategories.StoryVoices) {
								UnloadAudioClipsForSoundFiles (SceneTypes.All, soundCategory.sounds, true);
								break;
						}
				}		
		}

		private void LoadUnloadedAudioClipsForSceneType (SceneTypes loadForSceneType, bool unloadAudioClipsFromOtherScenes)
		{
				foreach (SoundCategory soundCategory in soundCategories) {	
						LoadUnloadedAudioClipsForSoundFiles (loadForSceneType, soundCategory.sounds, unloadAudioClipsFromOtherScenes);
				}
		}

		/// <summary>
		/// Skips DontAutoLoad files entirely. Files tagged with the requested type or with All are
		/// loaded if missing, and when the flag is set every other file is unloaded. For example,
		/// loading for Menu loads a Menu or All sound and drops a Level one.
		/// </summary>
		public void LoadUnloadedAudioClipsForSoundFiles (SceneTypes loadForSceneType, SoundFile[] soundFiles, bool unloadAudioClipsFromOtherScenes)
		{
				foreach (SoundFile soundFile in soundFiles) {		
						if (soundFile.loadSoundForScene != SceneTypes.DontAutoLoad) {
								if (soundFile.loadSoundForScene == loadForSceneType || soundFile.loadSoundForScene == SceneTypes.All) {
										if (soundFile.audioClipLoaded == false || soundFile.soundFile == null) {
												LoadAudioClipForSoundFile (soundFile);
										}
								} else {
										if (unloadAudioClipsFromOtherScenes) {
												UnloadAudioClipForSoundFile (soundFile);
										}
								}
						}
				}
		}

		private void UnloadAudioClipsForSceneType (SceneTypes unloadForSceneType)
		{
				foreach (SoundCategory soundCategory in soundCategories) {	
						UnloadAudioClipsForSoundFiles (unloadForSceneType, soundCategory.sounds, false);
				}
		}

		/// <summary>
		/// forceClear bypasses both the DontAutoLoad guard and the scene match, so every file
		/// passed in is unloaded. Without it, only files tagged exactly with the given type are
		/// unloaded.
		/// </summary>
		public static void UnloadAudioClipsForSoundFiles (SceneTypes unloadForSceneType, SoundFile[] soundFiles, bool forceClear)
		{
				foreach (SoundFile soundFile in soundFiles) {		
						if (soundFile.loadSoundForScene != SceneTypes.DontAutoLoad || forceClear) {
								if (soundFile.loadSoundForScene == unloadForSceneType || forceClear) {
										if (soundFile.audioClipLoaded == true || soundFile.soundFile != null) {

												UnloadAudioClipForSoundFile (soundFile);
										}
								} 
						}
				}
		}

		/// <summary>
		/// An empty or wrong path leaves the clip null and the flag false, so the next play tries
		/// the load again.
		/// </summary>
		private void LoadAudioClipForSoundFile (SoundFile soundFile)
		{	
				soundFile.soundFile = Resources.Load (soundFile.soundDynamicLoadPath, typeof(AudioClip)) as AudioClip;

				if (soundFile.soundFile != null) {
						soundFile.audioClipLoaded = true;
				} else {
						soundFile.audioClipLoaded = false;
				}
		}

	
		/// <summary>
		/// Releases the asset through Resources.UnloadAsset before dropping the reference. The flag
		/// is cleared even when no clip was held.
		/// </summary>
		private static void UnloadAudioClipForSoundFile (SoundFile soundFile)
		{
				if(soundFile.soundFile != null){
                Resources.UnloadAsset(soundFile.soundFile);
				}
				soundFile.soundFile = null;
				soundFile.audioClipLoaded = false;	
		}
	
		/// <summary>
		/// Polls once per second for the life of the component and marks free any slot whose source
		/// is not playing. A finished sound therefore holds its slot up to a second longer, and a
		/// looped sound holds it until it is stopped.
		/// </summary>
		private IEnumerator CheckForAudioSourcesToCleanUp ()
		{
				while (true) {
						yield return new WaitForSeconds (1);
						int debugCounter = 0;
						foreach (AudioSlot audioSlot in _audioSlots) {
								if (audioSlot.audioSource.isPlaying == false) {
										audioSlot.isOccupied = false;
								} else {
										debugCounter++;
								}
						}
						__DEBUG_usedAudioSources = debugCounter;
				}
		}
	
		/// <summary>
		/// Only gates later Play calls and saves the choice. Sounds already playing continue, and
		/// the PlaySoundFile overloads do not check the switch.
		/// </summary>
		public void DisableSound ()
		{
				if (_isSoundEnabled) {
						_isSoundEnabled = false;
						PlayerPrefs.SetInt ("SoundEnabled", 0);
				}
		}
	
		public void EnableSound ()
		{
				if (!_isSoundEnabled) {
						_isSoundEnabled = true;
						PlayerPrefs.SetInt ("SoundEnabled", 1);
				}
		}

		public bool IsSoundEnabled {
				get {
						return _isSoundEnabled;
				}
		}

		/// <summary>
		/// A missing key reads as 1, so sound starts enabled. Any stored value other than 1
		/// disables it.
		/// </summary>
		private void SetEnabledDisabledFromPlayerPrefs ()
		{
				int prefEnabled = PlayerPrefs.GetInt ("SoundEnabled", 1);
				if (prefEnabled == 1) {
						_isSoundEnabled = true;
				} else {
						_isSoundEnabled = false;
				}
		}
	
		/// <summary>
		/// Null-checks the other managers before unsubscribing, then clears Current so later
		/// callers see no manager.
		/// </summary>
		private void OnDestroy ()
		{
				StopAllCoroutines ();
				if (MelneVelManager.Current != null) {
						MelneVelManager.Current.SceneLoaded -= OnSceneLoaded;
				}
				if (SlideshowChapterManager.Current != null) {
						SlideshowChapterManager.Current.ActiveSlideshowFinished -= OnActiveSlideshowFinished;
				}
				_current = null;
		}

		/// <summary>
		/// Plays the first SoundFile with this name, searching categories in order. It uses the
		/// file's fixed pitch, or a random pitch between its bounds when randomizePitch is set.
		/// Does nothing when sound is off or no file has the name.
		/// </summary>
		public void Play (GameSounds soundName)
		{
				if (_isSoundEnabled) {
						foreach (SoundCategory soundCategory in soundCategories) {
								foreach (SoundFile soundFile in soundCategory.sounds) {
										if (soundFile.soundName == soundName) {
												float randomPitch = soundFile.playbackPitch;
												if (soundFile.randomizePitch == true) {
														randomPitch = Random.Range (soundFile.lowerPitchValue, soundFile.upperPitchValue);
												}
												PlaySoundFile (soundFile, randomPitch);
												return;
										}
								}
						}
				}
		}

		/// <summary>
		/// pitchProgression picks a point on the file's pitch range. With bounds 0.8 and 1.2, 0
		/// gives 0.8, 0.5 gives 1.0 and 1 gives 1.2. The value is not clamped, so 2 gives 1.6.
		/// randomizePitch and playbackPitch are ignored.
		/// </summary>
		public void PlayPitched (GameSounds soundName, float pitchProgression)
		{
				if (_isSoundEnabled) {
						foreach (SoundCategory soundCategory in soundCategories) {
								foreach (SoundFile soundFile in soundCategory.sounds) {
										if (soundFile.soundName == soundName) {
												float pitchTotalRange = soundFile.upperPitchValue - soundFile.lowerPitchValue;
												float progressivePitch = soundFile.lowerPitchValue + pitchTotalRange * pitchProgression;
												PlaySoundFile (soundFile, progressivePitch);
												return;
										}
								}
						}
				}
		}

		public void PlayRandomFromCategory (GameSoundCategories category)
		{
				if (_isSoundEnabled) {
						foreach (SoundCategory soundCategory in soundCategories) {
								if (soundCategory.categoryName == category) {
										// Random.Range with int arguments excludes the upper
										// bound, so any index can be picked. There is no break, so
										// each category with this name plays one sound.
										int randomIndex = Random.Range (0, soundCategory.sounds.Length);
										SoundFile soundFile = soundCategory.sounds [randomIndex];
										float randomPitch = soundFile.playbackPitch;
										if (soundFile.randomizePitch == true) {
												randomPitch = Random.Range (soundFile.lowerPitchValue, soundFile.upperPitchValue);
										}
										PlaySoundFile (soundFile, randomPitch);
								}
						}
				}
		}

		public void PlaySoundFile (SoundFile soundFile)
		{
				// Plays at pitch 1, not at the file's playbackPitch.
				PlaySoundFile (soundFile, 1);
		}

		public void PlaySoundFile (SoundFile soundFile, float pitch)
		{
				// Loads the clip on demand if scene preloading did not.
				if (soundFile.audioClipLoaded == false || soundFile.soundFile == null) {
						LoadAudioClipForSoundFile (soundFile);
				}

				// A full pool drops the sound with an error instead of queueing it.
				AudioSource audioSource = GetAvailableAudioSource ();
					
				if (audioSource == null) {
						Debug.LogError ("OUT OF AUDIO SOURCES");
						return;
				}
				
				if (soundFile.soundFile == null) {
						Debug.LogError ("Could not play sound, because not loaded: " + soundFile.soundName.ToString ());
				}
					
				//configure the audiosource and play the sound
				audioSource.loop = soundFile.looped;
				audioSource.clip = soundFile.soundFile;
				// Volume is set on every play, which also restores a source left at zero by an
				// earlier fade.
				audioSource.volume = soundFile.playbackVolume;
				audioSource.pitch = pitch;
				audioSource.Play ();
		}

		public void Stop (GameSounds soundName)
		{
				Stop (soundName, -1);
		}

		/// <summary>
		/// A negative fadeOutTime, as passed by the one-argument overload, stops at once. Otherwise
		/// each source fades over that many seconds. Sources are matched by clip reference, so any
		/// playing slot with the same clip is stopped, whatever SoundFile started it.
		/// </summary>
		public void Stop (GameSounds soundName, float fadeOutTime)
		{
				AudioClip clipToSearchFor = null;

				foreach (SoundCategory soundCategory in soundCategories) {
						foreach (SoundFile soundFile in soundCategory.sounds) {
								if (soundFile.soundName == soundName) {
										clipToSearchFor = soundFile.soundFile;
										break;
								}
						}
				}
			
				foreach (AudioSlot audioSlot in _audioSlots) {
					
				
						if (audioSlot.isOccupied && audioSlot.audioSource.clip == clipToSearchFor && audioSlot.audioSource.isPlaying) {
							
								if (fadeOutTime < 0) {
										audioSlot.audioSource.Stop ();
								} else {
										StartCoroutine (FadeAndStopAudioSourceCR (audioSlot.audioSource, fadeOutTime));
								}
						}
				}				
		}

		/// <summary>
		/// Fades linearly in game time from the current volume to 0. Starting at 0.8 over 2
		/// seconds, the volume is 0.4 after one second. The fade gives up without stopping if the
		/// source stopped or was given another clip in the meantime, so a sound that reused the
		/// slot keeps playing.
		/// </summary>
		private IEnumerator FadeAndStopAudioSourceCR (AudioSource audioSource, float fadeOutTime)
		{
				float fadeDownStartTime = Time.time;
				float startVolume = audioSource.volume;
				float endVolume = 0;

				float elapsedTime = Time.time - fadeDownStartTime;
				float t = elapsedTime / fadeOutTime;
				float newVol = Mathf.Lerp (startVolume, endVolume, t);
				AudioClip fadeClip = audioSource.clip;

				while (t < 1) {  
						elapsedTime = Time.time - fadeDownStartTime;
						t = elapsedTime / fadeOutTime;
						newVol = Mathf.Lerp (startVolume, endVolume, t);
						audioSource.volume = newVol;
						yield return new WaitForEndOfFrame ();
						if (!audioSource.isPlaying || audioSource.clip != fadeClip) {
								yield break;
						}
				}

				audioSource.Stop ();
		}

		/// <summary>
		/// Returns the length in seconds of the first matching file's clip, which must be loaded.
		/// Returns 0 when no file has the name.
		/// </summary>
		public float GetSoundLength (GameSounds soundName)
		{
				foreach (SoundCategory soundCategory in soundCategories) {
						foreach (SoundFile soundFile in soundCategory.sounds) {
								if (soundFile.soundName == soundName) {
										return soundFile.soundFile.length;
								}
						}
				}
						
				return 0;
		}
	
		/// <summary>
		/// Hands out the first free slot and marks it busy at once. Returns null when every slot is
		/// busy.
		/// </summary>
		protected AudioSource GetAvailableAudioSource ()
		{
		
				//walk our available list
				foreach (AudioSlot slot in _audioSlots) {
						if (!slot.isOccupied) {
								slot.isOccupied = true;
								return slot.audioSource;					
						}
				}
		
		
				return null;
		}
}
