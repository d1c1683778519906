/*
 * Collects the string keys under which three settings are stored in PlayerPrefs.
 */
using UnityEngine;

public class PlayerPrefKeys : MonoBehaviour {
	public const string TutorialShownPlayerPrefsKey = "TutorialShown";
	public const string SuddenDeathEnabledPlayerPrefsKey = "SuddenDeathEnabled";
	public const string EveryplayEnabledPlayerPrefsKey = "EveryplayEnabled";
}
