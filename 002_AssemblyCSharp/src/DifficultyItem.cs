/*
 * Holds one difficulty's saved progress for a level (defeat flag, multiplayer unlock, best time,
 * score and per-challenge progress) and converts it to and from a SerializeItem tree. Challenge
 * entries are nested under a "challengeProgressionItems" container and are matched back to items
 * by their challengeMode.
 */
using System;

[Serializable]
public class DifficultyItem
{
	public DifficultyMode difficultyMode;
	public bool unlockedMultiplayer;
	public bool defeated;
	public int score;
	public ChallengeModeProgression[] challengeProgressionItems;
	/// <summary>
	/// Starts high so that the first completion time recorded by LevelProgress.RegisterCompleted is
	/// lower and replaces it.
	/// </summary>
	public float completionTime = 100000f;
	
	public DifficultyItem()
	{
	}
	
	public SerializeItem Serialize()
	{
		SerializeItem serializedItem = new SerializeItem(GetType().ToString());
		serializedItem.AddItem("difficultyMode", difficultyMode);
		serializedItem.AddItem("unlockedMultiplayer", unlockedMultiplayer);
		serializedItem.AddItem("defeated", defeated);
		serializedItem.AddItem("completionTime", completionTime);
		serializedItem.AddItem("score", score);

		SerializeItem challengesContainer = serializedItem.AddItem("challengeProgressionItems");
		
		foreach (ChallengeModeProgression challenge in challengeProgressionItems)
		{
			challengesContainer.AddItem(challenge.Serialize());
		}
		
		return serializedItem;
	}
	
	public void Deserialize(SerializeItem serializedData)
	{
		// Each read is given the field's current value as its default. Challenge entries only
		// update items already in challengeProgressionItems: an entry whose mode has no matching
		// item is skipped, and the array is never resized.
		difficultyMode = serializedData.GetItemEnumValue("difficultyMode", difficultyMode);
		unlockedMultiplayer = serializedData.GetItemBoolValue("unlockedMultiplayer", unlockedMultiplayer);
		defeated = serializedData.GetItemBoolValue("defeated", defeated);
		completionTime = serializedData.GetItemFloatValue("completionTime", completionTime);
		score = serializedData.GetItemIntValue("score", score);
		
		SerializeItem challengesContainer = serializedData.GetItemByKey("challengeProgressionItems");
		foreach (SerializeItem challengeItem in challengesContainer.Items)
		{
			ChallengeMode itemChallengeMode = challengeItem.GetItemEnumValue("challengeMode", ChallengeMode.None);
			ChallengeModeProgression item = GetChallengeItemByMode(itemChallengeMode);
			if (item != null)
			{
				item.Deserialize(challengeItem);
			}
		}
	}
	
	public ChallengeModeProgression GetChallengeItemByMode(ChallengeMode mode)
	{
		foreach (ChallengeModeProgression item in challengeProgressionItems)
		{
			if (item.challengeMode == mode)
			{
				return item;
			}
		}
		
		return null;
	}

}
