/*
 * Presents a share prompt for a finished game session. Initialize stores the session result and a
 * callback, shows the Facebook and Twitter buttons according to the CanSupport checks, and wires
 * the close button. The share methods build text, links and an image name from the stored result
 * and post them through the platform helpers. RunDoneCallbackAndHide then brings the screen out
 * and reports whether a share was sent. Initialize must run before any share, because every text
 * builder reads _gameSessionResults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class ShareScreen : MenuScreen
{
	#region Inspector Variables
	public AnimateItIn topAnimateIn;
	public SpriteText twitterLabel;
	public SpriteText facebookLabel;
	public UIActionBtn twitterButton;
	public UIActionBtn facebookButton;
	public UIButton closeButton;
	public Transform oneButtonPosition;
	#endregion
	
	#region Member Variables
	/// <summary>
	/// Receives true after a share request is sent and false when the chosen service is
	/// unavailable. It is not called when the screen is closed with the close button.
	/// </summary>
	private Action<bool> _sharedCallback;
	private GameSessionResult _gameSessionResults;
	#endregion
	
	#region MonoBehaviour
	private void OnEnable()
	{
		// The handler is attached only while the screen is enabled and detached in OnDisable, so a
		// disabled screen does not receive share-dialog failures.
		FacebookManager.shareDialogFailedEvent += OnShareDialogFailedEvent;
	}
	private void OnDisable()
	{
		FacebookManager.shareDialogFailedEvent -= OnShareDialogFailedEvent;
	}
	private void OnShareDialogFailedEvent (P31Error err)
	{
	}
	#endregion
	
	public void Initialize(GameSessionResult gameSessionResults, Action<bool> sharedCallback)
	{
		_gameSessionResults = gameSessionResults;
		_sharedCallback = sharedCallback;
		
		// If we can support both, show both...otherwise if we can support one, just show that one.
		if (CanSupportFacebook() && CanSupportTwitter())
		{
			facebookLabel.Hide(false);
			twitterLabel.Hide(false);
			facebookButton.Hide(false);
			twitterButton.Hide(false);
		}
		else if (CanSupportFacebook())
		{
			facebookLabel.Hide(false);
			facebookButton.Hide(false);
			// When only one service is available, its button is moved to oneButtonPosition so the
			// lone button sits centred.
			facebookButton.transform.position = oneButtonPosition.position;
			
			twitterLabel.Hide(true);
			twitterButton.Hide(true);
		}
		else if (CanSupportTwitter())
		{
			facebookLabel.Hide(true);
			facebookButton.Hide(true);
			
			twitterLabel.Hide(false);
			twitterButton.Hide(false);
			twitterButton.transform.position = oneButtonPosition.position;
		}
		else
		{
			facebookLabel.Hide(true);
			twitterLabel.Hide(true);
			facebookButton.Hide(true);
			twitterButton.Hide(true);
		}
		
		// GoBack passes a null done-callback, so closing the screen never invokes _sharedCallback.
		closeButton.actionToInvoke = GoBack;
	}
	
	private void GoBack()
	{
		// Don't bring in the map screen or send it as the doneCallback,
		// because it shouldn't be brought in all over again.
		OnBringOut(null);
	}
	
	public override void OnBringIn ()
	{
		topAnimateIn.BringIn();
		base.OnBringIn ();
	}
	
	public override void OnBringOut (Action doneCallback)
	{
		topAnimateIn.BringOut();
		
		// base.OnBringOut is held back for animateOutDuration so the top animation can finish
		// first, and any doneCallback runs only after that delay.
		InvokeUtility.RunActionDelayed(() =>
		{
			base.OnBringOut(doneCallback);
		}, topAnimateIn.animateOutDuration, this);
	}
	
	public bool CanSupportFacebook()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) return false;
		
		return false;
	}
	
	public bool CanSupportTwitter()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) return false;
		
		return false;
	}
	
	private void ShareWithFacebook()
	{
		if (CanSupportFacebook())
		{
			// Each key pairs with one Get* builder below: app name, store link, caption,
			// description and image URL.
			Dictionary<string, object> facebookShareOptions = new Dictionary<string, object>();
			facebookShareOptions.Add("name", GetShareAppName());
			facebookShareOptions.Add("link", GetShareLink());
			facebookShareOptions.Add("caption", GetShareCaption());
			facebookShareOptions.Add("description", GetShareDescription());
			facebookShareOptions.Add("picture", GetShareImageURL());
			
			FacebookCombo.showFacebookShareDialog(facebookShareOptions);
			
			// For now run the callback and show the new dialog.
			RunDoneCallbackAndHide(true);
		}
		else
		{
			RunDoneCallbackAndHide(false);
		}
	}
	
	private void ShareWithTwitter()
	{
		if (CanSupportTwitter())
		{
			// In single player, if the challenge mode matches none of the three branches, the
			// message stays empty and only the link is posted.
			string tweetMessage = string.Empty;
			if (_gameSessionResults.gameSessionMode == GameSessionMode.SinglePlayer)
			{
				if (_gameSessionResults.challengeMode == ChallengeMode.None)
				{
					tweetMessage = "w00t!! I just beat " + Levels.GetLevelFormattedName(_gameSessionResults.level)+ " on " + _gameSessionResults.difficultyMode.ToString().ToLower() +", can you?";
				}
			  	else if (_gameSessionResults.challengeMode == ChallengeMode.UnitChallenge)
				{
					tweetMessage = "For great justice! I just beat " + Levels.GetLevelFormattedName(_gameSessionResults.level) + " on " + _gameSessionResults.difficultyMode.ToString().ToLower() +", can you?";
				}
			  	else if (_gameSessionResults.challengeMode == ChallengeMode.TimeChallenge)
				{
					tweetMessage = "I just beat the time challenge " + Levels.GetLevelFormattedName(_gameSessionResults.level) + " on " + _gameSessionResults.difficultyMode.ToString().ToLower() +", can you beat " + _gameSessionResults.GetMatchDurationFormatted()+ "?";
				}
			}
			else
			{
				tweetMessage = "I just beat my buddy in a head to head battle. Go " + GetWinningFaction() +"!";
			}
		
			// The share link always follows the message after a single space.
			tweetMessage = tweetMessage + " " + GetShareLink();
			TwitterCombo.postStatusUpdate(tweetMessage);
			
			RunDoneCallbackAndHide(true);
		}
		else
		{
			RunDoneCallbackAndHide(false);
		}
	}
	
	/// <summary>
	/// The callback is wrapped in the done-callback passed to OnBringOut, so the caller hears the
	/// result only after the hide animation delay.
	/// </summary>
	private void RunDoneCallbackAndHide(bool didShare)
	{
		OnBringOut(delegate {
			if (_sharedCallback != null)
			{
				_sharedCallback(didShare);
			}
		});
	}
	
	#region Share Bindings Data
	private string GetShareAppName()
	{
		return "Castle Raid 2: New Alliances";
	}
	
	/// <summary>
	/// Difficulty is lowercased inside the sentence, and multiplayer uses the winning faction in
	/// place of level details.
	/// </summary>
	private string GetShareCaption()
	{
		string caption = string.Empty;
		
		if (_gameSessionResults.gameSessionMode == GameSessionMode.SinglePlayer)
		{
			if (_gameSessionResults.challengeMode == ChallengeMode.None)
			{
				caption = "I just beat " + Levels.GetLevelFormattedName(_gameSessionResults.level) +
					" on " + _gameSessionResults.difficultyMode.ToString().ToLower() +
					" difficulty, can you?";
			}
			else if (_gameSessionResults.challengeMode == ChallengeMode.TimeChallenge)
			{
				caption = "I just beat the time challenge for " + Levels.GetLevelFormattedName(_gameSessionResults.level) +
					" on " + _gameSessionResults.difficultyMode.ToString().ToLower() +
					" difficulty, can you beat my time?";
			}
			else if (_gameSessionResults.challengeMode == ChallengeMode.UnitChallenge)
			{
				caption = "Many have tried, few have succeeded. I just beat the gladiator challenge for " + Levels.GetLevelFormattedName(_gameSessionResults.level) +
					" on " + _gameSessionResults.difficultyMode.ToString().ToLower() +
					" difficulty, can you?";
			}
		}
		else
		{
			caption = "I just beat my buddy in a head to head battle. Go " + GetWinningFaction() +"!";
		}
		
		return caption;
	}
	
	/// <summary>
	/// The left player's colour decides the faction. Left wins while left is Red gives "Reavers".
	/// Right wins while left is not Red also gives "Reavers". Every other case gives "Union".
	/// </summary>
	private string GetWinningFaction()
	{
		string faction = "Union";
		if ((_gameSessionResults.winningPlayerSide == PlayerSide.Left && _gameSessionResults.leftPlayerColor == PlayerColor.Red)
			|| (_gameSessionResults.winningPlayerSide == PlayerSide.Right && _gameSessionResults.leftPlayerColor != PlayerColor.Red))
		{
			faction = "Reavers";
		}
		return faction;
	}
	
	/// <summary>
	/// A single-player game with no challenge gives "Battleground: L (Difficulty)   |   Score: S
	/// |   Time: T   |   tagline". A challenge replaces Score with the challenge name, and
	/// multiplayer keeps only Battleground, Time and the tagline.
	/// </summary>
	private string GetShareDescription()
	{
		string description = "Battleground: " + Levels.GetLevelFormattedName(_gameSessionResults.level);
		
		if (_gameSessionResults.gameSessionMode == GameSessionMode.SinglePlayer)
		{
			description += " (" + _gameSessionResults.difficultyMode.ToString() + ")";
		}
		
		if (_gameSessionResults.gameSessionMode == GameSessionMode.SinglePlayer && _gameSessionResults.challengeMode != ChallengeMode.None)
		{
			description += "   |   Challenge: " + Challenges.GetChallengeFormattedName(_gameSessionResults.challengeMode);
		}
		
		if (_gameSessionResults.gameSessionMode == GameSessionMode.SinglePlayer && _gameSessionResults.challengeMode == ChallengeMode.None)
		{
			description += "   |   Score: " + _gameSessionResults.matchScore;
		}
		
		description = description + "   |   Time: " + _gameSessionResults.GetMatchDurationFormatted();
		
		description += "   |   Castle Raid 2 is a fast paced, action packed fantasy adventure. Available on iPhone, iPad and Android phones.";
		
		return description;
	}
	
	private string GetShareLink()
	{
		return AppManager.Current.facebookLinkToGame;
	}
	
	/// <summary>
	/// The file name is the lowercased level, then "_", then either "sp_" plus "c_time", "c_units"
	/// or the lowercased difficulty, or "mp", then ".png". A multiplayer game therefore ends in
	/// "&lt;level&gt;_mp.png".
	/// </summary>
	private string GetShareImageURL()
	{
		string imageURL = "https://cdn.example/cr2/";
		imageURL = imageURL + _gameSessionResults.level.ToString().ToLower() + "_";
		if (_gameSessionResults.gameSessionMode == GameSessionMode.SinglePlayer)
		{
			imageURL += "sp_";
			if (_gameSessionResults.challengeMode == ChallengeMode.TimeChallenge)
			{
				imageURL += "c_time";
			}
			else if (_gameSessionResults.challengeMode == ChallengeMode.UnitChallenge)
			{
				imageURL += "c_units";
			}
			else
			{
				imageURL += _gameSessionResults.difficultyMode.ToString().ToLower();
			}
		}
		else
		{
			imageURL += "mp";
		}
		imageURL += ".png";
		Debug.Log("Sharing link: " + imageURL);
		return imageURL;
	}
	#endregion
}
