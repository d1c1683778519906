using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//message that we are trying to show, with the duration it should show. if the duration is negative, it shows forever
public class GameNoticeMessage
{
	/// <summary>
	/// Key is the text RemoveMessage matches against; AddMessage passes the message text itself as
	/// the key.
	/// </summary>
	private string _message;
	private string _key;
	/// <summary>
	/// Seconds to stay on screen once shown. A negative value never starts a countdown, so the
	/// message stays until removed.
	/// </summary>
	private float _duration;
	/// <summary>
	/// Set while a countdown coroutine runs, so each UpdateTextAndNineGrid call does not start a
	/// second countdown for the same message.
	/// </summary>
	private bool _showing = false;
	/// <summary>
	/// Cleared when a message expires or is removed. Invalid entries are dropped from the queue on
	/// the next UpdateTextAndNineGrid call.
	/// </summary>
	private bool _validMessage = true;

	public GameNoticeMessage(string msg, string key, float duration)
	{
		_message = msg;
		_key = key;
		_duration = duration;
	}//GameNoticeMessage

	public string Message
	{
		get { return _message; }
	}

	public string Key
	{
		get { return _key; }
	}

	public float Duration
	{
		get { return _duration; }
	}

	public bool ValidMessage
	{
		get { return _validMessage; }
		set { _validMessage = value; }
	}

	public bool Showing
	{
		get { return _showing; }
		set { _showing = value; }
	}
}//class GameNoticeMessage

//controls one notice text box. there could be up to three notices shown at a time (tutorial, left, and right players)
//basically, we add a game message to a queue, and it shows the messages in queue order, starting from top left
//each shown message counts down its duration in a coroutine to see if it should still be shown
public class GameNotice : MonoBehaviour
{
	public SpriteText spriteText;
	public NineGrid nineGrid;

	private AnimateItIn _animateItIn;
	private AnimateFromDirection _moveInFrom;
	private ScreenAnchor _screenAnchor;
	/// <summary>
	/// Held in insertion order. Entries past the display limit wait here and move up as earlier
	/// ones are removed.
	/// </summary>
	private List<GameNoticeMessage> _messageQueue = new List<GameNoticeMessage>();
	private ScreenAnchorPosition _nineGridGrowRelativePosition;
	private SpriteText.Anchor_Pos _textAnchorPos;
	private SpriteText.Alignment_Type _textAlignement;
	private int _maxMessagesShownAtATime;
	/// <summary>
	/// Count shown after the previous refresh. Comparing it with the new count decides whether the
	/// box animates in, out, or not at all.
	/// </summary>
	private int _lastMessageToShowCount = 0;
	//note: the _textPadding.y will be padded on BOTH the top and bottom (so we can center it nicely we already know the size of the text it seems)
	private Vector2 _textPadding;
	private Vector3 _nineGridOriginalLocalPosition;
	private Vector3 _spriteTextOriginalLocalPosition;
	private bool _useFixedHeight;
	private float _fixedHeight = 1.0f;

	/// <summary>
	/// Must run before AddMessage or any removal: those read _animateItIn, and sizing uses the
	/// original positions captured here.
	/// </summary>
	public void Initialize(AnimateItIn animateItIn, AnimateFromDirection moveInFrom, ScreenAnchor screenAnchor, ScreenAnchorPosition nineGridGrowRelativePosition, SpriteText.Anchor_Pos textAnchorPos, SpriteText.Alignment_Type textAlignement, int maxMessagesShownAtATime, Vector2 textPadding, bool useFixedHeight = false, float fixedHeight = 1.0f)
	{
		_animateItIn = animateItIn;
		_moveInFrom = moveInFrom;
		_screenAnchor = screenAnchor;
		_nineGridGrowRelativePosition = nineGridGrowRelativePosition;
		_textAnchorPos = textAnchorPos;
		_textAlignement = textAlignement;
		_maxMessagesShownAtATime = maxMessagesShownAtATime;
		_textPadding = textPadding;
		_useFixedHeight = useFixedHeight;
		_fixedHeight = fixedHeight;

		spriteText.SetAnchor(_textAnchorPos);
		spriteText.SetAlignment(_textAlignement);

		// Anchor before recording local positions, so the saved originals reflect the anchored
		// layout.
		if (_screenAnchor != null)
			_screenAnchor.AnchorTransform();

		// These positions are the base every resize offsets from. Offsets are applied fresh each
		// time rather than added up.
		_nineGridOriginalLocalPosition = nineGrid.transform.localPosition;
		_spriteTextOriginalLocalPosition = spriteText.transform.localPosition;

		if (_animateItIn != null)
		{
			_animateItIn.moveInFrom = _moveInFrom;
			_animateItIn.Initialize();
		}
	}//Initialize

