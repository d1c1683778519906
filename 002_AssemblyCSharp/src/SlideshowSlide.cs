/*
 * Shows one slide: a group of mesh renderers and sprites that stay hidden until StartSlide, then
 * fade in and can zoom and pan (the Ken Burns move) across totalShowTime. Timed StorySound entries
 * each play a sound and can reveal a text sprite. StartSlide records the start time that
 * GetSlideElapsedTime measures from, and both the sound coroutine and SkipToNextStepWithinSlide
 * depend on that time. StopSlide stops sounds and coroutines and fades out or not, after which
 * HideAndCleanup hides the renderers, unloads textures and restores the original Ken Burns
 * transform. When unloading is enabled, textures are loaded and unloaded once per shared material
 * through MelneVelManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The sound coroutine sets played, and nothing in SlideshowSlide clears it, so each entry fires at
/// most once even if the slide is started again. SkipToNextStepWithinSlide can overwrite
/// playAfterSeconds.
/// </summary>
[System.Serializable]
public class StorySound {
    public float playAfterSeconds = 0f;
    public GameSounds soundToPlay;
    public bool fadeInTextSprite = true;
    public bool scaleInTextSprite = false;
    public PackedSprite textSprite = null;
    public bool played;
}

public class SlideshowSlide : MonoBehaviour {
    #region Serialized Variables
    public StorySound[] storySounds;
    public SupportedSpriteResolutions supportedSpriteResolution = SupportedSpriteResolutions.Hd;
    #endregion
    
    #region Variables exposed in inspector
    /// <summary>
    /// Gives how long the slide stays fully visible and how long the Ken Burns move lasts.
    /// KenBurnsCR divides by this value, so at 0 the first t is NaN and the move loop never runs.
    /// </summary>
    public float totalShowTime;
    
    // For fading
    public Transform autoFadeParent;
    
    // For kenBurns
    public Transform kenBurnsParent;
    #endregion

    #region Private vars
    private bool _slideStarted = false;
    private float _slideStartTime = 0f;
    /// <summary>
    /// Filled on the first HideAllMeshRenderers call, which Awake makes, so renderers added under
    /// the slide later are not included.
    /// </summary>
    private MeshRenderer[] _meshRenderers;
    
    private Vector3 _initialKenBurnsParentScale;
    private Vector3 _initialKenBurnsParentLocalPosition;
    /// <summary>
    /// Captured once, on the first StartSlide with Ken Burns enabled, so restarts scale from the
    /// authored transform rather than from a zoomed one.
    /// </summary>
    private bool _initialKenBurnsValuesSet = false;
    
    private bool _animate = false;
    private float _singleSlideTransitionTime;
    
    private bool _unloadNonVisibleSlideTextures = true;
    #endregion
    
    [Header("3 part background")]
    public ThreePartBackground threePartBackgroundAligner;

    [Header("Ken Burns Effect")]
    public bool useKenBurns = true;
    public float kenBurnsStartScale = 1f;
    public float kenBurnsEndScale = 1.1f;
    
    public Vector3 kenBurnsStartLocalPosition = Vector3.zero;
    public Vector3 kenBurnsEndLocalPosition = Vector3.zero;
    
    #region Methods
    private void Awake() {
        HideAllMeshRenderers(true);
    }
    
    public void StartSlide(bool unloadNonVisibleSlideTextures, bool animate, float singleSlideTransitionTime) {
        if (!_initialKenBurnsValuesSet) {
            if (useKenBurns) {
                _initialKenBurnsParentScale = kenBurnsParent.localScale;
                _initialKenBurnsParentLocalPosition = kenBurnsParent.localPosition;
                
                _initialKenBurnsValuesSet = true;
            }
        }
        
        if (useKenBurns) {
            // Start and end scales multiply the captured original scale: an original of (2,2,2)
            // with a start of 1 and an end of 1.1 grows from (2,2,2) to (2.2,2.2,2.2). The
            // position is set absolutely, not relative to the original.
            kenBurnsParent.localScale = _initialKenBurnsParentScale * kenBurnsStartScale;
            kenBurnsParent.localPosition = kenBurnsStartLocalPosition;
        }
        
        _animate = animate;
        _singleSlideTransitionTime = singleSlideTransitionTime;
        
        // Renderers are re-enabled before the textures load, because Awake and HideAndCleanup
        // leave them disabled.
        HideAllMeshRenderers(false);
        
        _unloadNonVisibleSlideTextures = unloadNonVisibleSlideTextures;
        
        LoadSlideTexture();
        
        // _slideStarted drives both coroutines started below and GetSlideElapsedTime, so it has to
        // be set before they start.
        _slideStarted = true;
        _slideStartTime = Time.time;
        
        // When threePartBackgroundAligner is assigned it takes over the fading, otherwise
        // autoFadeParent is used. Non-animated slides go through the same call with a 0 duration.
        if (_animate) {
            if(threePartBackgroundAligner != null) {
                threePartBackgroundAligner.FadeIn(_singleSlideTransitionTime);
            } else {
                FadeSpriteUtility.FadeInIncludeChildren(autoFadeParent.gameObject, _singleSlideTransitionTime);
            }
        } else {
            if(threePartBackgroundAligner != null) {
                threePartBackgroundAligner.FadeIn(0F);
            } else {
                FadeSpriteUtility.FadeInIncludeChildren(autoFadeParent.gameObject, 0F);
            }
        }
        
        StartCoroutine(CheckToStartPlayingSoundAndTextCR());
        
        if (useKenBurns) {
            StartCoroutine(KenBurnsCR());
        }
    }
    
    /// <summary>
    /// onDestroyInProgress skips the text-sprite fades and the animated background fade-out. In
    /// that case HideAndCleanup and doneCallback run immediately.
    /// </summary>
    public void StopSlide(Action doneCallback, bool shouldAnimateOut, bool onDestroyInProgress) {
        FadeSpriteUtility.StopFadeInOutIncludeChildren(gameObject);
        foreach (StorySound storySound in storySounds) {
            if (storySound.played) {
                SoundManager.Current.Stop(storySound.soundToPlay);
                if (storySound.textSprite != null && !onDestroyInProgress) {
                    if (shouldAnimateOut) {
                        FadeSpriteUtility.FadeOut(storySound.textSprite, 0.3f);
                    } else {
                        FadeSpriteUtility.FadeOut(storySound.textSprite, 0f);
                    }
                }
            }
        }
        // Stops the sound and Ken Burns coroutines before any fade-out begins, so the Ken Burns
        // move freezes where it is.
        StopAllCoroutines();
        
        if (shouldAnimateOut && !onDestroyInProgress) {
            if(threePartBackgroundAligner != null) {
                threePartBackgroundAligner.FadeOut(_singleSlideTransitionTime, delegate() {
                    HideAndCleanup();
                    
                    if (doneCallback != null) {
                        doneCallback();
                    }
                });
            } else {
                FadeSpriteUtility.FadeOutIncludeChildren(autoFadeParent.gameObject, _singleSlideTransitionTime, delegate() {
                    HideAndCleanup();
                    
                    if (doneCallback != null) {
                        doneCallback();
                    }
                });
            }
        } else {
            HideAndCleanup();
            
            if (doneCallback != null) {
                doneCallback();
            }
        }
        
        // Cleared right away even if the fade-out completes later, so GetSlideElapsedTime returns
        // 0 during the fade.
        _slideStarted = false;
    }

    /// <summary>
    /// Reuses the animate flag from the last StartSlide, so a slide that faded in also fades out.
    /// </summary>
    public void StopSlide(Action doneCallback) {
        StopSlide(doneCallback, _animate, false);
    }
    
    /// <summary>
    /// Only the first unplayed entry is made due, by setting its threshold to the current elapsed
    /// time. The sound coroutine then plays it on a later 0.1 s poll, once elapsed time has moved
    /// past that threshold. Every other entry, played or not, gets a 0.5 s Stop call. Returns false
    /// when every entry has already played.
    /// </summary>
    public bool SkipToNextStepWithinSlide() {
        bool anyActionsSkipped = false;
        
        foreach (StorySound storySound in storySounds) {
            if (!anyActionsSkipped && !storySound.played) {
                storySound.playAfterSeconds = GetSlideElapsedTime();
                anyActionsSkipped = true;
            }
            else {
                SoundManager.Current.Stop(storySound.soundToPlay, 0.5f);
            }
        }
        
        return anyActionsSkipped;
    }

    private void HideAndCleanup() {
        HideAllMeshRenderers(true);
        
        UnloadSlideTexture();
        
        if (_initialKenBurnsValuesSet) {
            if (useKenBurns) {
                kenBurnsParent.localScale = _initialKenBurnsParentScale;
                kenBurnsParent.localPosition = _initialKenBurnsParentLocalPosition;
            }
        }
    }
    
    /// <summary>
    /// Returns 0 when the slide has not started, so unplayed entries with a non-negative delay are
    /// not yet due.
    /// </summary>
    public float GetSlideElapsedTime() {
        if (_slideStarted) {
            return (Time.time - _slideStartTime);
        }
        
        return 0f;
    }
    
    /// <summary>
    /// Polls every 0.1 s and plays at most one StorySound per poll, so two sounds that fall due
    /// together start at least 0.1 s apart.
    /// </summary>
    private IEnumerator CheckToStartPlayingSoundAndTextCR() {
        while(_slideStarted) {
            StorySound storySoundToPlayAndTextToShow = GetSlideToPlaySoundForAndShowText();
            if (storySoundToPlayAndTextToShow != null) {
                storySoundToPlayAndTextToShow.played = true;
                
                SoundManager.Current.Play(storySoundToPlayAndTextToShow.soundToPlay);
                if (storySoundToPlayAndTextToShow.textSprite != null) {
                    if (storySoundToPlayAndTextToShow.fadeInTextSprite) {
                        FadeSpriteUtility.FadeIn(storySoundToPlayAndTextToShow.textSprite, 0.5f);
                    } else {
                        storySoundToPlayAndTextToShow.textSprite.SetColor(Colors.visibleHalf);
                    }
                    
                    if (storySoundToPlayAndTextToShow.scaleInTextSprite) {
                        AnimateScale.Do(
                            storySoundToPlayAndTextToShow.textSprite.gameObject,
                            EZAnimation.ANIM_MODE.FromTo,
                            Vector3.zero,
                            Vector3.one,
                            EZAnimation.quarticInOut,
                            0.5f,
                            0f,
                            null,
                            null
                        );
                    }
                }
            }
            
            yield return new WaitForSeconds(0.1f);
        }
    }
    
    /// <summary>
    /// Lerps from the transform set in StartSlide to the end scale (a multiple of the original) and
    /// the end position over totalShowTime. For example, with totalShowTime 10, at 5 s t is 0.5 and
    /// a 1.0 to 1.1 scale sits at 1.05 times the original. The loop ends when t reaches 1 or when
    /// StopSlide clears _slideStarted.
    /// </summary>
    private IEnumerator KenBurnsCR() {
        // Simple lerp based on percentage of total slide time so far        
        float kenBurnsStartTime = Time.time;
        float kenBurnsEndTime = Time.time + totalShowTime;
                
        Vector3 kenBurnsScaleFrom = kenBurnsParent.localScale;
        Vector3 kenBurnsScaleTo = (_initialKenBurnsParentScale * kenBurnsEndScale);
        
        Vector3 kenBurnsLocalPositionFrom = kenBurnsParent.localPosition;
        Vector3 kenBurnsLocalPositionTo = kenBurnsEndLocalPosition;
                
        // On the first frame elapsedTime is 0, so t starts at 0.
        float elapsedTime = Time.time - kenBurnsStartTime;
        float t = elapsedTime / totalShowTime;
            
        while (_slideStarted && t < 1f) {
            Vector3 newScale = Vector3.Lerp(kenBurnsScaleFrom, kenBurnsScaleTo, t);
            kenBurnsParent.localScale = newScale;
            
            Vector3 newLocalPosition = Vector3.Lerp(kenBurnsLocalPositionFrom, kenBurnsLocalPositionTo, t);
            kenBurnsParent.localPosition = newLocalPosition;
            
            elapsedTime = Time.time - kenBurnsStartTime;
            t = elapsedTime / totalShowTime;
            
            yield return new WaitForEndOfFrame();
        }
    }
    
    /// <summary>
    /// Returns the first unplayed entry in array order whose delay has strictly passed, or null
    /// when no entry is due.
    /// </summary>
    private StorySound GetSlideToPlaySoundForAndShowText() {
        foreach(StorySound storySound in storySounds) {
            if (!storySound.played) {
                if (GetSlideElapsedTime() > storySound.playAfterSeconds) {
                    return storySound;
                }
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Passes onDestroyInProgress so that no text fades or animated fade-outs are started during
    /// teardown.
    /// </summary>
    private void OnDestroy() {
        StopSlide(null, false, true);
    }
    
    /// <summary>
    /// The HashSet makes each shared material load once, however many renderers use it. Afterwards
    /// every child PackedSprite is reinitialised and its fade reset. threePartBackgroundAligner is
    /// initialised whether or not unloading is enabled.
    /// </summary>
    private void LoadSlideTexture() {
        if (_unloadNonVisibleSlideTextures) {
            HashSet<Material> usedMaterialsSet = new HashSet<Material>();
            
            foreach(MeshRenderer meshRenderer in _meshRenderers) {
                if (meshRenderer != null && meshRenderer.sharedMaterial != null) {
                    if (!usedMaterialsSet.Contains(meshRenderer.sharedMaterial)) {
                        usedMaterialsSet.Add(meshRenderer.sharedMaterial);
                        
                        MelneVelManager.DynamicallyLoadTextureForMaterial(meshRenderer.sharedMaterial, false, this, supportedSpriteResolution);
                    }
                }
            }
            
            PackedSprite[] packedSprites = gameObject.GetComponentsInChildren<PackedSprite>();
            foreach (PackedSprite packedSprite in packedSprites) {
                packedSprite.Reinitialize();
                FadeSpriteUtility.ResetFade(packedSprite,true);
            }
            
            usedMaterialsSet.Clear();
        }

        if(threePartBackgroundAligner != null) {
            threePartBackgroundAligner.Initialize();
        }
    }
    
    /// <summary>
    /// Mirrors LoadSlideTexture: it unloads, once per material, only those materials that
    /// MelneVelManager reports as dynamically loaded.
    /// </summary>
    private void UnloadSlideTexture() {
        if (_unloadNonVisibleSlideTextures) {
            HashSet<Material> usedMaterialsSet = new HashSet<Material>();
            
            foreach(MeshRenderer meshRenderer in _meshRenderers) {
                if (MelneVelManager.IsTextureDynamicallyLoadedForMaterial(meshRenderer.sharedMaterial) && meshRenderer != null && meshRenderer.sharedMaterial != null) {
                    if (!usedMaterialsSet.Contains(meshRenderer.sharedMaterial)) {
                        usedMaterialsSet.Add(meshRenderer.sharedMaterial);
                        
                        MelneVelManager.UnloadDynamicallyLoadedTextureForMaterial(meshRenderer.sharedMaterial, this);
                    }
                }
            }
            
            usedMaterialsSet.Clear();
        }
    }
    
    /// <summary>
    /// The renderer list is built lazily on the first call. Awake makes that call with hide set to
    /// true, so slides start invisible.
    /// </summary>
    private void HideAllMeshRenderers(bool hide) {
        if (_meshRenderers == null) {
            _meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
        }
        
        foreach(MeshRenderer meshRenderer in _meshRenderers) {
            meshRenderer.enabled = !hide;
        }
    }
    #endregion
}
