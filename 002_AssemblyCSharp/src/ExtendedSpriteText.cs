/*
 * A SpriteText that can pulse its scale when its text changes and can count a number toward a
 * target over time. SetTextAndPulsate sets the text, scales the object to pulsateSize, then scales
 * it back to the scale captured in Start. SetAndIncrementIntOverTime runs a coroutine that
 * rewrites the text every frame. Assigning Text stops running coroutines, so a count in progress
 * ends when plain text is set.
 */
using UnityEngine;
using System.Collections;

public class ExtendedSpriteText : SpriteText
{
    public float pulsateSize;
    public float pulsateSpeed;

    private Vector3 _originalScale;
    private bool _pulsateIsRunning;
	
    /// <summary>
    /// This hides the base property, so only assignments made through an ExtendedSpriteText
    /// reference stop coroutines.
    /// </summary>
    public new string Text
    {
        get
        {
            return base.Text;
        }

        set
        {
            StopAllCoroutines();
            base.Text = value;
        }
    }
	
    private void Start()
    {
        _originalScale = transform.localScale;
        base.Start();
    }


    public void SetTextAndPulsate(string txt, bool force)
    {
        // The same text without force does nothing, so there is no pulse.
        if (!force && txt == this.Text)
        {
            return;
        }
		
		StopAllCoroutines();
        
        this.Text = txt;
        
        // A pulse that is already running is not restarted; only the text changes. The flag is set
        // when the grow step starts and cleared when the shrink step ends.
        if (!_pulsateIsRunning)
        {
            // Each half uses half of pulsateSpeed; for example, 0.4 gives 0.2 s to grow and 0.2 s
            // to shrink.
            AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, new UnityEngine.Vector3(pulsateSize, pulsateSize, pulsateSize), 
                EZAnimation.quarticOut, pulsateSpeed * 0.5f, 0f,
            (anim) =>
            {
                _pulsateIsRunning = true;
            },
            (anim) =>
            {
                AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, _originalScale,
                    EZAnimation.quarticOut, pulsateSpeed * 0.5f, 0f, null,
                    (anim2) =>
                    {
                        _pulsateIsRunning = false;
                        transform.localScale = _originalScale;
                    });
            });
        }
    }
	
	public void SetAndIncrementIntOverTime(int oldValue, int newValue, float totalTime)
	{
		StopAllCoroutines();
		StartCoroutine(SetAndIncrementTextOverTimeCR(newValue, oldValue, totalTime));
	}
	
	IEnumerator SetAndIncrementTextOverTimeCR(int newValue, int oldValue, float totalTime)
	{
		float endTime = Time.time + totalTime;
		float timeLeft = endTime - Time.time;
		// progress rises from 0 toward 1; with totalTime 2 and 0.5 s elapsed it is 0.25, so the
		// text shows oldValue plus a quarter of the difference. With totalTime 0 or less the loop
		// never runs.
		float progress = 1f - (timeLeft / totalTime);

		while (timeLeft > 0)
		{
			// On the last pass timeLeft is at or below 0, so progress is at least 1 and Mathf.Lerp
			// clamps the shown value to newValue.
			timeLeft = endTime - Time.time;
			progress = 1f - (timeLeft / totalTime);

			base.Text = StringFormatter.GetThousandFormattedMilliTextWithK((int) Mathf.Lerp((float) oldValue, (float) newValue, progress));
			
			yield return new WaitForEndOfFrame();
		}
	}
}
