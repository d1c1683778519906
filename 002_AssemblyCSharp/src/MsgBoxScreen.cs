/*
 * Message box screen: fills in title, body and button text, wires the OK and close buttons to one
 * handler, and slides in and out with its own animation. Closing runs an optional callback once,
 * then pops the menu stack at the depth it was opened on.
 */
using UnityEngine;

public class MsgBoxScreen : MenuScreen
{
	public SpriteText textLabel;
	public SpriteText titleLabel;
	public SpriteText buttonTextLabel;
	public UIActionBtn okButton;
	public UIButton closeButton;
	public AnimateItIn animateItIn;

	/// <summary>
	/// Depth the box was shown on, so closing pops that same stack.
	/// </summary>
	int _depth;

	System.Action _doneCallback;

	public void Initialize (string title, string text, int screenDepth, string buttonText)
	{
		_depth = screenDepth;
		_doneCallback = null;
		titleLabel.Text = title;
		textLabel.Text = text;
		buttonTextLabel.Text = buttonText;
		okButton.actionToInvoke = GoBack;
		closeButton.actionToInvoke = GoBack;
	}

	public void Initialize (string title, string text, int screenDepth, string buttonText, System.Action doneCallback)
	{
		// Stored after the shared Initialize, which clears a callback left by a box dismissed
		// with Back.
		Initialize (title, text, screenDepth, buttonText);
		_doneCallback = doneCallback;
	}

	public override void OnBringIn ()
	{
		animateItIn.BringIn ();
		base.OnBringIn ();
	}

	public override void OnBringOut (System.Action doneCallback)
	{
		animateItIn.BringOut ();
		// Calls the base bring-out only after the out-animation's duration, so the manager's
		// callback, which brings the next screen in, waits until the box has left.
		InvokeUtility.RunActionDelayed (() => 
			base.OnBringOut (doneCallback), animateItIn.animateOutDuration, this);
	}

	void GoBack ()
	{
		// OK and close share this handler; clearing the callback means it runs only once.
		if (_doneCallback != null) {
			_doneCallback ();
			_doneCallback = null;
		}

		MenuScreenManager.Current.GoBackToPreviousMenuScreen (_depth);
	}
}
