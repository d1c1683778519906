/*
 * Drives one unit-training button on a player's HUD bar: the unit icon in the player's color, cost
 * and count labels, a cooldown indicator and maxed-out and out-of-order overlays. Tapping the
 * button raises Clicked. Initialize must run first, because it stores the player that
 * InvertHUDIfNeeded and UpdateButtonIcon read and hooks up the tap handler. SetButtonState moves
 * among four states; each sets input, the UI blocker, the cost label color and the overlays, then
 * refreshes the icon. While locked, state changes are ignored until SetUnlocked.
 */
using UnityEngine;

public class HudActionButton : MonoBehaviour
{
	public UIActionBtn actionButton;
	public PackedSprite buttonFrame;
	public PackedSprite buttonIcon;
	public PackedSprite maxedOut;
	public PackedSprite outOfOrder;
	public PackedSprite costLabelBg;
	public SpriteText costLabel;
	public SpriteFader spriteFader;
	public SpriteText countLabel;
	public BoxCollider uiBlocker;

	public UnitType buttonUnitType = UnitType.Knight;

	/// <summary>
	/// Supplies the color part of the icon animation names; it is taken from the player in
	/// Initialize.
	/// </summary>
	PlayerColor _buttonColor;

	public event System.Action<HudActionButton> Clicked;

	Player _player;

	System.Action<HudActionButton> _buttonDelegate;

	/// <summary>
	/// Starts at NotSet, so the first SetButtonState call with any handled state gets past the
	/// equality check and is applied.
	/// </summary>
	private HudActionButtonState _hudActionButtonState = HudActionButtonState.NotSet;
	public bool IsLocked{get{return _isLocked;}}
	bool _isLocked = false;

	public CooldownIndicator cooldownIndicator;
	bool _onCooldown = false;
	bool _initialized = false;

	protected Color _costLabelAvailableColor = AutoSetTextColor.BrownColor;
	protected Color _costLabelDisabledColor = AutoSetTextColor.BrownColor;

	public void HighlightButton()
	{
		buttonFrame.PlayAnim("Activated");
		buttonFrame.PlayAnim("Activated");
	}

	public void UnhighlightButton()
	{
		buttonFrame.RevertToStatic();
		buttonFrame.RevertToStatic();
	}

	/// <summary>
	/// Any percentage above zero shows the indicator, while zero or a negative value hides it; the
	/// value is passed to the indicator either way.
	/// </summary>
	public void SetCooldown( float cooldownPercentage )
	{
		if( cooldownPercentage > 0f )
			SetCooldownState( true );
		else
			SetCooldownState( false );

		cooldownIndicator.UpdatePercentage( cooldownPercentage );
	}

	public void Initialize(Player player, UnitType unitType, MenuBar owningMenuBar)
	{
		_player = player;
		_buttonColor = player.PlayerColor;
		buttonUnitType = unitType;

		if (spriteFader != null)
		{
			spriteFader.Initialize(false);
		}

		actionButton.SetInputDelegate( ButtonInputDelegate );
		UpdateButtonIcon();

		// Mirroring runs only on the first Initialize, so a later call for another player keeps
		// the layout from the first call.
		if (!_initialized)
		{
			InvertHUDIfNeeded(owningMenuBar.transform);
		}
		_initialized = true;
	}

