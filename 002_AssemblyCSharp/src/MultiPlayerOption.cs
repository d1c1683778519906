/*
 * One multiplayer setting, serialized for editing, holding a value kept clamped between minVal and
 * maxVal plus a lock flag.
 */
using UnityEngine;

[System.Serializable]
public class MultiPlayerOption
{
	public MultiPlayerOptionsEnums optionType;	//must always be unique within the list (only one of each type in list)
	public MultiPlayerOptionsItemTypes itemType;
	public string name;
	public string description;
	public int minVal = 0;

	public int CurrentVal {
		get {
			return _currentVal;
		}
	}

	public bool Locked {
		get {
			return _locked;
		}
	}

	public int maxVal = 1;

	public int originalValue = 0;

	public string[] namedOptions;

	public int positionInList;

	int _currentVal = 0;
	bool _locked = false;

	public void Initialize ()
	{
		// A named range's bounds come from its names: three entries give 0 to 2.
		if (itemType == MultiPlayerOptionsItemTypes.NamedRange) {
			minVal = 0;
			maxVal = namedOptions.Length - 1;
		}
		SetCurrentValue (originalValue);
	}

	public int SetCurrentValue (int val)
	{
		// Out-of-range values snap to the nearest bound; with 0 to 1, setting 5 stores 1 and -1
		// stores 0.
		_currentVal = Mathf.Clamp (val, minVal, maxVal);
		return _currentVal;
	}

	public int ResetOption ()
	{
		return SetCurrentValue (originalValue);
	}

	public void LockOption (bool lockOption)
	{
		_locked = lockOption;
	}
}
