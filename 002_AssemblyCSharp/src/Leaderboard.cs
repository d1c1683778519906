/// <summary>
/// Holds a leaderboard's stored best score together with the sync and service-id data inherited
/// from GameServiceEntity, and converts it to and from a SerializeItem tree. Comparing scores is
/// left to the IScoreComparer given at construction. Serialize and Deserialize use the same keys,
/// "gameId", "bestScore", "syncInfo" and "gameServiceIdInfo", so the keys must be changed together.
/// </summary>
public class Leaderboard : GameServiceEntity
{
	public LeaderboardScore bestScore;

	IScoreComparer _scoreComparer;

	/// <summary>
	/// Used by Deserialize, which fills the fields through an object initializer.
	/// </summary>
	Leaderboard ()
	{
	}

	public Leaderboard (GameServiceType[] supportedGameServices, string[] idsOnGameServices, IScoreComparer scoreComparer) : base(supportedGameServices, idsOnGameServices)
	{
		_scoreComparer = scoreComparer;
	}

	#region Operations

	/// <summary>
	/// Returns 0 when no score is stored, so a stored 0 and no score look the same; HasBestScore
	/// tells them apart.
	/// </summary>
	public float GetBestScoreIfAny()
	{
		if(bestScore==null)
		{
			return 0;
		}
		else
		{
			return bestScore.score;
		}
	}

	public bool HasBestScore()
	{
		if(bestScore==null)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// The result depends entirely on the comparer passed to the public constructor.
	/// </summary>
	public bool IsNewScoreHigher(float newScore, float oldScore)
	{
		return _scoreComparer.IsNewScoreHigher(newScore, oldScore);
	}

	public SerializeItem Serialize()
	{
		SerializeItem serializeItem = new SerializeItem ("leaderboard");
		serializeItem.AddItem ("gameId", this.gameId);
		if(this.bestScore!=null)
		{
			// The bestScore key is written in both branches, with a nested item only when a score
			// exists.
			serializeItem.AddItem ("bestScore",null,this.bestScore.Serialize());
		}
		else
		{
			serializeItem.AddItem("bestScore",null);
		}
		serializeItem.AddItem(SerializeSyncInfo());
		serializeItem.AddItem(SerializeGameServiceIdInfo());
		return serializeItem;
	}

	public string _Debug_GetLeaderboardInfo()
	{
		return this.gameId+" -> best score: "+GetBestScoreIfAny()+"\n"+_Debug_GetSyncInfo()+"\n"+_Debug_GetIdInfo();
	}
		
	#endregion

	#region Deserialize

	/// <summary>
	/// A null item gives null; a missing gameId falls back to an empty string.
	/// </summary>
	public static Leaderboard Deserialize (SerializeItem serializedItem)
	{
		if (serializedItem != null) {
			return new Leaderboard () {
				gameId = serializedItem.GetItemStringValue ("gameId", string.Empty),
				bestScore = LeaderboardScore.Deserialize (serializedItem.GetItemSerializeItemValue ("bestScore")),
				syncInfo = GameServiceEntity.DeserializeSyncInfo(serializedItem.GetItemByKey("syncInfo")),
				gameServiceIdInfo = GameServiceEntity.DeserializeGameServiceIdInfo(serializedItem.GetItemByKey("gameServiceIdInfo"))
			};
		} else {
			return null;

		}
	}
	#endregion
}
