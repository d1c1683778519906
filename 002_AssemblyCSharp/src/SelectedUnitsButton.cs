/*
 * Drives one slot in the selected-units bar, which can be free, hold a unit type (optionally
 * locked) or be marked not available. Awake records the icons' starting scales: SetFree restores
 * them and SetAsUnitType uses them as the scale-in target. Init stores the player colour and
 * force-frees the slot, and Start calls it with blue. RemoveUnitFromSelected hands the slot back
 * to selectedUnitsBar only when it holds an unlocked, available unit.
 */
using UnityEngine;

public class SelectedUnitsButton : MonoBehaviour
{
	#region Inspector Variables
	public PackedSprite buttonIcon;
	public PackedSprite buttonBg;
	public PackedSprite lockIcon;
	public PackedSprite notAvailableChain;
	public PackedSprite notAvailableLock;
	public PackedSprite removeSelectedUnitIcon;
	#endregion
	
	#region Member Variables
	private bool _free;
	private Vector3 _buttonIconStartScale;
	private Vector3 _removeButtonStartScale;
	
	private PlayerColor _playerColor;
	private UnitType _unitType;
	private bool _isLocked;
	private bool _isUnavailable;
	
	[NotEditableAttribute("Set at runtime", typeof(SelectedUnitsBar))]
	public SelectedUnitsBar selectedUnitsBar;
	#endregion
	
	#region Properties
	public bool IsFree{ get{ return _free; } }
	public UnitType UnitType{ get{ return _unitType; } }
	public bool IsLocked { get { return _isLocked; } }
	public bool IsUnavailable { get { return _isUnavailable; } }
	#endregion
	
	#region MonoBehaviour
	private void Awake()
	{
		// Captured before any scale animation runs, so these are the resting sizes that SetFree
		// snaps back to after an interrupted scale-in.
		_buttonIconStartScale = buttonIcon.transform.localScale;
		_removeButtonStartScale = removeSelectedUnitIcon.transform.localScale;
		
		_free = true;
		_isLocked = false;
		_isUnavailable = false;
	}
	
	private void Start()
	{
		Init(PlayerColor.Blue);
	}
	#endregion
	
	#region Public
	/// <summary>
	/// Without forceFree, a locked or unavailable slot keeps its icons and flags, and only the
	/// background clip is replayed. With forceFree, the slot is reset visually and both flags are
	/// cleared.
	/// </summary>
	public void SetFree(bool forceFree = false)
	{
		if ((!this.IsLocked && !this.IsUnavailable) || forceFree)
		{
			_free = true;
			removeSelectedUnitIcon.Hide(true);
			lockIcon.Hide(true);
			notAvailableLock.Hide(true);
			notAvailableChain.Hide(true);
			
			// In case we were interrupted in the middle of animating this button in.
			EZAnimator.StopAnimations(buttonIcon.gameObject);
			EZAnimator.StopAnimations(removeSelectedUnitIcon.gameObject);
			buttonIcon.transform.localScale = _buttonIconStartScale;
			removeSelectedUnitIcon.transform.localScale = _removeButtonStartScale;
			
			buttonIcon.Hide(true);
		}
		
		if (forceFree) 
		{
			_isLocked = false;
			_isUnavailable = false;
		}
		
		// The background clip is named after the colour alone, so Blue plays "Blue".
		buttonBg.PlayAnim(_playerColor.ToString());
	}
	
	/// <summary>
	/// With secretChoice the icon's clip is left unchanged, so it still shows whatever it last
	/// played. Otherwise the clip name is the unit type followed by the colour.
	/// </summary>
	public void SetAsUnitType(UnitType unitType, bool locked, bool secretChoice)
	{
		_free = false;
		_isLocked = locked;
		_isUnavailable = false;
		_unitType = unitType;
		if (!secretChoice)
		{
			buttonIcon.PlayAnim(_unitType.ToString() + _playerColor.ToString());
		}
		buttonIcon.Hide(false);
		// Scales by the start scale from zero; the icon is put at zero scale first.
		buttonIcon.transform.localScale = Vector3.zero;
		AnimateScale.Do(buttonIcon.gameObject, EZAnimation.ANIM_MODE.By, Vector3.zero, _buttonIconStartScale, EZAnimation.spring, 0.15f, 0f, null, null);
		// A locked slot gets no remove icon and shows the lock icon instead, because a locked unit
		// cannot be taken out.
		if (!locked)
		{
			removeSelectedUnitIcon.Hide(false);
			removeSelectedUnitIcon.transform.localScale = Vector3.zero;
			AnimateScale.Do(removeSelectedUnitIcon.gameObject, EZAnimation.ANIM_MODE.By, Vector3.zero, _removeButtonStartScale, EZAnimation.spring, 0.15f, 0f, null, null);
		}
		
		if (IsLocked) { lockIcon.Hide(false); }
		else { lockIcon.Hide(true); }
		
		notAvailableChain.Hide(true);
		notAvailableLock.Hide(true);
	}
	
	/// <summary>
	/// The slot counts as free but also as locked and unavailable. A plain SetFree therefore leaves
	/// it as it is, and RemoveUnitFromSelected ignores it, until Init or SetFree(true) clears the
	/// flags.
	/// </summary>
	public void SetAsNotAvailable()
	{
		_free = true;
		_isLocked = true;
		_isUnavailable = true;
		
		buttonIcon.Hide(true);
		lockIcon.Hide(true);
		notAvailableChain.Hide(false);
		notAvailableLock.Hide(false);
	}
	
	public void Init(PlayerColor color)
	{
		_playerColor = color;
		SetFree(true);
	}
	#endregion
	
	#region Private
	private void RemoveUnitFromSelected()
	{
		if (!IsFree && !IsLocked && !IsUnavailable)
		{
			selectedUnitsBar.RemoveUnitFromSelected(this);
		}
	}
	#endregion
}
