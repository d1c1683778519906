/*
 * A small dialog asking whether to switch sides. Initialize wires the two choice buttons to bring
 * the screen out with the matching callback, and the close button to bring it out with none.
 * OnBringOut waits for the top panel's out animation before handing the callback to the base
 * MenuScreen.
 */
using UnityEngine;

public class SwitchSidesScreen : MenuScreen
{

	public AnimateItIn topAnimateIn;

	public UIActionBtn switchButton;
	public UIActionBtn dontSwitchButton;
	public UIButton closeButton;

	private System.Action _doneCallback;
	private int _depth;

	private System.Action _switchSidesCallback;
	private System.Action _dontSwitchSidesCallback;



	/// <summary>
	/// Callbacks are kept in fields that the button lambdas read at click time, so calling
	/// Initialize again replaces them.
	/// </summary>
	public void Initialize(System.Action switchSidesCallback, System.Action dontSwitchSidesCallback)
	{
		_switchSidesCallback = switchSidesCallback;
		_dontSwitchSidesCallback = dontSwitchSidesCallback;

		switchButton.actionToInvoke = () =>
		{
			OnBringOut(_switchSidesCallback);
		};

		dontSwitchButton.actionToInvoke = () =>
		{
			OnBringOut(_dontSwitchSidesCallback);
		};

		closeButton.actionToInvoke = GoBack;
	}

	void GoBack()
	{
		OnBringOut(null);
	}

	#region MenuScreen
	public override void OnBringIn()
	{
		topAnimateIn.BringIn();
		base.OnBringIn();
	}

	public override void OnBringOut(System.Action doneCallback)
	{
		topAnimateIn.BringOut();

		InvokeUtility.RunActionDelayed(() =>
		                               {
			base.OnBringOut(doneCallback);
		}, topAnimateIn.animateOutDuration, this);
	}


	#endregion
}
