using UnityEngine;

public class AnimateTo : MonoBehaviour
{
	public Transform endPosition;
	public float animationDuration = 1;
	public float animationDelay = 1;

	void Start ()
	{
		// Slides in only on a cold start (Level.None); coming from anywhere else it snaps
		// straight to the end.
		if (AppManager.Current.menuLoadedFromLevel != Level.None)
		{
			gameObject.transform.position = endPosition.position;
		}
		else
		{
            AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, endPosition.localPosition, new EZAnimation.Interpolator(EZAnimation.quarticOut),
				animationDuration, animationDelay, null, null);

		    // The sound is timed at 0.9 seconds on its own, not from animationDelay.
		    InvokeUtility.RunActionDelayed(() => SoundManager.Current.Play(GameSounds.MenuChangeColor), 0.9f, this);
		}
	}
}