	//add a GameNoticeMessage to our queue
	public void AddMessage(string msg, float duration)
	{
		//first add the game message to the queue
		GameNoticeMessage gameServiceMessage = new GameNoticeMessage(msg, msg, duration);

		_messageQueue.Add(gameServiceMessage);

		// _animateItIn is used without a null check here and in every refresh, so a notice set up
		// without one fails on its first message.
		UpdateTextAndNineGrid(_animateItIn.animateInDuration, _animateItIn.animateOutDuration);
	}//AddMessage

	//message is removed automatically after it's duration - hopefully no one will have a game service message that's the same id at different points in the queue (doubt it but possible)
	public void RemoveMessage(string msgKey)
	{
		foreach (GameNoticeMessage gsm in _messageQueue)
		{
			if (gsm.Key == msgKey)
			{
				gsm.ValidMessage = false;
				UpdateTextAndNineGrid(_animateItIn.animateInDuration, _animateItIn.animateOutDuration);
				break;
			}//if (gsm.Key...
		}//foreach (GameNoticeMessage gsm
	}//RemoveMessage

	//animate out all messages and stop any coroutines
	public void RemoveAllMessagesAndAnimateOut(float animateOutDuration)
	{
		// Stops pending countdowns so none fires later and refreshes a box that is already
		// animating out.
		StopAllCoroutines();

		foreach (GameNoticeMessage gsm in _messageQueue)
		{
			gsm.ValidMessage = false;
		}//foreach (GameNoticeMessage gsm

		// The caller's out duration applies here, not the one configured on _animateItIn.
		UpdateTextAndNineGrid(_animateItIn.animateInDuration, animateOutDuration);

	}//RemoveAllMessagesAndAnimateOut

	//countdown duration and remove it from the message box if it's a valid message
	IEnumerator MessageShowingCountdown(GameNoticeMessage gsm)
	{
		//only countdown for valid messages that are not already showing
		if (!gsm.Showing && gsm.ValidMessage)
		{
			gsm.Showing = true;

			yield return new WaitForSeconds(gsm.Duration);

			//set as no longer showing and as invalid
			gsm.Showing = false;
			// Marking the message invalid lets the refresh below drop it and shift the next queued
			// message into view.
			gsm.ValidMessage = false;

			UpdateTextAndNineGrid(_animateItIn.animateInDuration, _animateItIn.animateOutDuration);

		}//if (!gsm.Showing && gsm.ValidMessage)
	}//MessageShowingCountdown

	//remove any invalid messages
	private void CleanupAllInvalidMessages()
	{
		// Walks backwards so RemoveAt does not shift the indices still to be visited.
		for (int i = _messageQueue.Count - 1; i >= 0 ; i--)
		{
			if (!_messageQueue[i].ValidMessage)
				_messageQueue.RemoveAt(i);
		}//for (int i = _messageQueue.Count - 1; i >= 0 ; i--)
	}//CleanupAllInvalidMessages

	//generate the text for the text box, done after updating the notices showing
	private void UpdateTextAndNineGrid(float bringInDuration, float bringOutDuration)
	{
		//remove all invalid messages
		CleanupAllInvalidMessages();

		//get the valid messages to show
		List<GameNoticeMessage> msgsToShow = GetNoticeMessagesToShow();

		//string will get full message text
		string msgString = string.Empty;
		int i = 0;
		foreach (GameNoticeMessage gsm in msgsToShow)
		{
			//add newline if not first string
			if (i > 0)
				msgString += "\n";

			//add the text
			msgString += gsm.Message;
			i++;

			//start the coundown for this message to persist on screen if it is not negative, it's valid, and it's not already showing
			if (gsm.Duration >= 0 && !gsm.Showing && gsm.ValidMessage)
				StartCoroutine(MessageShowingCountdown(gsm));
		}//foreach (GameNoticeMessage gsm

		//animate the box
		bool animateOut = false;
		//only animate in/out if went from 0 messages to bring it in or 0 messages to animate out
		if (_lastMessageToShowCount == 0 && msgsToShow.Count > 0)
		{
			_animateItIn.BringIn(bringInDuration, 0.0f);
		}
		else if (_lastMessageToShowCount != 0 && msgsToShow.Count == 0)
		{
			animateOut = true;

			_animateItIn.BringOut(bringOutDuration, 0.0f);

			//check to see if we should wipe the text because the animate out finished to be out of view
			InvokeUtility.RunActionDelayed(() =>
			    {
					if (_messageQueue.Count == 0)
					{
						spriteText.Text = string.Empty;
						UpdateNineGridSize();
					}
			    }, bringOutDuration, this);

		}//else if (_lastMessageToShowCount != 0 && msgsToShow.Count == 0)

		// Recorded after the animation choice so the next call compares against this refresh.
		_lastMessageToShowCount = msgsToShow.Count;

		if (!animateOut)
		{
			spriteText.Text = msgString;
			UpdateNineGridSize();
		}//if (!animateOut)
	}//UpdateTextAndNineGrid

