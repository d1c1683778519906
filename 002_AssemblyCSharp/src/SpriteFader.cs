/*
 * Fades a target object's sprites and text in or out and tracks the result. With
 * includeChildSprites off, Awake caches one SpriteRoot or SpriteText on fadeObject and only that
 * is faded. Otherwise every child is faded through FadeSpriteUtility's IncludeChildren calls.
 * FadeInOut keeps two running flags and the last completed state, so a request either completes at
 * once, is refused, or stops the opposite fade before starting. Each caller's callback receives
 * CompletedOrAlreadyFaded, or AbortedOrAlreadyRunning when the request is refused or cut short.
 * Showing and hiding always cover every child sprite and text, inactive ones included.
 */
using UnityEngine;

public class SpriteFader : MonoBehaviour
{
    /// <summary>
    /// NeverFaded matches neither early-exit check in FadeInOut, so the first fade always runs.
    /// </summary>
    private enum CurrentFade
    {
        NeverFaded,
        FadedIn,
        FadedOut
    }

    private enum FadeType
    {
        FadeIn,
        FadeOut
    }

    /// <summary>
    /// At most one of these is true at a time; FadeInOut sets them after starting a fade, and the
    /// completion delegate clears them.
    /// </summary>
    bool _fadingIn = false;
    bool _fadingOut = false;

    public GameObject fadeObject;
    Object _spriteOrText;
    public bool includeChildSprites = false;

    /// <summary>
    /// Kept so a fade cut short by the opposite direction can report AbortedOrAlreadyRunning to its
    /// caller; cleared when that fade completes.
    /// </summary>
    System.Action<SpriteFaderStatus> _lastFadeInCallback;
    System.Action<SpriteFaderStatus> _lastFadeOutCallback;

    SpriteFader.CurrentFade _currentFade = SpriteFader.CurrentFade.NeverFaded;

    /// <summary>
    /// Stops running fades, drops state and callbacks without invoking them, and resets alpha; it
    /// then optionally hides everything.
    /// </summary>
    public void Initialize(bool startHidden = false)
    {
        FadeSpriteUtility.StopFadeInOutIncludeChildren(fadeObject);

        CleanUp();

        FadeSpriteUtility.ResetFadeIncludeChildren(fadeObject);

        if (startHidden)
        {
            Hide();
        }
    }

    public void FadeIn(float duration = 0.5f, System.Action<SpriteFaderStatus> fadeInCallback = null, float finalAlpha = 1f)
    {
        FadeInOut(FadeType.FadeIn, duration, fadeInCallback, finalAlpha);
    }

    public void FadeOut(float duration = 0.5f, System.Action<SpriteFaderStatus> fadeInCallback = null)
    {
        FadeInOut(FadeType.FadeOut, duration, fadeInCallback);
    }

    void Hide(bool val)
    {
        // The true argument includes inactive children, so this walks the whole hierarchy whatever
        // includeChildSprites says.
        SpriteRoot[] spriteRoots = fadeObject.GetComponentsInChildren<SpriteRoot>(true);
        SpriteText[] spriteTexts = fadeObject.GetComponentsInChildren<SpriteText>(true);

        foreach (SpriteRoot spriteRoot in spriteRoots)
        {
            if (spriteRoot != null)
            {
                spriteRoot.Hide(val);
            }
        }

        foreach (SpriteText spriteText in spriteTexts)
        {
            if (spriteText != null)
            {
                spriteText.Hide(val);
            }
        }
    }

    void Awake()
    {
        if (fadeObject != null)
        {
            // cache this
            if (!includeChildSprites)
            {
                // SpriteRoot wins when both components exist; if neither is present, _spriteOrText
                // stays null.
                _spriteOrText = fadeObject.GetComponent<SpriteRoot>();

                if (_spriteOrText == null)
                {
                    _spriteOrText = fadeObject.GetComponent<SpriteText>();
                }
            }
        }
    }

    public void Hide()
    {
        Hide(true);
    }

    public void Show()
    {
        Hide(false);
    }

