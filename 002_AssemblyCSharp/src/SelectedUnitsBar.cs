/*
 * Keeps the row of slots that show a player's chosen units. Start creates one button per position
 * transform, Initialize recolours them, and the add, remove and clear methods change their state.
 * After each change the slot list is sorted again and moved back onto the positions, so filled,
 * free and unavailable slots keep a fixed order. SelectUnitsScreen is told to refresh its row
 * frames whenever a unit is added or removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectedUnitsBar : MonoBehaviour
{
    public List<Transform> buttonPositions;
    public float buttonScale;
    public GameObject selectedUnitButtonPrefab;

    public SelectUnitsScreen selectUnitsScreen;


    /// <summary>
    /// Created in Start, so the other methods need Start to have run first. Its order changes on
    /// every sort, and slot positions follow that order.
    /// </summary>
    private List<SelectedUnitsButton> _unitButtons;
    private void Start()
    {
        _unitButtons = new List<SelectedUnitsButton>();
        foreach (Transform buttonPositionTransfrom in buttonPositions)
        {
            SelectedUnitsButton button = selectedUnitButtonPrefab.Instantiate<SelectedUnitsButton>(false);
            button.Init(PlayerColor.Blue);
            button.selectedUnitsBar = this;
            button.transform.position = buttonPositionTransfrom.position;
            button.transform.parent = buttonPositionTransfrom;
            button.transform.localScale = new Vector3(buttonScale, buttonScale, buttonScale);
            _unitButtons.Add(button);
        }

        this.SetButtonPositions();
    }

    public void Initialize(PlayerColor playerColor)
    {
        foreach (SelectedUnitsButton button in _unitButtons)
        {
            button.Init(playerColor);
        }
    }

    public void SetUnavailableSlotsBasedOnAvailableUnitCount(int availableUnitCount)
    {
       // Marks every slot at index availableUnitCount or higher in the current order as
       // unavailable, and never makes a slot available again. Example: with 6 slots and 4
       // available units, slots 4 and 5 are marked.
       for (int i = 0; i <  _unitButtons.Count; i++)
        {
            if (i >= availableUnitCount)
            {
                _unitButtons[i].SetAsNotAvailable();
            }
        }
        this.RearrangeButtons();
    }

    private void SetButtonPositions()
    {
       
        for (int i = 0; i < _unitButtons.Count; i++)
        {
            _unitButtons[i].transform.position = buttonPositions[i].position;
        }
    }

    public void ClearAll(bool clearAllInclLockedAndUnavailable = false)
    {
        foreach (SelectedUnitsButton button in _unitButtons)
        {
            button.SetFree(clearAllInclLockedAndUnavailable);
        }

        this.RearrangeButtons();
    }

    public bool TryToAddUnit(UnitType unitType, bool locked, bool secretChoice)
    {
        // Fills the first free, available slot in sorted order and returns false when none
        // remains. It does not check whether the unit is already in the bar.
        foreach (SelectedUnitsButton button in _unitButtons)
        {
            if (button.IsFree && !button.IsUnavailable)
            {
                button.SetAsUnitType(unitType, locked, secretChoice);
                selectUnitsScreen.UpdateRowsSelectedStatus();
                this.RearrangeButtons();

                return true;
            }
        }
        return false;
    }

    public bool TryToRemoveUnitIfNotLocked(UnitType unitType)
    {
        foreach (SelectedUnitsButton button in _unitButtons)
        {
            if (!button.IsFree && !button.IsUnavailable && !button.IsLocked && button.UnitType == unitType)
            {
                this.RemoveUnitFromSelected(button);
                return true;
            }
        }

        return false;
    }

    public void RemoveUnitFromSelected(SelectedUnitsButton selectedUnitsButton)
    {
        selectedUnitsButton.SetFree();
        this.selectUnitsScreen.UpdateRowsSelectedStatus();
        SoundManager.Current.Play(GameSounds.UnitDeselectedInMenu);
        this.RearrangeButtons();
    }

    public bool IsUnitSelectedAlready(UnitType unitType)
    {
        foreach (SelectedUnitsButton button in _unitButtons)
        {
            // A filled slot counts even if it is also marked unavailable.
            if (!button.IsFree && button.UnitType == unitType)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsUnitSelectionLocked(UnitType unitType)
    {
        foreach (SelectedUnitsButton button in _unitButtons)
        {
            if (!button.IsUnavailable && button.UnitType == unitType && button.IsLocked)
            {
                return true;
            }
        }

        return false;
    }

    private void RearrangeButtons()
    {
        _unitButtons.Sort(delegate(SelectedUnitsButton b1, SelectedUnitsButton b2)
                {
                    return this.SortValueForButton(b1).CompareTo(this.SortValueForButton(b2));
                });
        
        SetButtonPositions();
    }

    private int SortValueForButton(SelectedUnitsButton button)
    {
        // Filled slots sort by the unit's sort index, free slots by 100 and unavailable slots by
        // 10000. Ascending order therefore puts unavailable slots last, and filled slots ahead of
        // free ones when their index is below 100.
        int returnValue = 100;
        if (button.IsUnavailable)
        {
            returnValue = 10000;
        }
        else if (!button.IsFree)
        {
            returnValue = CRGameSettingsManager.Current.offlineGameSettings.GetUnitSortIndex(button.UnitType);
        }

        return returnValue;

    }
    
    public UnitType[] GetSelectedUnits()
    {
        List<UnitType> returnArray = new List<UnitType>();
        
        // Units come from filled, available slots in the current sorted order.
        foreach (SelectedUnitsButton button in _unitButtons)
        {
            if (!button.IsFree && !button.IsUnavailable)
            {
                returnArray.Add(button.UnitType);
            }
        }
        
        return returnArray.ToArray();
    }
}
