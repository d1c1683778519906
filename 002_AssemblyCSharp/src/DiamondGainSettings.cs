/*
 * Tunables for GetCalculatedDiamondGainFromParameters, read from and written to a hashtable under
 * the same key names, so Serialize output feeds straight back into Deserialize.
 */
using System;
using System.Collections;

[Serializable]
public class DiamondGainSettings : Hashtableable
{
	/// <summary>
	/// Only a winning side of PlayerSide.Right takes baseWinDiamonds; every other side takes
	/// baseLoseDiamonds.
	/// </summary>
	public int baseWinDiamonds = 100;
	public int baseLoseDiamonds = 20;
	public int maxResourceGain = 100;
	public float resourceGainMultiplier = 1f;
	/// <summary>
	/// Caps unit cost times unitCostPoolMultiplier; maxResourceGain caps the gathered-resource part
	/// the same way.
	/// </summary>
	public int maxUnitCostPoolCap = 100;
	public float unitCostPoolMultiplier = 1f;
	/// <summary>
	/// Passed to the int overload of UnityEngine.Random.Range, so maxRandomRange itself is never
	/// added; with both at 0, nothing is added.
	/// </summary>
	public int minRandomRange;
	public int maxRandomRange;
	public float casualMultiplier = 1f;
	public float normalMultiplier = 2f;
	public float heroicMultiplier = 3f;
	/// <summary>
	/// Exponent scale: the sum is raised to 1 + (level enum value / level count) × this, for
	/// example 1.24 for value 5 of 10 levels.
	/// </summary>
	public float levelMultiplier = 0.48f;
	
	public void Deserialize (Hashtable ht)
	{
		// ht must be non-null, since every key is read by indexing it.
		SerializationHelpers.getInt(ht["baseWinDiamonds"], ref this.baseWinDiamonds);
		SerializationHelpers.getInt(ht["baseLoseDiamonds"], ref this.baseLoseDiamonds);
		SerializationHelpers.getInt(ht["maxResourceGain"], ref this.maxResourceGain);
		SerializationHelpers.getFloat(ht["resourceGainMultiplier"], ref this.resourceGainMultiplier);
		SerializationHelpers.getInt(ht["maxUnitCostPoolCap"], ref this.maxUnitCostPoolCap);
		SerializationHelpers.getFloat(ht["unitCostPoolMultiplier"], ref this.unitCostPoolMultiplier);
		SerializationHelpers.getInt(ht["minRandomRange"], ref this.minRandomRange);
		SerializationHelpers.getInt(ht["maxRandomRange"], ref this.maxRandomRange);
		SerializationHelpers.getFloat(ht["casualMultiplier"], ref this.casualMultiplier);
		SerializationHelpers.getFloat(ht["normalMultiplier"], ref this.normalMultiplier);
		SerializationHelpers.getFloat(ht["heroicMultiplier"], ref this.heroicMultiplier);
		SerializationHelpers.getFloat(ht["levelMultiplier"], ref this.levelMultiplier);
	}
	
	public Hashtable Serialize ()
	{	
		Hashtable mainHash = new Hashtable();
		mainHash.Add("baseWinDiamonds", baseWinDiamonds);
		mainHash.Add("baseLoseDiamonds", baseLoseDiamonds);
		mainHash.Add("maxResourceGain", maxResourceGain);
		mainHash.Add("resourceGainMultiplier", resourceGainMultiplier);
		mainHash.Add("maxUnitCostPoolCap", maxUnitCostPoolCap);
		mainHash.Add("unitCostPoolMultiplier", unitCostPoolMultiplier);
		mainHash.Add("minRandomRange", minRandomRange);
		mainHash.Add("maxRandomRange", maxRandomRange);
		mainHash.Add("casualMultiplier", casualMultiplier);
		mainHash.Add("normalMultiplier", normalMultiplier);
		mainHash.Add("heroicMultiplier", heroicMultiplier);
		mainHash.Add("levelMultiplier", levelMultiplier);
		return mainHash;
	}
}
