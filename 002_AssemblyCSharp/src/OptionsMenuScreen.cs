/*
 * Runs the options menu. It shows paged settings with left and right arrows, sound, music and
 * replay toggles, story chapter replays, a config version label and a purchase restore. Each
 * SettingsPage groups the controls of one page. ShowSettingsPage hides every page except the
 * chosen one, updates and rebinds the arrows, and refreshes the story locks on pages 3 and 4.
 * OnBringIn syncs the toggles with the managers and opens page 1. While the screen is enabled, a
 * "GameConfigUpdated" message refreshes the version label.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serializable so that its arrays can be filled in the inspector as part of OptionsMenuScreen.
/// </summary>
[System.Serializable]
public class SettingsPage
{
	public OnOffButton[] onOffButtons;
	public SpriteBase[] spriteBaseItems;
	public SpriteText[] labelItems;
	
	/// <summary>
	/// Applies the same hide flag to every button, sprite and label on the page.
	/// </summary>
	public void Hide(bool hide)
	{
		foreach(OnOffButton onOffButton in onOffButtons)
		{
			onOffButton.Hide(hide);
		}
		
		foreach(SpriteBase spriteBase in spriteBaseItems)
		{
			spriteBase.Hide(hide);
		}
		
		foreach(SpriteText label in labelItems)
		{
			label.Hide(hide);
		}
	}
}

public class OptionsMenuScreen : MenuScreen
{
	public AnimateItIn leftAnimateIn;
	public AnimateItIn rightAnimateIn;
	public AnimateItIn bottomAnimateIn;
	
	public UIActionBtn leftPageButton;
	public UIActionBtn rightPageButton;
	public PackedSprite leftPageArrowSprite;
	public PackedSprite rightPageArrowSprite;
	public SpriteText pageLabel;
	
	public SettingsPage[] settingsPages;
	
	public OnOffButton everyplayButton;
	public SpriteText everyplayLabel;
	
	public OnOffButton soundOnOffButton;
	public OnOffButton musicOnOffButton;
	
	public PackedSprite storyIntroLock;
	public UIActionBtn storyIntroButton;
	
	public PackedSprite storyChapter1IntroLock;
	public UIActionBtn storyChapter1IntroButton;
	
	public PackedSprite storyChapter1OutroLock;
	public UIActionBtn storyChapter1OutroButton;
	
	public PackedSprite storyChapter2IntroLock;
	public UIActionBtn storyChapter2IntroButton;
	
	public PackedSprite storyChapter2OutroLock;
	public UIActionBtn storyChapter2OutroButton;
	
	public SpriteText confVersionText;
	
	void OnEnable()
	{
		Messenger.AddListener("GameConfigUpdated", OnGameConfigUpdated);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("GameConfigUpdated", OnGameConfigUpdated);
	}
	
	void OnGameConfigUpdated()
	{
		UpdateConfVersionLabel();
	}

	/// <summary>
	/// pageNumber is 1-based. A number past the end returns without changing anything; with 4
	/// pages, page 5 gives index 4 and returns.
	/// </summary>
	private void ShowSettingsPage(int pageNumber)
	{
		int index = pageNumber - 1;
		if (index >= settingsPages.Length)
		{
			return;
		}
		
		int i = 0;
		foreach(SettingsPage settingsPage in settingsPages)
		{
			if (i == index)
			{
				settingsPage.Hide(false);
			}
			else
			{
				settingsPage.Hide(true);
			}
			i++;
		}
		
		// The first page disables the left arrow and the last page disables the right one; middle
		// pages enable both.
		if (index == 0)
		{
			leftPageButton.controlIsEnabled = false;
			leftPageArrowSprite.PlayAnim("Disabled");
			
			rightPageButton.controlIsEnabled = true;
			rightPageArrowSprite.RevertToStatic();
		}
		else if (index == settingsPages.Length - 1)
		{
			leftPageButton.controlIsEnabled = true;
			leftPageArrowSprite.RevertToStatic();
			
			rightPageButton.controlIsEnabled = false;
			rightPageArrowSprite.PlayAnim("Disabled");
		}
		else
		{
			leftPageButton.controlIsEnabled = true;
			leftPageArrowSprite.RevertToStatic();
			
			rightPageButton.controlIsEnabled = true;
			rightPageArrowSprite.RevertToStatic();
		}
		
		// Both arrows are rebound on every call around the current pageNumber. For example, on
		// page 2 left opens page 1 and right opens page 3.
		leftPageButton.actionToInvoke = ()=>{ShowSettingsPage(pageNumber - 1);};
		rightPageButton.actionToInvoke = ()=>{ShowSettingsPage(pageNumber + 1);};
		
		UpdateEveryplayButton();
		// Only pages 3 and 4 hold story buttons, so locks are refreshed just for the page being
		// shown.
		if (pageNumber == 3)
		{
			UpdateStoryLocks(storyIntroButton, storyIntroLock, SlideshowChapters.Intro);
			UpdateStoryLocks(storyChapter1IntroButton, storyChapter1IntroLock, SlideshowChapters.Chapter1Intro);
		}
		else if (pageNumber == 4)
		{
			UpdateStoryLocks(storyChapter1OutroButton, storyChapter1OutroLock, SlideshowChapters.Chapter1Outro);
			UpdateStoryLocks(storyChapter2IntroButton, storyChapter2IntroLock, SlideshowChapters.Chapter2Intro);
			UpdateStoryLocks(storyChapter2OutroButton, storyChapter2OutroLock, SlideshowChapters.Chapter2Outro);			
		}
		
		// For example, the label reads "2/4".
		pageLabel.Text = pageNumber + "/" + settingsPages.Length;
	}

	private void UpdateEveryplayButton()
	{
		// Unsupported devices hide the replay toggle and its label. Otherwise the toggle mirrors
		// the stored enabled setting.
		if (!AppManager.Current.EveryplaySupported)
		{
			everyplayButton.Hide(true);
			everyplayLabel.Hide(true);
		}
		else
		{
			if (AppManager.Current.EveryplayEnabled)
			{
				everyplayButton.SetButtonState(true);
			}
			else
			{
				everyplayButton.SetButtonState(false);
			}
		}
	}
	
	void UpdateStoryLocks(UIActionBtn storyButton, PackedSprite storyLock, SlideshowChapters chapterKey)
	{
		// Unlock state comes from the offline game settings. A locked chapter gets a disabled
		// button and a visible lock sprite.
		if (CRGameSettingsManager.Current.offlineGameSettings.storySettings.IsSlideshowChapterUnlocked(chapterKey))
		{
			storyButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			storyLock.Hide(true);
		}
		else
		{
			storyButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			storyLock.Hide(false);
		}
	}

	public override void OnBringIn()
	{
		AppManager.Current.Track(TrackEvents.OptionsScreen);
		UpdateConfVersionLabel();
		UpdateEveryplayButton();
		// The toggles are synced from the managers before the first page is shown.
		musicOnOffButton.SetButtonState(MusicManager.Current.IsMusicEnabled);
		soundOnOffButton.SetButtonState(SoundManager.Current.IsSoundEnabled);

		ShowSettingsPage(1);
		
		leftAnimateIn.BringIn();
		rightAnimateIn.BringIn();
		bottomAnimateIn.BringIn();
		base.OnBringIn();
	}
	
	void UpdateConfVersionLabel()
	{
		confVersionText.Text = "v." + CRGameSettingsManager.Current.GetActiveGameSettings().configVersion;
	}
	
	public override void OnBringOut(System.Action doneCallback)
	{
		leftAnimateIn.BringOut();
		rightAnimateIn.BringOut();
		bottomAnimateIn.BringOut();

		// Waits for the bottom panel's out-animation before the base bring-out runs doneCallback.
		InvokeUtility.RunActionDelayed(()=>
		{
			base.OnBringOut(doneCallback);
		}, bottomAnimateIn.animateOutDuration, this);
	}
	
	public void StartTutorial()
	{
		MenuScreenManager.Current.StartTutorial();
	}
	
	public void ShowIntroChapter()
	{
		PlayChapter(SlideshowChapters.Intro);
	}
	
	public void ShowChapter1Intro()
	{
		PlayChapter(SlideshowChapters.Chapter1Intro);
	}
	
	public void ShowChapter1Outro()
	{
		PlayChapter(SlideshowChapters.Chapter1Outro);
	}
	
	public void ShowChapter2Intro()
	{
		PlayChapter(SlideshowChapters.Chapter2Intro);
	}
	
	public void ShowChapter2Outro()
	{
		PlayChapter(SlideshowChapters.Chapter2Outro);
	}
	
	private void PlayChapter(SlideshowChapters chapter)
	{
		// The chapter is played by its enum name. When it finishes, the callback restarts the menu
		// music.
		SlideshowChapterManager.Current.PlayChapter(chapter.ToString(), 
			true, 
			true,
			true,
			()=>
			{
				MusicManager.Current.StartMenuMusic();
			},
			false);
	}
	
	public void RestoreIAPs()
	{
		AppManager.Current.Track(TrackEvents.RestorePurchasesStarted);
		// The progress dialog stays up until the restore callback hides it, whatever the outcome.
		EtceteraAndroid.showProgressDialog("Restore", "Processing your request");
		IAPManager.Current.RestoreAllPurchasedIAPs
		(
			(RestoreStatus status) =>
			{
				EtceteraAndroid.hideProgressDialog();
				if (status.success == true)
				{
					Dictionary<string, string> parametersDic = new Dictionary<string, string>();
					// Each restored ID becomes a tracking parameter with the value "true". An ID
					// repeated in the list makes Dictionary.Add throw.
					foreach (string item in status.successfullyRestoredIAPIds)
					{
						parametersDic.Add(item, "true");
					}
					AppManager.Current.Track(TrackEvents.RestorePurchasesSuccessful, parametersDic);
					foreach (string item in status.successfullyRestoredIAPIds)
					{
						// Restoring this one ID unlocks all maps on the current profile.
						if (item == "castleraid2.unlockmultiplayer")
						{
							AppManager.Current.currentPlayerProfile.UnlockAllMaps();
						}
					}
					EtceteraAndroid.showAlert("Success", "All purchases restored successfully", "OK");
				}
				else
				{
					Dictionary<string, string> parametersDic = new Dictionary<string, string>();
					parametersDic.Add("serverResponseCode", status.serverResponseCode);
					parametersDic.Add("serverResponseMessage", status.serverResponseMessage);
					parametersDic.Add("statusDescription", status.statusDescription);
					parametersDic.Add("statusType", status.statusType.ToString());
					// Any response code other than "2" is tracked as an error and shown in an
					// alert that uses the server message as both title and body. Code "2" is
					// tracked as a cancellation and shows no alert.
					if (status.serverResponseCode != "2")
					{
						AppManager.Current.Track(TrackEvents.RestorePurchasesError, parametersDic);
						string message = status.serverResponseMessage;
						EtceteraAndroid.showAlert(status.serverResponseMessage, message, "OK");
					}
					else
					{
						AppManager.Current.Track(TrackEvents.RestorePurchasesCancelled, parametersDic);
					}
				}
			}
		);
	}
	
	void ToggleEveryplay()
	{
		if (AppManager.Current.EveryplaySupported)
		{
			AppManager.Current.SetEveryplayEnabled(!AppManager.Current.EveryplayEnabled);
		}
		else
		{
			// On unsupported devices the toggle is forced back off 0.6 s after the message
			// appears.
			MsgBox.Show("Replays are not supported on this device", true);
			InvokeUtility.RunActionDelayed(()=>
			{
				everyplayButton.SetButtonState(false);
			}, 0.6f, this);
		}
	}
	
	void ToggleMusic()
	{
		// The toggle flips from the manager's current state, not the button's, and each change is
		// tracked.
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
	
	void CloseButtonClicked()
	{
		// Goes back one screen.
		MenuScreenManager.Current.GoBackToPreviousMenuScreen(1);
	}
}
