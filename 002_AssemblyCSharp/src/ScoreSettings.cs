/*
 * Tunables read by GetCalculatedScoreFromParameters, with a hashtable round trip through
 * Deserialize and Serialize.
 */
using System;
using System.Collections;

[Serializable]
public class ScoreSettings : Hashtableable
{
	/// <summary>
	/// Scaled by the difficulty multiplier before the time bonus is added.
	/// </summary>
	public int baseWinScore = 1000;
	public float casualMultiplier = 1f;
	public float normalMultiplier = 2f;
	public float heroicMultiplier = 3f;
	public float timeMaxMultiplier = 1f;
	/// <summary>
	/// Both threshold multipliers scale the level's timeChallengeTimeLimit: with 300 s and the
	/// defaults, the time bonus is full at 150 s or less and zero at 450 s or more.
	/// </summary>
	public float upperTimeThresholdMultiplier = 1.5f;
	public float lowerTimeThresholdMultiplier = 0.5f;
	/// <summary>
	/// Upper bound on the resource cost pool added to the score.
	/// </summary>
	public int unitCostPoolCap = 500;
	
	public void Deserialize (Hashtable ht)
	{
		SerializationHelpers.getInt(ht["baseWinScore"], ref this.baseWinScore);
		SerializationHelpers.getFloat(ht["casualMultiplier"], ref this.casualMultiplier);
		SerializationHelpers.getFloat(ht["normalMultiplier"], ref this.normalMultiplier);
		SerializationHelpers.getFloat(ht["heroicMultiplier"], ref this.heroicMultiplier);
		SerializationHelpers.getFloat(ht["timeMaxMultiplier"], ref this.timeMaxMultiplier);
		SerializationHelpers.getInt(ht["unitCostPoolCap"], ref this.unitCostPoolCap);
	}
	
	public Hashtable Serialize ()
	{	
		Hashtable mainHash = new Hashtable();
		mainHash.Add("baseWinScore", baseWinScore);
		mainHash.Add("casualMultiplier", casualMultiplier);
		mainHash.Add("normalMultiplier", normalMultiplier);
		mainHash.Add("heroicMultiplier", heroicMultiplier);
		mainHash.Add("timeMaxMultiplier", timeMaxMultiplier);
		mainHash.Add("unitCostPoolCap", unitCostPoolCap);
		return mainHash;
	}
}
