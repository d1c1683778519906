/*
 * Builds a menu of challenge-mode cards and reports which one the player picks.
 * ChallengeModeScreen instantiates one ChallengeCard per ChallengeCardPosition, parents it at that
 * anchor and hands it a lambda. Each card fills its art and text from the settings for its mode. A
 * press runs the screen's current callback with the card's mode and then steps the menu back.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeCard : MonoBehaviour {

	public PackedSprite colorFlareBg;
	public PackedSprite challengeShot;
	public PackedSprite leftWreath;
	public PackedSprite rightWreath;

	public CurvedText challengeName;
	public SpriteText challengeDescription;
	public UIActionBtn selectChallengeModeButton;

	private System.Action<ChallengeMode> _selectCallback;
	private ChallengeMode _challengeMode;

	public void Initialize(ChallengeMode challengeMode, System.Action<ChallengeMode> callback) {
		_selectCallback = callback;
		_challengeMode = challengeMode;

		selectChallengeModeButton.actionToInvoke = () => {
			if (_selectCallback != null) {
				_selectCallback(_challengeMode);
			}
		};

		challengeShot.PlayAnim(challengeMode.ToString());
		// The default mode gets a static flare and hidden wreaths; any other mode plays the
		// "Challenge" flare and shows both wreaths.
		if (challengeMode != default(ChallengeMode)) {
			colorFlareBg.PlayAnim("Challenge");
			leftWreath.Hide(false);
			rightWreath.Hide(false);
		} else {
			colorFlareBg.RevertToStatic();
			leftWreath.Hide(true);
			rightWreath.Hide(true);
		}

		// Get data for this mode
		ChallengeModeSetting setting = CRGameSettingsManager.Current.offlineGameSettings.GetChallengeModeSetting(_challengeMode);
		// With no setting for the mode, the name and description keep their previous text.
		if (setting != null) {
			challengeName.Initialize(setting.formatedName, false);
			string descriptionText = setting.description; 
			// For the time challenge, #{MIN} and #{SEC} become the two-digit minutes and seconds
			// of the current level's limit, e.g. a 90 second limit gives "01" and "30".
			if (challengeMode == ChallengeMode.TimeChallenge) {
				System.TimeSpan time = System.TimeSpan.FromSeconds(CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelSettingForLevel(AppManager.Current.currentLevel).timeChallengeTimeLimit);
				if (descriptionText.Contains("#{MIN}")) {
					descriptionText = descriptionText.Replace("#{MIN}", time.Minutes.ToString("D2"));
				}
				if (descriptionText.Contains("#{SEC}")) {
					descriptionText = descriptionText.Replace("#{SEC}", time.Seconds.ToString("D2"));
				}
			}
			challengeDescription.Text = descriptionText;
		}
	}
}

[System.Serializable]
public class ChallengeCardPosition {
	public ChallengeMode challengeMode;
	public Transform position;
}

public class ChallengeModeScreen : MenuScreen {

	public AnimateItIn topAnimateIn;
	public AnimateItIn bottomAnimateIn;

	public GameObject challengeCardPrefab;

	public ChallengeCardPosition[] challengeCardPositions;

	private List<ChallengeCard> _challengeCards = new List<ChallengeCard>();
	private System.Action<ChallengeMode> _callback;
	private bool _initialized = false;

	public void Initialize(System.Action<ChallengeMode> callback)
	{
		_callback = callback;

		// Cards are built only on the first call; later calls just replace _callback, which the
		// card lambdas read at press time.
		if (!_initialized) {
			foreach(ChallengeCardPosition challengeCardPosition in challengeCardPositions) {
				ChallengeCard challengeCard = challengeCardPrefab.Instantiate<ChallengeCard>(true);
				challengeCard.transform.parent = challengeCardPosition.position;
				challengeCard.transform.localPosition = Vector3.zero;
				challengeCard.Initialize(challengeCardPosition.challengeMode, (ChallengeMode mode) => {
					if (_callback != null) {
						_callback(mode);
					}
					MenuScreenManager.Current.GoBackToPreviousMenuScreen(2);
				});
				_challengeCards.Add(challengeCard);
			}
			topAnimateIn.Initialize();
			_initialized = true;
		}
	}

	private void Cleanup() {
		foreach(ChallengeCard challengeCard in _challengeCards) {
			challengeCard.gameObject.Destroy();
		}
		_challengeCards.Clear();
	}

	public override void OnBringIn() {
		topAnimateIn.BringIn();
		bottomAnimateIn.BringIn();
		base.OnBringIn();
	}

	public override void OnBringOut(System.Action doneCallback) {
		topAnimateIn.BringOut();
		bottomAnimateIn.BringOut();
		// The base bring-out, which receives doneCallback, waits for the top animator's out
		// duration so the slide-out can play first.
		InvokeUtility.RunActionDelayed(()=> {
			base.OnBringOut(doneCallback);
		}, topAnimateIn.animateOutDuration, this);
	}

	void CloseScreen() {
		// Only sends a close-button tracking event tagged with this screen's name; GoBack pairs it
		// with the actual navigation.
		Dictionary<string, string> props = new Dictionary<string, string>();
		props["fromScreen"] = "ChallengeModeScreen";
		AppManager.Current.Track(TrackEvents.CloseButton, props);
	}
	 
	void GoBack()
	{
		CloseScreen();
		MenuScreenManager.Current.GoBackToPreviousMenuScreen(2);
	}


}
