/*
 * Holds one player's leaderboard entry and round-trips its player id and score through a
 * SerializeItem.
 */
using System;

public class LeaderboardScore {
	public string playerId = string.Empty;
	
	public float score;
	
	public DateTime date;
	public int rank;
	public bool isFriend;
	public string alias;
	
	public LeaderboardScore ()
	{
	}
	
	public LeaderboardScore (string playerId, float score)
	{
		this.playerId = playerId;
		this.score = score;
	}
	
	

		#region Serialize

	/// <summary>
	/// Only playerId and score are written, so date, rank, isFriend and alias come back as defaults
	/// after Deserialize.
	/// </summary>
	public SerializeItem Serialize()
	{
		SerializeItem serializeItem = new SerializeItem ("leaderboardScore");
		serializeItem.AddItem ("playerId", this.playerId);
		serializeItem.AddItem ("score", this.score);
		return serializeItem;
	}

	#endregion

	#region Deserialize

	/// <summary>
	/// A null item returns null; missing keys fall back to an empty playerId and a score of 0.
	/// </summary>
	public static LeaderboardScore Deserialize (SerializeItem serializeItem)
	{
		if(serializeItem!=null)
		{
			return new LeaderboardScore () {
				playerId = serializeItem.GetItemStringValue("playerId", string.Empty),
				score = serializeItem.GetItemFloatValue("score", 0),
			};
		}
		else
		{
			return null;
		}
	}
	#endregion
	
}
