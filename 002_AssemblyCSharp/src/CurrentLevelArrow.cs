/*
 * Shows a bouncing arrow button that points at the current level and can forward presses to a
 * caller. StartPointingAndShow grows the button in and then starts a position animation.
 * StopPointingAndHide stops the animations, zeroes the scale and drops the callback. _pointing
 * keeps the intro animation from restarting while it is already running.
 */
using UnityEngine;

public class CurrentLevelArrow : MonoBehaviour {

    public UIButton buttonWithAction;

    public EZAnimation.EASING_TYPE animationEasing = EZAnimation.EASING_TYPE.Linear;

    private System.Action _arrowPressedCallback;

    private bool _pointing;

    Vector3 _startPosition = Vector3.zero;

    // Use this for initialization
    void Awake () {
        buttonWithAction.scriptWithMethodToInvoke = this;
        // The lambda reads _arrowPressedCallback when pressed, so a later start or stop changes
        // what a press does without rewiring the button.
        buttonWithAction.actionToInvoke = () =>
            {
                if (_arrowPressedCallback != null)
                {
                    _arrowPressedCallback();
                }
            };
        StopPointingAndHide(true);
	}

    public void StopPointingAndHide()
    {
        StopPointingAndHide(true);
    }
	
    public void StartPointingAndShow(System.Action arrowPressedCallback = null)
    {
        buttonWithAction.Hide(false);

        _arrowPressedCallback = arrowPressedCallback;
        // Without a callback the button is disabled, so presses do nothing.
        if (_arrowPressedCallback != null)
        {
            buttonWithAction.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            buttonWithAction.Hide(false);
        }
        else
        {
            buttonWithAction.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            buttonWithAction.Hide(true);
        }

		_startPosition = transform.localPosition;

        if (!_pointing)
        {
            gameObject.SetActive(true);
            buttonWithAction.Hide(false);
            // Scales the button from zero to one over 0.4 seconds, then moves the arrow from its
            // recorded start to 0.15 units below it.
            AnimateScale.Do(buttonWithAction.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one, new EZAnimation.Interpolator(EZAnimation.linear), 
                .4f, 0, null, (EZAnimation anim) =>
	            {
                   AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, _startPosition, 
                                      _startPosition + Vector3.down * .15f, EZAnimation.GetInterpolator(animationEasing), -0.25f, 0, null, null);
	            }
                );
		    _pointing = true;
        }
    }

    void StopPointingAndHide(bool forceSet)
    {
        // A forced call resets even when not pointing; the lines after this block always disable
        // the button and clear the callback.
        if (_pointing || forceSet) {
            EZAnimator.StopAnimations(gameObject);
            buttonWithAction.transform.localScale = Vector3.zero;
		    _pointing = false;
		    buttonWithAction.Hide(true);
        }
        buttonWithAction.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        buttonWithAction.Hide(true);
        _arrowPressedCallback = null;

    }

}
