/*
 * Carries one leaderboard score and converts it to and from a Hashtable under the keys
 * "leaderboard" and "score".
 */
using System.Collections;

public class MatchScore : IHashable
{
	public string key;
	public int score;

	public MatchScore(string key, int score)
	{
		this.key = key;
		this.score = score;
	}

	#region IHashable implementation

	public Hashtable GetHashtable()
	{
		Hashtable ht = new Hashtable();
		ht.Add("leaderboard", key);
		ht.Add("score", score);

		return ht;
	}

	public static MatchScore CreateFromHashtable(Hashtable ht)
	{
		string _key = string.Empty;
		int _score = 0;

		if (ht.ContainsKey("leaderboard"))
		{
			_key = ht["leaderboard"].ToString();
		}

		if (ht.ContainsKey("score"))
		{
			// TryParse sets _score to 0 when the text isn't an integer, so "12" gives 12 and "abc"
			// gives 0.
			int.TryParse(ht["score"].ToString(), out _score);
		}

		return new MatchScore(_key, _score);
	}

	#endregion
}
