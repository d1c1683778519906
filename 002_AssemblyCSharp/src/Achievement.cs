/*
 * Tracks one achievement's progress and, for each supported game service, its sync state, its id
 * on that service and a count of increment steps not yet reported there. The public constructor
 * builds the per-service entries in the order of supportedGameServices. Serialize writes progress
 * and the three per-service lists. Deserialize reads them back through the private constructor.
 * GetUnreportedAccumulatedIncrementSteps reads a service's pending count, and
 * ResetUnreportedAccumulatedIncrementSteps zeroes it.
 */
using System.Collections.Generic;


/// <summary>
/// Per-service achievement state; the id stays "ERROR" and the nullable progress fields stay null
/// until they are set.
/// </summary>
public class AchievementGameServiceInfo
{
	public string gameServiceId = "ERROR";
	public bool completed = false;
	public int? completedSteps = null;
	public float? percentComplete = null;
}

/// <summary>
/// Pairs a game service with the increment steps counted for it but not yet reported to it.
/// </summary>
public class UnreportedIncrementSteps
{
	public GameServiceType gameServiceType;
	public int accumulatedIncrementSteps;
}

public class Achievement : GameServiceEntity
{
	public string displayName;
	public string description;
	public string iconId;
	
	public bool isHidden;
	
	public bool completed = false;
	public int completedSteps = 0;
	public int maxSteps = 100;

	public bool isSynchronized;

	public UnreportedIncrementSteps[] unreportedIncrementSteps;

	public Achievement(GameServiceType[] supportedGameServices, string[] idsOnGameServices) : base(supportedGameServices, idsOnGameServices)
	{
        // The array is sized to supportedGameServices, so entry i here and the base class's
        // syncInfo and gameServiceIdInfo entries at i describe the same service.
        unreportedIncrementSteps = new UnreportedIncrementSteps[supportedGameServices.Length];
		for (int i = 0; i < unreportedIncrementSteps.Length; i++) 
		{
			unreportedIncrementSteps[i] = new UnreportedIncrementSteps();
            unreportedIncrementSteps[i].gameServiceType = supportedGameServices[i];
			unreportedIncrementSteps[i].accumulatedIncrementSteps = 0;
		}

		Ctor();
	}
	/// <summary>
	/// Called only from Deserialize. It runs the parameterless base constructor, so syncInfo,
	/// gameServiceIdInfo and unreportedIncrementSteps stay null until Deserialize assigns them.
	/// </summary>
	private Achievement ()
	{
		Ctor();
	}
	
	/// <summary>
	/// Shared by both constructors and run after field initializers; it raises a maxSteps of 0 to
	/// 1.
	/// </summary>
	void Ctor()
	{
		if (maxSteps == 0)
		{
			maxSteps = 1;
		}
	}

	/// <summary>
	/// Returns -1 when the service is not listed, which tells "not tracked" apart from zero steps.
	/// </summary>
	public int GetUnreportedAccumulatedIncrementSteps(GameServiceType gameServiceType)
	{
		// A linear scan, so when a service type appears twice the first entry's count is returned.
		foreach(var itemContainer in unreportedIncrementSteps)
		{
			if (itemContainer.gameServiceType == gameServiceType)
			{
				return itemContainer.accumulatedIncrementSteps;
			}
		}
		return -1;
	}

	public void ResetUnreportedAccumulatedIncrementSteps(GameServiceType gameServiceType)
	{
		// Unlike the getter, this zeroes every entry with a matching type, not just the first; an
		// unlisted type changes nothing.
		foreach(var itemContainer in unreportedIncrementSteps)
		{
			if (itemContainer.gameServiceType == gameServiceType)
			{
				itemContainer.accumulatedIncrementSteps = 0;
			}
		}
	}

    /// <summary>
    /// Only gameId, completed and completedSteps are written, not maxSteps, displayName,
    /// description, iconId or isHidden, so a deserialized achievement has those at their defaults,
    /// for example maxSteps 100.
    /// </summary>
    public SerializeItem Serialize()
    {
		SerializeItem news = new SerializeItem("achievement");
		news.AddItem("gameId", gameId);
        news.AddItem("completed", completed);
		news.AddItem("completedSteps", completedSteps);
		
		// The child names "syncInfo", "gameServiceIdInfo" and "unreportedIncrementSteps" are the
		// keys Deserialize looks up.
		news.AddItem(SerializeSyncInfo());
		news.AddItem(SerializeGameServiceIdInfo());
		news.AddItem(SerializeUnreportedIncrementedSteps());

		return news;
    }

