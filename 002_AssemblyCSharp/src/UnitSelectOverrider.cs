using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Test helper for setting each side's unit roster; it is destroyed for release builds.
/// </summary>
public class UnitSelectOverrider : MonoBehaviour
{
	// If left or right, they will be added to the list of defined units only after being sorted by unit cost.
	// Note that if a random side is to be inherited, one should set rightSideUsesLeftUnits to true.
	public bool randomLeft;
	public bool randomRight;
	
	// Use to override listed units if one wishes to use this object for testing purposes only.
	public bool overrideLeftUnits;
	public bool overrideRightUnits;
	
	// If a random left side is to be inherited for the RIGHT side, set this to true.
	public bool rightSideUsesLeftUnits;
		
	public List<SelectedUnit> leftUnits = new List<SelectedUnit>(5);
	public List<SelectedUnit> rightUnits = new List<SelectedUnit>(5);
	
	private void Awake()
	{
		// Nothing happens unless the app manager is initialized.
		if(MelneVelManager.initialized)
		{
			// A random roster needs both the random flag and the override flag for that side.
			if(randomLeft && overrideLeftUnits)
			{
				leftUnits = AppManager.Current.GetRandomRosterFromAllUnits(false);
			}
			
			if(randomRight && overrideRightUnits)
			{
				rightUnits = AppManager.Current.GetRandomRosterFromAllUnits(false);                                                            
			}
			
			leftUnits.Sort((u1, u2) => 
				               SortValueForUnitType(u1.unitType).CompareTo(SortValueForUnitType(u2.unitType))
			               );
			
			rightUnits.Sort((u1, u2) => 
				                SortValueForUnitType(u1.unitType).CompareTo(SortValueForUnitType(u2.unitType))
			                );
			
			// Copied after sorting, so the right side gets the left roster in sorted order.
			if(rightSideUsesLeftUnits)
			{
				rightUnits = new List<SelectedUnit>(leftUnits);
			}
			
			// Override the settings if we're using CRGameSettings Asset overrides.
			if(!overrideLeftUnits)
			{
				leftUnits = new List<SelectedUnit>(AppManager.Current.LeftPlayerSelectedUnits);
			}
			if(!overrideRightUnits && !rightSideUsesLeftUnits)
			{
				rightUnits = new List<SelectedUnit>(AppManager.Current.RightPlayerSelectedUnits);
			}
		}
	}

	public void OnSetupForRelease()
	{
		DestroyImmediate(this.gameObject);
	}

	private int SortValueForUnitType(UnitType unitType)
	{
		return CRGameSettingsManager.Current.offlineGameSettings.GetUnitSortIndex(unitType);
	}
}
