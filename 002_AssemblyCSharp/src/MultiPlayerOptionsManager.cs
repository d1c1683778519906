/*
 * Holds the list of multiplayer options and serves lookups and value changes by option type.
 * Initialize runs its work only once: it warns when an option type appears twice, sorts the list
 * by positionInList and sets every option to its original value.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiPlayerOptionsManager : MonoBehaviour
{
	public List<MultiPlayerOption> options = new List<MultiPlayerOption> ();

	#region Instance

	static MultiPlayerOptionsManager _current;
	
	public static MultiPlayerOptionsManager Current {
		
		get {
			return _current;
		}
	}
	
	void Awake ()
	{
		// The first instance to wake becomes Current; later ones leave it as is.
		if (_current == null) {
			_current = this;
		}
	}

	#endregion

	bool _initialized = false;

	public void Initialize ()
	{
		if (_initialized == false) {
			// Duplicates only raise a message box; initialization still carries on.
			if (CheckForDoubles ()) {
				MsgBox.Show ("Multiplayer options manager contains several options of the same option type, this is not supported!");
			}
			// Sorted ascending by positionInList, so the list order is the display order.
			options.Sort ((MultiPlayerOption opt1, MultiPlayerOption opt2) => opt1.positionInList.CompareTo (opt2.positionInList));
			InitializeAllOptions ();
			_initialized = true;
		}
	}

	#region Initialize all options

	void InitializeAllOptions ()
	{
		foreach (MultiPlayerOption opt in options) {
			opt.Initialize ();
		}
	}

	#endregion

	public void ResetAllOptions ()
	{
		foreach (MultiPlayerOption opt in options) {
			opt.ResetOption ();
		}
	}

	public void LockOption (MultiPlayerOptionsEnums optionType, bool lockOption)
	{
		GetOptionByType (optionType).LockOption (lockOption);
	}

	bool CheckForDoubles ()
	{
		List<MultiPlayerOptionsEnums> existingTypes = new List<MultiPlayerOptionsEnums> ();
		foreach (MultiPlayerOption opt in options) {
			if (existingTypes.Contains (opt.optionType)) {
				return true;
			} else {
				existingTypes.Add (opt.optionType);
			}
		}
		return false;
	}

	#region Get / Set Options

	public MultiPlayerOption GetOptionByType (MultiPlayerOptionsEnums optionType)
	{
		// Returns the first option of that type in list order, or null when there is none.
		foreach (MultiPlayerOption opt in options) {
			if (opt.optionType == optionType) {
				return opt;
			}
		}
		return null;
	}

	public int GetOptionValue (MultiPlayerOptionsEnums optionType)
	{
		return GetOptionByType (optionType).CurrentVal;
	}

	public int SetOptionValue (MultiPlayerOptionsEnums optionType, int value)
	{
		return GetOptionByType (optionType).SetCurrentValue (value);
	}

	#endregion

	void OnDestroy ()
	{
		_current = null;
	}
}
