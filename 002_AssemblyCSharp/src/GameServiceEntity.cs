/*
 * A base class for items kept in sync with several game services, holding a sync record and an id
 * for each service. The array constructor builds both lists in the order of supportedGameServices,
 * pairing each service with the id at the same index. Lookups return the first entry of the
 * requested type. SetSyncInfo changes the state and stamps lastSynced only for Synced. Protected
 * helpers convert both lists to and from SerializeItem trees for subclasses.
 */
using System;
using System.Collections.Generic;

public class GameServicesSyncInfo
{

	/// <summary>
	/// Starts as Pending; lastSynced keeps the default DateTime until a Synced update supplies a
	/// time.
	/// </summary>
	public GameServicesSyncState syncState = GameServicesSyncState.Pending;
	public DateTime lastSynced;
	public GameServiceType gameServiceType;
}

public class GameServicesIdInfo
{
	public GameServiceType gameServiceType;
	/// <summary>
	/// "ERROR" remains only when an entry is created without an id.
	/// </summary>
	public string gameServiceId = "ERROR";
}

public abstract class GameServiceEntity
{

	public GameServicesSyncInfo[] syncInfo;
	public GameServicesIdInfo[] gameServiceIdInfo;
	public string gameId;

	public GameServiceEntity()
	{}

	/// <summary>
	/// idsOnGameServices needs at least as many entries as supportedGameServices; any extra ids are
	/// ignored.
	/// </summary>
	public GameServiceEntity(GameServiceType[] supportedGameServices, string[] idsOnGameServices)
	{
		syncInfo = new GameServicesSyncInfo[supportedGameServices.Length];
		gameServiceIdInfo = new GameServicesIdInfo[supportedGameServices.Length];
		for (int i = 0; i < supportedGameServices.Length; i++) 
		{
			syncInfo[i] = new GameServicesSyncInfo();
			syncInfo[i].gameServiceType = supportedGameServices[i];
			syncInfo[i].syncState = GameServicesSyncState.Pending;

			gameServiceIdInfo[i] = new GameServicesIdInfo();
			gameServiceIdInfo[i].gameServiceType = supportedGameServices[i];
            gameServiceIdInfo[i].gameServiceId = idsOnGameServices[i];
		}
	}
	
	/// <summary>
	/// Returns null for an unlisted service; SetSyncInfo and IsSynced treat that as "not tracked".
	/// </summary>
	public GameServicesSyncInfo GetSyncInfo(GameServiceType gameServiceType)
	{
		foreach(var itemContainer in syncInfo)
		{
			if (itemContainer.gameServiceType == gameServiceType)
			{
				return itemContainer;
			}
		}
		return null;
	}
	public string GetGameServiceId(GameServiceType gameServiceType)
	{
		foreach(var idContainer in gameServiceIdInfo)
		{
			if (idContainer.gameServiceType == gameServiceType)
			{
				return idContainer.gameServiceId;
			}
		}
		// An unlisted service gives an empty string, whereas GetSyncInfo gives null.
		return string.Empty;
	}


	protected string _Debug_GetSyncInfo()
	{
		string output = string.Empty;
		if (this.syncInfo != null)
		{
			foreach(var syncInfo in syncInfo)
			{
				output += " --> Sync info (" + syncInfo.gameServiceType + ") syncState: " + syncInfo.syncState + " lastSynced: " + syncInfo.lastSynced + "\n";
			}
		}
		return output;
	}
	protected string _Debug_GetIdInfo()
	{
		string output = string.Empty;
		if (this.gameServiceIdInfo != null)
		{
			foreach(var idContainer in gameServiceIdInfo)
			{
				output += " --> Id info (" + idContainer.gameServiceType + ") id: " + idContainer.gameServiceId + "\n";
			}
		}
		return output;
	}

	/// <summary>
	/// Returns true only when the state actually changes. A given time is still written whenever
	/// the new state is Synced, so Synced to Synced with a new time updates lastSynced but returns
	/// false.
	/// </summary>
	private bool SetSyncInfo(GameServicesSyncInfo syncInfoGameServiceType, GameServicesSyncState syncState, DateTime? lastSynced = null)
	{
		if (syncInfoGameServiceType == null)
		{
			return false;
		}

		bool setSomething = false;
		if (syncInfoGameServiceType.syncState != syncState)
		{
			syncInfoGameServiceType.syncState = syncState;
			setSomething = true;
		}
		if (lastSynced != null && syncState == GameServicesSyncState.Synced)
		{
			syncInfoGameServiceType.lastSynced = lastSynced.Value;
		}

		return setSomething;
	}

