/*
 * Holds a zone's unit count for ranking zones, and a combo's units and cost.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZoneInfo : System.IComparable {
	public int zoneIndex;
	public int amountOfUnitsInsideZone = 0;	
    /// <summary>
    /// Returns the other count minus this one, so sorting puts fuller zones first. For example,
    /// counts 2 versus 5 give 3, which places this zone later. Null or any other type throws.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj is ZoneInfo)
            return ((ZoneInfo)obj).amountOfUnitsInsideZone - amountOfUnitsInsideZone;                
        else
            throw new System.ArgumentException("Object is not a ZoneInfo");
    }
}


public class UnitCombo {

    public UnitType unitToComboWith;
    public List<UnitType> allUnitsToSpawnInCombo;
    public int comboCost;
}
