/*
 * Keeps the gold label in step with the current player profile's gold bars, refreshing it once on
 * Start and again each time the "NotifyPlayerProfileGoldbarsUpdated" message arrives while the
 * object is enabled. Callers can also write a value straight into the label and ask for a short
 * pulse that scales the label up and back.
 */
using UnityEngine;
using System.Collections;

public class MoneyBar : MonoBehaviour
{
	public PackedSprite gemIcon;
	public SpriteText gemLabel;
	public float slideInHeight = 1f;
	public float slideInSpeed = 0.5f;
	public float slideOutSpeed = 0.3f;

	Vector3 startPosition = Vector3.zero;
	Vector3 endPosition = Vector3.zero;
	bool _runningScaleUpEffect = false;

	#region Unity Overrides

	void Awake ()
	{
		Initialize ();
	}
	
	#endregion

	public void Initialize ()
	{}

	void Start ()
	{
		UpdateGoldLabel ();
	
	}

	#region Events

	void OnEnable ()
	{
		// Added here and removed in OnDisable, so a disabled bar gets no updates until it is
		// enabled again.
		Messenger<int>.AddListener ("NotifyPlayerProfileGoldbarsUpdated", OnNotifyPlayerProfileGoldbarsUpdated);
	}

	void OnDisable ()
	{
		Messenger<int>.RemoveListener ("NotifyPlayerProfileGoldbarsUpdated", OnNotifyPlayerProfileGoldbarsUpdated);
	}

	void OnNotifyPlayerProfileGoldbarsUpdated (int goldBars)
	{
		UpdateGoldLabel ();
	}

	#endregion

	public void UpdateGoldLabel (bool pulsate = false)
	{
        gemLabel.Text = StringFormatter.GetThousandFormattedTextWithKSub100000(AppManager.Current.currentPlayerProfile.GoldBars).ToString();

		if (pulsate) {
			StartCoroutine (ScaleUpEffectCR ());
		}
	}

	IEnumerator ScaleUpEffectCR ()
	{
		// A pulse asked for while one is running is dropped, not queued, so scales from two pulses
		// never mix.
		if (_runningScaleUpEffect == false) {
			_runningScaleUpEffect = true;
			float animTime = 0.2f;
			AnimateScale.Do (gemLabel.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one, Vector3.one * 1.5f, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.QuadraticEaseInOut), animTime, 0f, null, null);
			yield return new WaitForSeconds (animTime);
			AnimateScale.Do (gemLabel.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one * 1.5f, Vector3.one, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.QuadraticEaseInOut), animTime, 0f, null, null);
			yield return new WaitForSeconds (animTime);
			_runningScaleUpEffect = false;
		}
	}

	public void SetGoldLabelManual (int val, bool pulsate = false)
	{
		// Written as plain digits, without the thousand formatting UpdateGoldLabel applies.
		gemLabel.Text = val.ToString ();

		if (pulsate) {
			StartCoroutine (ScaleUpEffectCR ());
		}
	}
}