	//only show up to a max number of messages, in queue order
	private List<GameNoticeMessage> GetNoticeMessagesToShow()
	{
		List<GameNoticeMessage> msgsToShow = new List<GameNoticeMessage>();

		int numMsgShown = 0;
		foreach (GameNoticeMessage gsm in _messageQueue)
		{
			if (numMsgShown >= _maxMessagesShownAtATime)
				break;

			if (gsm.ValidMessage)
			{
				msgsToShow.Add(gsm);
				numMsgShown++;
			}//if (gsm.ValidMessage)
		}//foreach (GameNoticeMessage gsm in _messageQueue)

		return msgsToShow;
	}//GetNoticeMessagesToShow

	//set the size of the 9 grid used as the back of the message box
	private void UpdateNineGridSize()
	{
		// Text height is clamped to between 1 and 100, so an empty string still gives a box of at
		// least 1 plus padding.
		float height = spriteText.TopLeft.y - spriteText.BottomRight.y;
		float heightMargin = 1.0f;
		height = Mathf.Clamp(height, heightMargin, 100);
		float width = spriteText.BottomRight.x - spriteText.TopLeft.x;

		// Padding goes on both sides. Example: text 3 wide and 1 high with padding (0.4, 0.4)
		// gives a box 3.8 by 1.8.
		float fullHeight = height + _textPadding.y * 2;
		float fullWidth = width + _textPadding.x * 2;

		// A fixed height replaces the measured height and its padding. Width still follows the
		// text.
		if (_useFixedHeight)
		{
			fullHeight = _fixedHeight;
		}

		// Half sizes shift the box centre so one edge stays at the original position and the box
		// grows away from it. The local z axis serves as the vertical direction here.
		float height2 = fullHeight * 0.5f;
		float width2 = fullWidth * 0.5f;

		Vector3 nineGridPos = _nineGridOriginalLocalPosition;
		Vector3 spriteTextPos = _spriteTextOriginalLocalPosition;

		switch (_nineGridGrowRelativePosition)
		{
			case ScreenAnchorPosition.UpperLeft:
				nineGridPos.z -= height2;
				nineGridPos.x += width2;
				// The text moves in by one padding from the fixed edge, matching the margin added
				// to the box size.
				spriteTextPos.x += _textPadding.x;
				spriteTextPos.z -= _textPadding.y;
			break;
			case ScreenAnchorPosition.UpperCenter:
				nineGridPos.z -= height2;

				spriteTextPos.z -= _textPadding.y;
			break;
			case ScreenAnchorPosition.UpperRight:
				nineGridPos.z -= height2;
				nineGridPos.x -= width2;
				spriteTextPos.x -= _textPadding.x;
				spriteTextPos.z -= _textPadding.y;
			break;
			case ScreenAnchorPosition.MiddleLeft:
				nineGridPos.x += width2;
				
				spriteTextPos.x += _textPadding.x;
			break;
			// Centred boxes grow evenly both ways, so neither position moves.
			case ScreenAnchorPosition.MiddleCenter:
			break;
			case ScreenAnchorPosition.MiddleRight:
				nineGridPos.x -= width2;
				
				spriteTextPos.x -= _textPadding.x;
			break;
			case ScreenAnchorPosition.BottomLeft:
				nineGridPos.x += width2;
				nineGridPos.z += height2;
				
				spriteTextPos.x += _textPadding.x;
				spriteTextPos.z += _textPadding.y;
			break;
			case ScreenAnchorPosition.BottomCenter:
				nineGridPos.z += height2;

				spriteTextPos.z += _textPadding.y;
			break;
			case ScreenAnchorPosition.BottomRight:
				nineGridPos.z += height2;
				nineGridPos.x -= width2;

				spriteTextPos.x -= _textPadding.x;
				spriteTextPos.z += _textPadding.y;
			break;
		}//switch (_nineGridGrowRelativePosition)

		//set the local positions of the items
		nineGrid.transform.localPosition = nineGridPos;
		spriteText.transform.localPosition = spriteTextPos;

		//set the width and the height of the grid
		nineGrid.height = fullHeight;
		nineGrid.width = fullWidth;

		//lastly, tell the autosprite to update itself
		nineGrid.UpdateLayout();
	}//UpdateNineGridSize
}//class GameNotice
