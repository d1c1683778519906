/*
 * Scales its object back and forth between minScaleSize and maxScaleSize with EZAnimation. Each
 * half's completion callback starts the next half, so the loop runs until StopScalSprite. Stopping
 * restores the scale captured in Awake.
 */
using UnityEngine;

public class PulsateSprite : MonoBehaviour
{
    public Vector3 minScaleSize = new Vector3(.9f, .9f, .9f);
	public Vector3 maxScaleSize = new Vector3(1.1f, 1.1f, 1.1f);
    public float transitionSpeed = 0.5f;
    public bool autoStart = true;
    
    public EZAnimation.EASING_TYPE easingType;

    Vector3 _startScale;
    EZAnimation _anim;
    bool _running = false;

    void Awake()
    {
        this._startScale = transform.localScale;
    }

    void Start()
    {
        if (autoStart)
        {
            StartScaleSprite();
        }
    }

    public void StartScaleSprite()
    {
        // Prevents a second, overlapping animation chain from starting.
        if (!_running)
        {
            _running = true;
            ScaleSpriteOneTime();
        }
    }

    public void StopScalSprite()
    {
        StopAllCoroutines();
        if (EZAnimator.Exists())
        {
            EZAnimator.StopAnimations(gameObject);
            if (_anim != null)
                _anim.Stop();
        }
        // The animations move between the two configured sizes, not the start scale, so this puts
        // the object back at its size from before pulsing.
        transform.localScale = _startScale;
        _running = false;
    }

    void ScaleSpriteOneTime()
    {
        // The first half goes from min to max. Its callback stops it and runs max to min, and that
        // half's callback calls this method again, with _anim holding the current half.
        _anim = AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, minScaleSize, maxScaleSize,
            EZAnimation.GetInterpolator(easingType), transitionSpeed, 0f, null,
            (anim) =>
            {
                if (_anim != null)
                    _anim.Stop();

                _anim = AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, maxScaleSize, minScaleSize,
                    EZAnimation.GetInterpolator(easingType), transitionSpeed, 0f, null,
                    (anim2) =>
                    {
                        if (_anim != null)
                            _anim.Stop();

                        ScaleSpriteOneTime();
                        return;
                    });

                return;
            });
    }

    void OnDestroy()
    {
        StopScalSprite();
    }
}
