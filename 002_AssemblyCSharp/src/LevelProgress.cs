/*
 * Tracks a level's progress across difficulties, one DifficultyItem per mode, records match
 * results into them and saves or restores the set through SerializeItem. Lookups scan
 * progressionItems in order and return the first entry whose mode matches, so a missing mode gives
 * null or false rather than an error.
 */
using System;

[Serializable]
public class LevelProgress
{
	public Level level;
	public DifficultyItem[] progressionItems;

	public LevelProgress()
	{
	}

	public DifficultyItem GetDifficultyItemByMode(DifficultyMode mode)
	{
		foreach (DifficultyItem item in progressionItems)
		{
			if (item.difficultyMode == mode)
			{
				return item;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Marks the mode defeated and multiplayer-unlocked, keeps the lowest completion time (a stored
	/// 0 counts as no time yet) and keeps the highest score. A challenge is credited only when it
	/// was completed in a single-player session. Example: a stored 120 and a new 95 gives 95, and a
	/// stored 0 always takes the new time.
	/// </summary>
	public void RegisterCompleted(DifficultyMode mode, ChallengeMode challengeMode, bool challengeModeCompleted, float completionTime, int score)
	{
		DifficultyItem item = GetDifficultyItemByMode(mode);
		if (item != null)
		{
			item.defeated = true;
			item.unlockedMultiplayer = true;
			if (item.completionTime == 0 || completionTime < item.completionTime)
			{
				item.completionTime = completionTime;
			}
			if (score > item.score)
			{
				item.score = score;
			}
			if (challengeMode != ChallengeMode.None && challengeModeCompleted && AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer)
			{
				ChallengeModeProgression progressionItem = item.GetChallengeItemByMode(challengeMode);
				progressionItem.defeated = true;
				if (progressionItem.completionTime == 0 || completionTime < progressionItem.completionTime)
				{
					progressionItem.completionTime = completionTime;
				}
			}
		}
	}
	
	public void RegisterMultiplayerUnlockedThroughPurchase()
	{
		// A purchase unlocks multiplayer on the Casual entry only, leaving its defeat flag and
		// times untouched.
		DifficultyItem item = GetDifficultyItemByMode(DifficultyMode.Casual);
		if (item != null)
		{
			item.unlockedMultiplayer = true;
		}
	}
	
	public bool IsDefeatedOnDifficulty(DifficultyMode difficulty)
	{
		foreach (DifficultyItem item in progressionItems)
		{
			if (item.difficultyMode == difficulty)
			{
				return item.defeated;
			}
		}
		
		return false;
	}
	
	public DifficultyMode GetHighestDifficultyModeBeaten()
	{
		// Modes are checked from hardest to easiest, so the first defeated mode found is the
		// highest; None means no mode is defeated.
		if (IsDefeatedOnDifficulty(DifficultyMode.Heroic))
		{
			return DifficultyMode.Heroic;
		}
		else if (IsDefeatedOnDifficulty(DifficultyMode.Normal))
		{
			return DifficultyMode.Normal;
		}
		else if (IsDefeatedOnDifficulty(DifficultyMode.Casual))
		{
			return DifficultyMode.Casual;
		}
		else
		{
			return DifficultyMode.None;
		}
	}
	
	public void Deserialize(SerializeItem serializedData)
	{
		level = serializedData.GetItemEnumValue("level", level);
		
		SerializeItem difficultyContainer = serializedData.GetItemByKey("progressionItems");
		foreach (SerializeItem difficultyItem in difficultyContainer.Items)
		{
			// Entries missing a difficultyMode key fall back to Casual, and entries with no
			// matching item are ignored.
			DifficultyMode itemDifficultyMode = difficultyItem.GetItemEnumValue("difficultyMode", DifficultyMode.Casual);
			DifficultyItem item = GetDifficultyItemByMode(itemDifficultyMode);
			if (item != null)
			{
				item.Deserialize(difficultyItem);
			}
		}
	}
	
	public SerializeItem Serialize()
	{
		SerializeItem serializedItem = new SerializeItem(GetType().ToString());
		serializedItem.AddItem("level", level);
		
		SerializeItem difficultyItemsContainer = serializedItem.AddItem("progressionItems");
		
		foreach (DifficultyItem item in progressionItems)
		{
			difficultyItemsContainer.AddItem(item.Serialize());
		}
		
		return serializedItem;
	}

}