	private SerializeItem SerializeUnreportedIncrementedSteps()
	{
		SerializeItem news = new SerializeItem("unreportedIncrementSteps");
		foreach(var itemContainer in unreportedIncrementSteps)
		{
			// Each entry reuses the parent's name; DeserializeUnreportedIncrementSteps reads the
			// children through Items, not by name.
			SerializeItem containerItem = new SerializeItem("unreportedIncrementSteps");
			containerItem.AddItem("accumulatedIncrementSteps", itemContainer.accumulatedIncrementSteps);
			containerItem.AddItem("gameServiceType", itemContainer.gameServiceType);
			news.AddItem(containerItem);
		}

		return news;
	}

	public string _Debug_GetAchievementInfo()
	{
		// Progress prints as completedSteps/maxSteps, for example "progress: 3/100", followed by
		// one line per service for each per-service list.
		return "Achievement: " + gameId + " -> " + description + 
			" -> progress: " + completedSteps + "/" + maxSteps + "\n" +
			_Debug_GetSyncInfo() + "\n" +
			_Debug_GetIdInfo() + "\n" +
			_Debug_GetUnreportedIncrementSteps();
	}

	protected string _Debug_GetUnreportedIncrementSteps()
	{
		string output = string.Empty;
		if (this.unreportedIncrementSteps != null)
		{
			foreach(var syncInfo in unreportedIncrementSteps)
			{
				output += " --> Unreported increment steps (" + syncInfo.gameServiceType + ") acc. steps: " + syncInfo.accumulatedIncrementSteps + "\n";
			}
		}
		return output;
	}


	public static Achievement Deserialize(SerializeItem serializedItem)
	{
		if (serializedItem != null)
		{
			// A missing gameId becomes "error" rather than null.
			var gameId = serializedItem.GetItemStringValue("gameId", "error");
			Achievement outputAchievement = new Achievement();
			bool completeGame = serializedItem.GetItemBoolValue("completed", false);
			int stepsCompleted = serializedItem.GetItemIntValue("completedSteps", 0);
			outputAchievement.completedSteps = stepsCompleted;
			outputAchievement.completed = completeGame;
			outputAchievement.gameId = gameId;

			// A missing section gives null for the sync and id arrays but an empty array for the
			// unreported steps.
			outputAchievement.syncInfo = DeserializeSyncInfo(serializedItem.GetItemByKey("syncInfo"));
			outputAchievement.gameServiceIdInfo = DeserializeGameServiceIdInfo(serializedItem.GetItemByKey("gameServiceIdInfo"));
			outputAchievement.unreportedIncrementSteps = DeserializeUnreportedIncrementSteps(serializedItem.GetItemByKey("unreportedIncrementSteps"));

			return outputAchievement;
		}
		
		return null;
	}

	private static UnreportedIncrementSteps[] DeserializeUnreportedIncrementSteps(SerializeItem serializedItem)
	{
		if (serializedItem != null)
		{
			List<UnreportedIncrementSteps> unreportedIncrementSteps = new List<UnreportedIncrementSteps>();

			foreach(var item in serializedItem.Items)
			{
				var unreportedItem = new UnreportedIncrementSteps();
				// Each field falls back to GameServiceType.Unknown or 0 when the entry can't
				// supply it.
				unreportedItem.gameServiceType = item.GetItemEnumValue<GameServiceType>("gameServiceType", GameServiceType.Unknown);
				unreportedItem.accumulatedIncrementSteps = item.GetItemIntValue("accumulatedIncrementSteps", 0);
				unreportedIncrementSteps.Add(unreportedItem);
			}

			return unreportedIncrementSteps.ToArray();
		}
		
		// A missing entry lists no service, so saving and merging need no null check.
		return new UnreportedIncrementSteps[0];
	}
}
