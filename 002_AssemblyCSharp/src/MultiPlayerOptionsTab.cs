/*
 * Builds the multiplayer options tab. It decides which options are locked, then rebuilds one
 * option item for each configured position. Initialize runs UpdateLocks before UpdateAllItems, so
 * the lock state is already in MultiPlayerOptionsManager when the items are created. While the tab
 * is enabled, a "NotifyAllLevelsUnlocked" message re-runs the same sequence. Spawned items are
 * kept in a list so that each rebuild can destroy the previous set first.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiPlayerOptionsTab : MonoBehaviour
{
	public GameObject multiplayerOptionItemPrefab;
	public MultiplayerOptionItemPosition[] optionsToShow;
	
	/// <summary>
	/// Holds the items spawned by the last rebuild; Cleanup destroys them and empties the list.
	/// </summary>
	private List<MultiPlayerOptionItem> _multiplayerOptionItems = new List<MultiPlayerOptionItem>();
	
	/// <summary>
	/// The tab listens only while enabled; OnDisable removes the same handler, so a disabled tab
	/// never rebuilds.
	/// </summary>
	void OnEnable()
	{
		Messenger.AddListener("NotifyAllLevelsUnlocked", OnNotifyAllLevelsUnlocked);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("NotifyAllLevelsUnlocked", OnNotifyAllLevelsUnlocked);
	}
	
	void OnNotifyAllLevelsUnlocked()
	{
		Initialize();
	}
	
	public void Initialize()
	{
		UpdateLocks();
		UpdateAllItems();
	}
	
	void UpdateLocks()
	{
		// If any difficulty entry of the current level has unlockedMultiplayer set, both gated
		// options unlock regardless of campaign progress.
		bool hasOptionsUnlocked = false;
		LevelProgress levelProgress = AppManager.Current.currentPlayerProfile.GetLevelProgressByLevel(AppManager.Current.currentLevel);
		foreach (DifficultyItem di in levelProgress.progressionItems)
		{
		    if (di.unlockedMultiplayer == true)
		    {
		        hasOptionsUnlocked = true;
		        break;
		    }
		}
		
		// Dragons stay locked only when nothing is unlocked and the highest beaten level is below
		// the first dragon level. For example, highest beaten 3 against threshold 5 locks the
		// option; highest beaten 5 unlocks it.
		if (hasOptionsUnlocked == false && (int)AppManager.Current.currentPlayerProfile.GetHighestBeatenLevel() < (int)CRGameSettingsManager.Current.GetActiveGameSettings().GetFirstLevelWithDragonsEnabled())
		{
			MultiPlayerOptionsManager.Current.LockOption(MultiPlayerOptionsEnums.UseDragon, true);
		}
		else
		{
			MultiPlayerOptionsManager.Current.LockOption(MultiPlayerOptionsEnums.UseDragon, false);
		}
		
		// Chests follow the same rule, using the chest threshold instead.
		if (hasOptionsUnlocked == false && (int)AppManager.Current.currentPlayerProfile.GetHighestBeatenLevel() < (int)CRGameSettingsManager.Current.GetActiveGameSettings().GetFirstLevelWithChestsEnabled())
		{
			MultiPlayerOptionsManager.Current.LockOption(MultiPlayerOptionsEnums.UseChests, true);
		}
		else
		{
			MultiPlayerOptionsManager.Current.LockOption(MultiPlayerOptionsEnums.UseChests, false);
		}
	}
	
	void UpdateAllItems()
	{
		Cleanup();
		
		// The flag alternates across positions, so the first item gets true, the second false, the
		// third true, and so on.
		bool active = true;
		foreach (MultiplayerOptionItemPosition optionPosition in optionsToShow)
		{
			MultiPlayerOptionItem optionItem = InstantiateUtility.Instantiate<MultiPlayerOptionItem>(multiplayerOptionItemPrefab, true);
			// Each item is parented to its anchor and zeroed locally so it sits exactly on that
			// position.
			optionItem.transform.parent = optionPosition.optionPosition;
			optionItem.transform.localPosition = Vector3.zero;
			optionItem.Initialize(optionPosition.optionType, active);
			_multiplayerOptionItems.Add(optionItem);
			active = !active;
		}
	}
	
	/// <summary>
	/// Every option is reset in the manager before the rebuild, so the new items show the reset
	/// values.
	/// </summary>
	void ResetOptions()
	{
		MultiPlayerOptionsManager.Current.ResetAllOptions();
		UpdateAllItems();
	}
	
	void Cleanup()
	{
		foreach (MultiPlayerOptionItem optionItem in _multiplayerOptionItems)
		{
			InstantiateUtility.Destroy(optionItem.gameObject);
		}
		_multiplayerOptionItems.Clear();
	}
}