	void ButtonInputDelegate( ref POINTER_INFO ptr )
	{
		// Only taps raise Clicked; other pointer events have no effect.
		if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			if( Clicked != null )
				Clicked(this);
		}
	}

	void InvertHUDIfNeeded(Transform unitBarTransform)
	{
		// Only left-side players get a mirrored layout; a right-side button keeps its layout as
		// placed.
		if (_player.PlayerSide == PlayerSide.Left)
		{
            PositionObjectUtility.InvertLocalPositionBasedOnORootObject(unitBarTransform, cooldownIndicator.transform);
            if( costLabelBg != null )
    			PositionObjectUtility.InvertLocalPositionBasedOnORootObject(unitBarTransform, costLabelBg.transform);
            if( maxedOut != null )
                PositionObjectUtility.InvertLocalPositionBasedOnORootObject(unitBarTransform, maxedOut.transform);
            if( outOfOrder != null )
                PositionObjectUtility.InvertLocalPositionBasedOnORootObject(unitBarTransform, outOfOrder.transform);
            // The count label is shifted by a fixed offset instead of being mirrored around the
            // bar.
            if( countLabel != null )
                countLabel.transform.Translate(new Vector3(-0.2428f, 0f, 0f));

            PositionObjectUtility.InvertLocalPositionBasedOnORootObject(unitBarTransform, actionButton.transform);
            PositionObjectUtility.FlipObjectBasedOnORootObject(actionButton.transform, buttonIcon.transform);
		}
	}

	void SetCooldownState( bool onCooldown )
	{
		HideCooldownIndicator( !onCooldown );
		_onCooldown = onCooldown;
	}

	public void SetButtonState(HudActionButtonState hudActionButtonState)
	{
		if(!_isLocked)
		{
			// Asking for the current state again does nothing, including no icon refresh.
			if(hudActionButtonState != _hudActionButtonState)
			{
				bool needsToUpdateIcon = false;
				switch(hudActionButtonState)
				{
					case HudActionButtonState.Ready:
					actionButton.controlIsEnabled = true;
					uiBlocker.enabled = false;
					if (costLabel != null)
					{
						costLabel.SetColor(_costLabelAvailableColor);
					}
					HideMaxedOut(true);
					HideOutOfOrder(true);
					needsToUpdateIcon = true;
					_hudActionButtonState = HudActionButtonState.Ready;
					break;
					
					case HudActionButtonState.MaxedOut:
					actionButton.controlIsEnabled = false;
					uiBlocker.enabled = true;
					if (costLabel != null)
					{
						costLabel.SetColor(_costLabelDisabledColor);
					}
					HideMaxedOut(false);
					HideOutOfOrder(true);
					needsToUpdateIcon = true;
					_hudActionButtonState = HudActionButtonState.MaxedOut;
					break;
					
					case HudActionButtonState.OutOfOrder:
					actionButton.controlIsEnabled = false;
					uiBlocker.enabled = true;
					if (costLabel != null)
					{
						costLabel.SetColor(_costLabelDisabledColor);
					}
					HideMaxedOut(true);
					HideOutOfOrder(false);
					needsToUpdateIcon = true;
					_hudActionButtonState = HudActionButtonState.OutOfOrder;
					break;

					case HudActionButtonState.Disabled:
					actionButton.controlIsEnabled = false;
					uiBlocker.enabled = true;
					if (costLabel != null)
					{
						costLabel.SetColor(_costLabelDisabledColor);
					}
					HideMaxedOut(true);
					HideOutOfOrder(true);
					needsToUpdateIcon = true;
					_hudActionButtonState = HudActionButtonState.Disabled;
					break;
				}
				// The icon is refreshed after controlIsEnabled changes, because UpdateButtonIcon
				// picks the disabled variant from that flag.
				if(needsToUpdateIcon)
					UpdateButtonIcon();
				}
			}
	}

	void HideCooldownIndicator( bool hide )
	{
		if( cooldownIndicator != null )
			cooldownIndicator.Hide( hide );
	}

	void HideMaxedOut( bool hide )
	{
		if( maxedOut != null )
			maxedOut.Hide( hide );
	}

	void HideOutOfOrder( bool hide )
	{
		if( outOfOrder != null )
			outOfOrder.Hide( hide );
	}

	public void SetCountText(int count)
	{
		countLabel.Hide(false);
		countLabel.Text = count.ToString();

		// A count of zero still shows its text but skips the fade-in.
		if (count > 0 && spriteFader != null)
		{
			spriteFader.FadeIn(0.2f);
		}
	}

	public void ClearCountText(bool animate)
	{
		if (animate && spriteFader != null)
		{
			// When animated, the label is hidden only once the fader reports it has finished or
			// was already faded; any other status leaves it shown.
			spriteFader.FadeOut(0.2f, (SpriteFaderStatus fadeStatus) => 
			{
				if (fadeStatus == SpriteFaderStatus.CompletedOrAlreadyFaded)
				{
					countLabel.Hide(true);
				}
			});
		}
		else
		{
			countLabel.Hide(true);
		}
	}

	public void SetCostText(int cost)
	{

		costLabel.Text = cost.ToString();
	}

	public void SetLocked(HudActionButtonState lockState)
	{
		// The state is applied before the flag is set, because SetButtonState ignores every call
		// once locked.
		SetButtonState(lockState);
		_isLocked = true;
	}
	
	public void SetUnlocked()
	{
		// Reapplies the stored state, which the equality check in SetButtonState skips, so in
		// effect this only clears the lock.
		SetUnlocked(_hudActionButtonState);
	}
	
	public void SetUnlocked(HudActionButtonState unlockState)
	{
		_isLocked = false;
		SetButtonState(unlockState);
	}

	public void UpdateButtonIcon()
	{
		if(actionButton.controlIsEnabled)
		{
			buttonIcon.PlayAnim(buttonUnitType.ToString() + _buttonColor.ToString());
		}
		else
		{
			// The disabled variant appends "Disabled" to the same unit-and-color name.
			buttonIcon.PlayAnim(buttonUnitType.ToString() + _buttonColor.ToString() + "Disabled");
		}
	}
}
