/*
 * Drives the bottom button of a player's HUD bar, showing the player's color icon, a cancel icon
 * while an action can be aborted, or a disabled icon. Initialize stores the color and side and, on
 * its first call only, mirrors the button for a left-side player. SetButtonState picks the icon
 * and whether input is accepted, and a lock flag freezes that state until SetUnlocked.
 */
using UnityEngine;

public class HudBottomButton : MonoBehaviour
{
	public event System.Action Clicked;
	public event System.Action AbortClicked;
	public UIActionBtn bottomButton;
	public PackedSprite buttonFrame;
	public PackedSprite buttonIcon;
	PlayerColor _playerColor;
	public bool IsLocked{get{return _isLocked;}}
	bool _isLocked = false;
	PlayerSide _playerSide;
	public HudBottomButtonStates _currentHudBottomButtonStates; 
	bool _initialized = false;

	public void Initialize(PlayerColor playerColor, PlayerSide playerSide, MenuBar owningMenuBar)
	{
		_playerSide = playerSide;
		_playerColor = playerColor;

		if (!_initialized)
		{
			InvertHUDIfNeeded(owningMenuBar.transform);
		}
		_initialized = true;
	}

	public void InvertHUDIfNeeded(Transform unitBarTransform)
	{
		if (_playerSide == PlayerSide.Left)
		{
			PositionObjectUtility.InvertLocalPositionBasedOnORootObject(unitBarTransform, bottomButton.transform);
			PositionObjectUtility.FlipObjectBasedOnORootObject(bottomButton.transform, buttonFrame.transform);
			PositionObjectUtility.FlipObjectBasedOnORootObject(bottomButton.transform, buttonIcon.transform);
		}
	}

	public void SetButtonState(HudBottomButtonStates hudBottomButtonState)
	{
		// There is no same-state check here, so every unlocked call reapplies the state and
		// replays its icon animation.
		if(!IsLocked)
		{
			switch(hudBottomButtonState)
			{
				case HudBottomButtonStates.Normal:
				bottomButton.controlIsEnabled = true;
				buttonIcon.PlayAnim(_playerColor.ToString() );
				_currentHudBottomButtonStates = HudBottomButtonStates.Normal;
				break;

				case HudBottomButtonStates.Abort:
				bottomButton.controlIsEnabled = true;
				buttonIcon.PlayAnim("Cancel");
				_currentHudBottomButtonStates = HudBottomButtonStates.Abort;
				break;

				case HudBottomButtonStates.Disabled:
				bottomButton.controlIsEnabled = false;
				buttonIcon.PlayAnim(_playerColor.ToString() + "Disabled");
				_currentHudBottomButtonStates = HudBottomButtonStates.Disabled;
				break;
			}
		}
	}

	/// <summary>
	/// The state is set before locking, because SetButtonState does nothing once locked.
	/// </summary>
	public void SetLocked(HudBottomButtonStates lockState)
	{
		SetButtonState(lockState);
		_isLocked = true;
	}

	public void SetUnlocked()
	{
		SetUnlocked(_currentHudBottomButtonStates);
	}

	public void SetUnlocked(HudBottomButtonStates unlockState)
	{
		_isLocked = false;
		SetButtonState(unlockState);
	}

	/// <summary>
	/// Dispatches by the stored state: Normal raises Clicked, Abort raises AbortClicked, and
	/// Disabled raises nothing.
	/// </summary>
	void BottomButtonPressed()
	{
		switch (_currentHudBottomButtonStates) 
		{
			case HudBottomButtonStates.Normal :
			{
				if(Clicked != null) Clicked();
				break;
			}
			case HudBottomButtonStates.Abort :
			{
				if(AbortClicked != null) AbortClicked();
				break;
			}
			case HudBottomButtonStates.Disabled :
			{
				break;
			}
		}
	}
}
