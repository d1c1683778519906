/*
 * One on-screen row for a multiplayer option. Initialize looks the option up in
 * MultiPlayerOptionsManager by type, shows its name and description, and sets up the row as a
 * locked row, a toggle, or a value with lower and raise arrows. Button clicks write the new value
 * through the option, which clamps it, and UpdateItem then redraws the value and enables or
 * disables the arrows at the bounds.
 */
using UnityEngine;

public class MultiPlayerOptionItem : MonoBehaviour
{
	public PackedSprite rowBg;
	public UIActionBtn lockSprite;
	public OnOffButton optionToggleButton;
	public UIActionBtn LowerValueButton;
	public UIActionBtn RaiseValueButton;
	public PackedSprite lowerValueButtonArrow;
	public PackedSprite raiseValueButtonArrow;
	public SpriteText ValueText;
	public SpriteText optionDescription;
	public SpriteText optionName;

	MultiPlayerOption _option;

	#region Initialization

	public void Initialize (MultiPlayerOptionsEnums optionType, bool showBg)
	{
		_option = MultiPlayerOptionsManager.Current.GetOptionByType (optionType);

		optionName.Text = _option.name;
		optionDescription.Text = _option.description;
	
		lockSprite.scriptWithMethodToInvoke = this;

		rowBg.Hide (!showBg);

		LowerValueButton.actionToInvoke = OnLowerValueButtonClicked;
		RaiseValueButton.actionToInvoke = OnRaiseValueButtonClicked;

		//if !locked
		if (!_option.Locked) {
			switch (_option.itemType) {
			case MultiPlayerOptionsItemTypes.NamedRange:
				SetItemAsNamedRangeOption ();
				break;
			case MultiPlayerOptionsItemTypes.Numeric:
				SetItemAsNumericOption ();
				break;
			// Any item type other than NamedRange or Numeric is shown as an on/off toggle.
			default:
				SetItemAsBooleanOption ();
				break;		
			}
		} else {
			SetAsLocked ();
		}

		UpdateItem ();
	}

	#endregion

	void OnSelectOptionButtonClicked ()
	{
		int newVal = 0;
		// Flips between 0 and 1; any non-zero value turns into 0.
		if (_option.CurrentVal == 0) {
			newVal = 1;
		} else {
			newVal = 0;
		}
		SetOptionValue (newVal);
	}

	void OnRaiseValueButtonClicked ()
	{
		// No bound check here; SetCurrentValue clamps, so a click at maxVal leaves the value
		// unchanged.
		SetOptionValue (_option.CurrentVal + 1);
	}

	void OnLowerValueButtonClicked ()
	{
		SetOptionValue (_option.CurrentVal - 1);
	}

	void SetOptionValue (int val)
	{
		_option.SetCurrentValue (val);
		UpdateItem ();
	}

	void UpdateItem ()
	{
		switch (_option.itemType) {
		case MultiPlayerOptionsItemTypes.NamedRange:
			// CurrentVal is a valid index because Initialize on a named range sets the range to 0
			// through the last name.
			ValueText.Text = _option.namedOptions [_option.CurrentVal];
			break;
		case MultiPlayerOptionsItemTypes.Numeric:
			ValueText.Text = _option.CurrentVal.ToString();
			break;
		default:
			optionToggleButton.SetButtonState (_option.CurrentVal == 1 ? true : false);
			break;
		}

		// The min check comes first, so when minVal equals maxVal this branch wins: lower is
		// disabled and raise stays enabled.
		if (_option.CurrentVal == _option.minVal) {
			LowerValueButton.SetControlState (UIButton.CONTROL_STATE.DISABLED);
			lowerValueButtonArrow.PlayAnim ("Disabled");
			RaiseValueButton.SetControlState (UIButton.CONTROL_STATE.NORMAL);
			raiseValueButtonArrow.RevertToStatic ();
		} else if (_option.CurrentVal == _option.maxVal) {
			LowerValueButton.SetControlState (UIButton.CONTROL_STATE.NORMAL);
			lowerValueButtonArrow.RevertToStatic ();
			RaiseValueButton.SetControlState (UIButton.CONTROL_STATE.DISABLED);
			raiseValueButtonArrow.PlayAnim ("Disabled");
		} else {
			LowerValueButton.SetControlState (UIButton.CONTROL_STATE.NORMAL);
			lowerValueButtonArrow.RevertToStatic ();
			RaiseValueButton.SetControlState (UIButton.CONTROL_STATE.NORMAL);
			raiseValueButtonArrow.RevertToStatic ();
		}
	}

	#region Item Type Setups

	void SetAsLocked ()
	{
		optionToggleButton.gameObject.SetActive (false);
		LowerValueButton.gameObject.SetActive (false);
		RaiseValueButton.gameObject.SetActive (false);
		ValueText.gameObject.SetActive (false);
		lockSprite.gameObject.SetActive (true);
		// Tapping a locked row opens the unlock levels screen.
		lockSprite.actionToInvoke = () => {
			MenuScreenManager.Current.GoToUnlockLevelsScreen ();
		};
	}

	void SetItemAsBooleanOption ()
	{
		optionToggleButton.gameObject.SetActive (true);
		LowerValueButton.gameObject.SetActive (false);
		RaiseValueButton.gameObject.SetActive (false);
		ValueText.gameObject.SetActive (false);
		lockSprite.gameObject.SetActive (false);
		lockSprite.actionToInvoke = null;
	}

	void SetItemAsNumericOption ()
	{
		optionToggleButton.gameObject.SetActive (false);
		LowerValueButton.gameObject.SetActive (true);
		RaiseValueButton.gameObject.SetActive (true);
		ValueText.gameObject.SetActive (true);
		lockSprite.gameObject.SetActive (false);
		lockSprite.actionToInvoke = null;
	}

	void SetItemAsNamedRangeOption ()
	{
		optionToggleButton.gameObject.SetActive (false);
		LowerValueButton.gameObject.SetActive (true);
		RaiseValueButton.gameObject.SetActive (true);
		ValueText.gameObject.SetActive (true);
		lockSprite.gameObject.SetActive (false);
	}

	#endregion


}