	public void SetAllSyncInfo(GameServicesSyncState syncState, DateTime? lastSynced = null)
	{
		foreach(var itemContainer in syncInfo)
		{
			// Each entry's changed flag is dropped, so the caller can't tell whether anything
			// changed.
			SetSyncInfo(itemContainer, syncState, lastSynced);
		}
	}

	/// <summary>
	/// An unlisted service returns false and changes nothing.
	/// </summary>
	public bool SetSyncInfo(GameServiceType gameServiceType, GameServicesSyncState syncState, DateTime? lastSynced = null)
	{
		var itemContainer = GetSyncInfo(gameServiceType);
		return SetSyncInfo(itemContainer, syncState, lastSynced);
	}
	
	protected SerializeItem SerializeSyncInfo()
	{
		SerializeItem news = new SerializeItem("syncInfo");
		foreach(var itemContainer in syncInfo)
		{
			SerializeItem serializedItemContainer = new SerializeItem("syncInfoGameServiceType");
			serializedItemContainer.AddItem("syncState", itemContainer.syncState);
			// DeserializeSyncInfo reads this back, falling back to DateTime.MinValue when the
			// value is missing.
			serializedItemContainer.AddItem("lastSynced", itemContainer.lastSynced);
			serializedItemContainer.AddItem("gameServiceType", itemContainer.gameServiceType);
			
			news.AddItem(serializedItemContainer);
		}
		return news;
	}

	protected SerializeItem SerializeGameServiceIdInfo()
	{
		SerializeItem news = new SerializeItem("gameServiceIdInfo");
		foreach(var itemContainer in gameServiceIdInfo)
		{
			SerializeItem serializedItemContainer = new SerializeItem("gameServiceIdInfoGameServiceType");
			serializedItemContainer.AddItem("gameServiceId", itemContainer.gameServiceId);
			serializedItemContainer.AddItem("gameServiceType", itemContainer.gameServiceType);

			news.AddItem(serializedItemContainer);
		}
		return news;
	}

	/// <summary>
	/// Returns false both for an unlisted service and for any state other than Synced.
	/// </summary>
	public bool IsSynced(GameServiceType gameServiceType)
	{
		var itemContainer = GetSyncInfo(gameServiceType);
		if (itemContainer == null)
		{
			return false;
		}
		return itemContainer.syncState == GameServicesSyncState.Synced;
	}


	// -------------------
	// Static methods
	// -------------------

	protected static GameServicesIdInfo[] DeserializeGameServiceIdInfo(SerializeItem serializedItem)
	{
		// A missing section gives null rather than an empty array; missing fields become Unknown
		// and an empty string.
		if (serializedItem != null)
		{
			List<GameServicesIdInfo> gsidArray = new List<GameServicesIdInfo>();
			foreach(var item in serializedItem.Items)
			{
				GameServicesIdInfo gsid = new GameServicesIdInfo();
				gsid.gameServiceType = item.GetItemEnumValue<GameServiceType>("gameServiceType", GameServiceType.Unknown);
				gsid.gameServiceId = item.GetItemStringValue("gameServiceId", string.Empty);
				gsidArray.Add(gsid);
			}
			return gsidArray.ToArray();
		}
		return null;
	}
	
	protected static GameServicesSyncInfo[] DeserializeSyncInfo(SerializeItem serializedItem)
	{
		// A missing section gives null; missing fields become Unknown, Pending and
		// DateTime.MinValue.
		if (serializedItem != null)
		{
			List<GameServicesSyncInfo> gssyArray = new List<GameServicesSyncInfo>();
							foreach(var item in serializedItem.Items)
				{
					GameServicesSyncInfo gssy = new GameServicesSyncInfo();
					gssy.gameServiceType = item.GetItemEnumValue<GameServiceType>("gameServiceType", GameServiceType.Unknown);
					gssy.syncState = item.GetItemEnumValue<GameServicesSyncState>("syncState", GameServicesSyncState.Pending);
					gssy.lastSynced = item.GetItemDateTimeValue("lastSynced" ,DateTime.MinValue);
					gssyArray.Add(gssy);
				}
			return gssyArray.ToArray();
		}
		return null;
	}
}
