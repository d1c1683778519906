using UnityEngine;

public class MsgBoxScreen : MenuScreen
{
	public SpriteText textLabel;
	public SpriteText titleLabel;
	public SpriteText buttonTextLabel;
	public UIActionBtn okButton;
	public UIButton closeButton;
	public AnimateItIn animateItIn;

	int _depth;

	System.Action _doneCallback;

	public void Initialize (string title, string text, int screenDepth, string buttonText)
	{
		_depth = screenDepth;
		titleLabel.Text = title;
		textLabel.Text = text;
		buttonTextLabel.Text = buttonText;
		okButton.actionToInvoke = GoBack;
		closeButton.actionToInvoke = GoBack;
	}

	public void Initialize (string title, string text, int screenDepth, string buttonText, System.Action doneCallback)
	{
		// Stored before the shared Initialize, which does not touch the callback.
		_doneCallback = doneCallback;
		Initialize (title, text, screenDepth, buttonText);
	}

	public override void OnBringIn ()
	{
		animateItIn.BringIn ();
		base.OnBringIn ();
	}

	public override void OnBringOut (System.Action doneCallback)
	{
		animateItIn.BringOut ();
		// Waits for the out animation to finish before reporting the screen as gone, so the next
		// screen appears after it.
		InvokeUtility.RunActionDelayed (() => 
			base.OnBringOut (doneCallback), animateItIn.animateOutDuration, this);
	}

	void GoBack ()
	{
		if (_doneCallback != null) {
			_doneCallback ();
			// Cleared after running so a second button press cannot fire it again.
			_doneCallback = null;
		}

		MenuScreenManager.Current.GoBackToPreviousMenuScreen (_depth);
	}
}