    void FadeInOut(FadeType fadeType, float duration, System.Action<SpriteFaderStatus> fadeInOutCallback = null, float finalAlpha = 1f)
    {
        bool force = false;

        // ignore if the fade is already at the desired state
        if (!(_fadingIn || _fadingOut))
        {
            if ((_currentFade == CurrentFade.FadedIn && fadeType == FadeType.FadeIn) ||
                (_currentFade == CurrentFade.FadedOut && fadeType == FadeType.FadeOut))
            {
                if (fadeInOutCallback != null)
                {
                    fadeInOutCallback(SpriteFaderStatus.CompletedOrAlreadyFaded);
                }

                return;
            }
        }

        // ignore if we are already fading in/out
        if ((fadeType == FadeType.FadeIn && _fadingIn) ||
            (fadeType == FadeType.FadeOut && _fadingOut))
        {
            if (fadeInOutCallback != null)
            {
                fadeInOutCallback(SpriteFaderStatus.AbortedOrAlreadyRunning);
            }

            return;
        }

        // if we are currently fading off/fading in, use this information for the force but kill the fade
        if (fadeType == FadeType.FadeIn && _fadingOut) // currently fading out
        {
            FadeSpriteUtility.StopFadeInOutIncludeChildren(fadeObject);

            if (_lastFadeOutCallback != null)
            {
                _lastFadeOutCallback(SpriteFaderStatus.AbortedOrAlreadyRunning);
            }

            force = true;
        }
        else if (fadeType == FadeType.FadeOut && _fadingIn) // currently fading in
        {
            FadeSpriteUtility.StopFadeInOutIncludeChildren(fadeObject);

            if (_lastFadeInCallback != null)
            {
                _lastFadeInCallback(SpriteFaderStatus.AbortedOrAlreadyRunning);
            }
        }

        // Reached only after the checks above, so this holds whenever fadeType is FadeIn.
        if (!(_fadingIn) && fadeType == FadeType.FadeIn)
        {
            _lastFadeInCallback = fadeInOutCallback;

            // Unhides before fading so the sprites are visible while their alpha rises.
            Hide(false);

            if (!includeChildSprites)
            {
                FadeSpriteUtility.FadeIn(_spriteOrText, duration, () =>
                {
                    _fadingIn = false;
                    _currentFade = CurrentFade.FadedIn;
                    _lastFadeInCallback = null;

                    if (fadeInOutCallback != null)
                    {
                        fadeInOutCallback(SpriteFaderStatus.CompletedOrAlreadyFaded);
                    }
                }, finalAlpha, force);
            }
            else
            {
                FadeSpriteUtility.FadeInIncludeChildren(fadeObject, duration, () =>
                {
                    _fadingIn = false;
                    _currentFade = CurrentFade.FadedIn;
                    _lastFadeInCallback = null;

                    if (fadeInOutCallback != null)
                    {
                        fadeInOutCallback(SpriteFaderStatus.CompletedOrAlreadyFaded);
                    }
                }, finalAlpha, force);
            }

            // The completion delegate clears _fadingIn again when the fade finishes.
            _fadingIn = true;
            _fadingOut = false;
        }
        else if (!_fadingOut && fadeType == FadeType.FadeOut)
        {
            _lastFadeOutCallback = fadeInOutCallback;

            if (!includeChildSprites)
            {
                FadeSpriteUtility.FadeOut(_spriteOrText, duration, () =>
                {
                    _fadingOut = false;
                    _currentFade = CurrentFade.FadedOut;
                    _lastFadeOutCallback = null;

                    // Hiding only on completion keeps the sprites visible while their alpha drops.
                    Hide(true);

                    if (fadeInOutCallback != null)
                    {
                        fadeInOutCallback(SpriteFaderStatus.CompletedOrAlreadyFaded);
                    }
                });
            }
            else
            {
                FadeSpriteUtility.FadeOutIncludeChildren(fadeObject, duration, () =>
                {
                    _fadingOut = false;
                    _currentFade = CurrentFade.FadedOut;
                    _lastFadeOutCallback = null;

                    Hide(true);

                    if (fadeInOutCallback != null)
                    {
                        fadeInOutCallback(SpriteFaderStatus.CompletedOrAlreadyFaded);
                    }
                });
            }

            _fadingIn = false;
            _fadingOut = true;
        }
    }

    void CleanUp()
    {
        _fadingIn = false;
        _fadingOut = false;
        _lastFadeInCallback = null;
        _lastFadeOutCallback = null;
        _currentFade = CurrentFade.NeverFaded;
    }

	void OnDestroy ()
	{
		// CleanUp clears the pending callbacks without calling them.
		CleanUp ();
	}
}
