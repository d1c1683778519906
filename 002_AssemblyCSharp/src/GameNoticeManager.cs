using UnityEngine;

//the various parameters used to setup game notices
[System.Serializable]
public class GameNoticeSetup
{
	public GameNotice gameNotice;
	public GameNoticeManager.GameNoticePosition gameNoticePosition;
	public AnimateItIn animateItIn;
	public AnimateFromDirection moveInFrom;
	public ScreenAnchor screenAnchor;
	public ScreenAnchorPosition nineGridGrowRelativePosition;
	public SpriteText.Anchor_Pos textAnchorPos;
	public SpriteText.Alignment_Type textAlignement;
	/// <summary>
	/// Defaults to one visible message per notice. Further messages wait their turn.
	/// </summary>
	public int maxMessagesShownAtATime = 1;
	//note: the _textPadding.y will be padded on BOTH the top and bottom (so we can center it nicely we already know the size of the text it seems)
	public Vector2 textPadding = new Vector2(0.4f, 0.4f);
	public float fixedHeight = 1.0f;
	public bool useFixedHeight = false;
}//GameNoticeSetup

//class for adding notices to various mono behaviors on how to show
public class GameNoticeManager : MonoBehaviour
{
	public enum GameNoticePosition
	{
		Tutorial,
		LeftPlayer,
		RightPlayer
	}//GameNoticePosition

	public GameNoticeSetup[] gameNoticeSetups;

	private static GameNoticeManager _current = null;

	public static GameNoticeManager Current
	{
		get { return _current; }
	}//Current

	/// <summary>
	/// Current is set in Awake so other scripts can reach it in Start. With several instances, the
	/// last one to wake wins.
	/// </summary>
	void Awake()
	{
		_current = this;
	}//Awake

	/// <summary>
	/// Must be called before any message is added. Each setup's gameNotice must be assigned, since
	/// it is used without a check.
	/// </summary>
	public void Initialize()
	{
		foreach(GameNoticeSetup setup in gameNoticeSetups)
		{
			//initialize everything
			setup.gameNotice.Initialize(setup.animateItIn, setup.moveInFrom, setup.screenAnchor, setup.nineGridGrowRelativePosition, setup.textAnchorPos, setup.textAlignement, setup.maxMessagesShownAtATime, setup.textPadding, setup.useFixedHeight, setup.fixedHeight);
		}//foreach(GameNoticeSetup setup in gameNoticeSetups)
	}//Initialize

	//add a new message to display in the message box
	public void AddMessage(string message, float duration, GameNoticePosition gameNoticePosition)
	{
		GameNotice gameNotice = GetGameNoticeForGameNoticePosition(gameNoticePosition);

		if (gameNotice != null)
			gameNotice.AddMessage(message, duration);
	}//AddMessage

	//remove a message with a certain text at a given position
	public void RemoveMessage(string message, GameNoticePosition gameNoticePosition)
	{
		GameNotice gameNotice = GetGameNoticeForGameNoticePosition(gameNoticePosition);

		if (gameNotice != null)
			gameNotice.RemoveMessage(message);
	}//RemoveMessage

	public void RemoveAllMessagesAndAnimateOut(float animateOutDuration)
	{
		foreach(GameNoticeSetup setup in gameNoticeSetups)
		{
			setup.gameNotice.RemoveAllMessagesAndAnimateOut(animateOutDuration);
		}//foreach(GameNoticeSetup setup in gameNoticeSetups)
	}//RemoveAllMessagesAndAnimateOut

	public void RemoveAllMessagesAndAnimateOut(GameNoticePosition gameNoticePosition, float animateOutDuration)
	{
		GameNotice gameNotice = GetGameNoticeForGameNoticePosition(gameNoticePosition);

		if (gameNotice != null)
			gameNotice.RemoveAllMessagesAndAnimateOut(animateOutDuration);
	}//RemoveAllMessagesAndAnimateOut

	//get the game notice for a given position
	private GameNotice GetGameNoticeForGameNoticePosition(GameNoticePosition gameNoticePosition)
	{
		foreach(GameNoticeSetup setup in gameNoticeSetups)
		{
			if (setup.gameNoticePosition == gameNoticePosition)
				return setup.gameNotice;
		}//foreach(GameNoticeSetup setup in gameNoticeSetups)

		return null;
	}//GetGameNoticeForGameNoticePosition

	/// <summary>
	/// Clears the static reference so Current does not return a destroyed object.
	/// </summary>
	void OnDestroy()
	{
		_current = null;
	}//OnDestroy
}//class GameNoticeManager
