/*
 * Holds per-unit, damage-table and AI tuning data that is read from and written back to
 * hashtables. Each class implements Hashtableable with a Deserialize that reads one key per field
 * through SerializationHelpers and a Serialize that writes the same keys into a new Hashtable.
 * Enums are stored by name, and arrays of nested settings pass through DeserializeList and ToList.
 * UnitSettings nests an array of UnitTypeInfo, which in turn nests DamageUnitMultiplier entries,
 * and AISettings nests AISetting entries.
 */
using System.Collections;

/// <summary>
/// Tuning for one unit type: combat, cost, movement, stealth, harvesting and taunt values, plus
/// separate red and blue display texts. Field initializers are the values a freshly built instance
/// starts from.
/// </summary>
[System.Serializable]
public class UnitTypeInfo : Hashtableable
{
	/// <summary>
	/// Combat values start at 0, apart from the crit modifier of 2.
	/// </summary>
	public float crittChance = 0.0f;
	public float crittModifier = 2.0f;
	public float maxDamage = 0.0f;
	public float minDamage = 0.0f;
	public float maxPiercingDamage = 0.0f;
	public float minPiercingDamage = 0.0f;
	public float armor = 0.0f;
	public float attackCooldown = 0.0f;
	
	/// <summary>
	/// Display texts start null; the getters below turn a null into an empty string and log an
	/// error.
	/// </summary>
	public string formatedUnitNameRed;
	public string formatedUnitNameBlue;
	public string unitDescription;
	public string unitFlavorTextRed;
	public string unitFlavorTextBlue;
	public string unitShortDescription;
	
	public int purchaseUnlockCost;
	public int buildCost;
	public int unitCap;
	public float buildCooldown;
	public float maxHealth;
	public float moveSpeed;
	public float attackRange;
	
	/// <summary>
	/// Stealth values start at a detect range of 1, a cooldown of 2 and a move-speed multiplier of
	/// 0.5.
	/// </summary>
	public float stealthDetectRange = 1.0f;
	public float stealthCoolDown = 2.0f;
	public float stealthMoveSpeedMultiplier = 0.5f;
	
	/// <summary>
	/// The default is 2 kills, one of the few int fields with a non-zero default.
	/// </summary>
	public int killsRequiredToLevelUp = 2;
		
	public float fireProjectileHeight;
	public float enemyDetectRange;
	public float projectileVelocity;
	
	public float resourceConsumeAmount;
	public float resourceMaxCarryAmount;
	public float harvestRange;
	public float harvestCooldown;
	public float resourceDetectRange;
	
	/// <summary>
	/// Both taunt cooldowns start at 1000, far above the other default timings, unless a config
	/// supplies them.
	/// </summary>
	public float tauntMinCooldown = 1000.0f;
	public float tauntMaxCooldown = 1000.0f;
	public float tauntThreatPerTaunt;
	public float tauntRadius;
	public Level lockedByLevel;
	
	public UnitType unitType;
	
	/// <summary>
	/// These arrays are passed to DeserializeList both as the current value and by ref, so
	/// Deserialize may replace them with new arrays.
	/// </summary>
	public UnitUpgradeSettings[] unitUpgradeSettings;
	public DamageUnitMultiplier[] damageUnitMultipliers;
	
		
	public void Deserialize(Hashtable ht)
	{
		// This method uses the same key set as Serialize, so a renamed key must be changed in both
		// methods or its value will not survive the round trip.
		SerializationHelpers.DeserializeList(ht["unitUpgradeSettings"],unitUpgradeSettings,ref unitUpgradeSettings);
		SerializationHelpers.DeserializeList(ht["damageUnitMultipliers"],damageUnitMultipliers,ref damageUnitMultipliers);
		// Enums are read from the names that Serialize writes with ToString; UnitType.Archer and
		// Level.None are passed as the defaults.
		SerializationHelpers.getEnum(ht["unitType"],ref unitType,UnitType.Archer);
		SerializationHelpers.getEnum(ht["lockedByLevel"],ref lockedByLevel,Level.None);
		
		SerializationHelpers.getFloat(ht["crittChance"],ref crittChance);
		SerializationHelpers.getFloat(ht["crittModifier"],ref crittModifier);
		SerializationHelpers.getFloat(ht["maxDamage"],ref maxDamage);
		SerializationHelpers.getFloat(ht["minDamage"],ref minDamage);
		SerializationHelpers.getFloat(ht["maxPiercingDamage"],ref maxPiercingDamage);
		SerializationHelpers.getFloat(ht["minPiercingDamage"],ref minPiercingDamage);
		SerializationHelpers.getFloat(ht["armor"],ref armor);
		SerializationHelpers.getFloat(ht["attackCooldown"],ref attackCooldown);
		
		SerializationHelpers.getString(ht["formatedUnitNameRed"],ref formatedUnitNameRed);
		SerializationHelpers.getString(ht["formatedUnitNameBlue"],ref formatedUnitNameBlue);
		SerializationHelpers.getString(ht["unitDescription"],ref unitDescription);
		SerializationHelpers.getString(ht["unitFlavorTextRed"],ref unitFlavorTextRed);
		SerializationHelpers.getString(ht["unitFlavorTextBlue"],ref unitFlavorTextBlue);
		SerializationHelpers.getString(ht["unitShortDescription"],ref unitShortDescription);
		
		// Cost, cap and kill-count fields are read as ints and the rest as floats, matching their
		// declared types.
		SerializationHelpers.getInt(ht["purchaseUnlockCost"],ref purchaseUnlockCost);
		SerializationHelpers.getInt(ht["buildCost"],ref buildCost);
		SerializationHelpers.getInt(ht["unitCap"],ref unitCap);
		SerializationHelpers.getFloat(ht["buildCooldown"],ref buildCooldown);
		SerializationHelpers.getFloat(ht["maxHealth"],ref maxHealth);
		SerializationHelpers.getFloat(ht["moveSpeed"],ref moveSpeed);
		SerializationHelpers.getFloat(ht["attackRange"],ref attackRange);
		
		SerializationHelpers.getFloat(ht["stealthDetectRange"],ref stealthDetectRange);
		SerializationHelpers.getFloat(ht["stealthCoolDown"],ref stealthCoolDown);
		SerializationHelpers.getFloat(ht["stealthMoveSpeedMultiplier"],ref stealthMoveSpeedMultiplier);
		
		SerializationHelpers.getInt(ht["killsRequiredToLevelUp"],ref killsRequiredToLevelUp);
		SerializationHelpers.getFloat(ht["fireProjectileHeight"],ref fireProjectileHeight);
		SerializationHelpers.getFloat(ht["enemyDetectRange"],ref enemyDetectRange);
		SerializationHelpers.getFloat(ht["projectileVelocity"],ref projectileVelocity);
		
		SerializationHelpers.getFloat(ht["resourceConsumeAmount"],ref resourceConsumeAmount);
		SerializationHelpers.getFloat(ht["resourceMaxCarryAmount"],ref resourceMaxCarryAmount);
		SerializationHelpers.getFloat(ht["harvestRange"],ref harvestRange);
		SerializationHelpers.getFloat(ht["harvestCooldown"],ref harvestCooldown);
		SerializationHelpers.getFloat(ht["resourceDetectRange"],ref resourceDetectRange);
		SerializationHelpers.getFloat(ht["tauntMinCooldown"],ref tauntMinCooldown);
		SerializationHelpers.getFloat(ht["tauntMaxCooldown"],ref tauntMaxCooldown);
		SerializationHelpers.getFloat(ht["tauntThreatPerTaunt"],ref tauntThreatPerTaunt);
		SerializationHelpers.getFloat(ht["tauntRadius"],ref tauntRadius);
	}
	
	public Hashtable Serialize()
	{
		// Keys must be unique because Hashtable.Add throws if the same key is added twice, so a
		// duplicated line here fails at run time.
		Hashtable ht = new Hashtable();
		// Nested arrays go through ToList, the counterpart of the DeserializeList calls above.
		ht.Add("unitUpgradeSettings",SerializationHelpers.ToList(unitUpgradeSettings));
		ht.Add("damageUnitMultipliers",SerializationHelpers.ToList(damageUnitMultipliers));
		ht.Add("unitType",unitType.ToString());
		ht.Add("lockedByLevel",lockedByLevel.ToString());
		
		ht.Add("crittChance",crittChance);
		ht.Add("crittModifier",crittModifier);	
		ht.Add("maxDamage",maxDamage);
		ht.Add("minDamage",minDamage);
		ht.Add("maxPiercingDamage",maxPiercingDamage);
		ht.Add("minPiercingDamage",minPiercingDamage);
		ht.Add("armor",armor);
		ht.Add("attackCooldown",attackCooldown);
		
		ht.Add("formatedUnitNameRed",formatedUnitNameRed);
		ht.Add("formatedUnitNameBlue",formatedUnitNameBlue);
		ht.Add("unitDescription",unitDescription);
		ht.Add("unitFlavorTextRed",unitFlavorTextRed);
		ht.Add("unitFlavorTextBlue",unitFlavorTextBlue);
		ht.Add("unitShortDescription",unitShortDescription);
		
		ht.Add("purchaseUnlockCost",purchaseUnlockCost);
		ht.Add("buildCost",buildCost);
		ht.Add("unitCap",unitCap);
		ht.Add("buildCooldown",buildCooldown);
		ht.Add("maxHealth",maxHealth);
		ht.Add("moveSpeed",moveSpeed);
		ht.Add("attackRange",attackRange);
		
		ht.Add("stealthDetectRange",stealthDetectRange);
		ht.Add("stealthCoolDown",stealthCoolDown);
		ht.Add("stealthMoveSpeedMultiplier",stealthMoveSpeedMultiplier);
		
		ht.Add("killsRequiredToLevelUp",killsRequiredToLevelUp);
		ht.Add("fireProjectileHeight",fireProjectileHeight);
		ht.Add("enemyDetectRange",enemyDetectRange);
		ht.Add("projectileVelocity",projectileVelocity);
		
		ht.Add("resourceConsumeAmount",resourceConsumeAmount);
		ht.Add("resourceMaxCarryAmount",resourceMaxCarryAmount);
		ht.Add("harvestRange",harvestRange);
		ht.Add("harvestCooldown",harvestCooldown);
		ht.Add("resourceDetectRange",resourceDetectRange);
		
		ht.Add("tauntMinCooldown",tauntMinCooldown);
		ht.Add("tauntMaxCooldown",tauntMaxCooldown);
		ht.Add("tauntThreatPerTaunt",tauntThreatPerTaunt);
		ht.Add("tauntRadius",tauntRadius);
		return ht;		
	}
	
	/// <summary>
	/// Any color other than Red gets the blue text. A null text is logged as an error and returned
	/// as an empty string, so callers never receive null.
	/// </summary>
	public string GetUnitFormatedName(PlayerColor playerColor)
	{
		string retString = formatedUnitNameBlue;
		if(playerColor == PlayerColor.Red)
			retString = formatedUnitNameRed;

		if(retString == null)
		{
			UnityEngine.Debug.LogError("Formated name is null for: "+unitType.ToString() + "  / " + playerColor.ToString());
			retString = string.Empty;
		}
		
		return retString;
	}
	
	/// <summary>
	/// Uses the same color choice and null handling as GetUnitFormatedName, applied to the flavor
	/// texts.
	/// </summary>
	public string GetUnitFlavorDescription(PlayerColor playerColor)
	{
		string retString = unitFlavorTextBlue;
		if(playerColor == PlayerColor.Red)
			retString = unitFlavorTextRed;

		if(retString == null)
		{
			UnityEngine.Debug.LogError("Flavor description is null for: "+unitType.ToString() + "  / " + playerColor.ToString());
			retString = string.Empty;
		}
		
		return retString;		
	}
	
	/// <summary>
	/// Returns the single short description, with null turned into an empty string after an error
	/// log.
	/// </summary>
	public string GetUnitShortDescription()
	{
		string retString = unitShortDescription;

		if(retString == null)
		{
			UnityEngine.Debug.LogError("Short description is null for: "+unitType.ToString());
			retString = string.Empty;
		}
		
		return retString;
	}
}

/// <summary>
/// Pairs a unit type with a damage multiplier that starts at 1.0; UnitTypeInfo keeps an array of
/// these.
/// </summary>
[System.Serializable]
public class DamageUnitMultiplier : Hashtableable
{
	public UnitType forUnitType;
	public float damageMultiplier = 1.0f;
	
	public void Deserialize(Hashtable ht)
	{
		// UnitType.Archer is passed as the default, as in UnitTypeInfo.
		SerializationHelpers.getEnum(ht["forUnitType"],ref forUnitType,UnitType.Archer);
		SerializationHelpers.getFloat(ht["damageMultiplier"],ref damageMultiplier);
	}
	
	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		ht.Add("forUnitType",forUnitType.ToString());
		ht.Add("damageMultiplier",damageMultiplier);
		return ht;		
	}
}

/// <summary>
/// A 4-by-4 grid of modifiers with one field for every ordered pair of peasant, footman, archer and
/// knight, each starting at 1.0. Both methods use the field names as keys, so all sixteen fields
/// must appear in each.
/// </summary>
[System.Serializable]
public class DamageTableUnitVsUnit : Hashtableable
{
	public float peasantVsPeasantModifier = 1.0f;
	public float peasantVsFootmanModifier = 1.0f;
	public float peasantVsArcherModifier = 1.0f;
	public float peasantVsKnightModifier = 1.0f;

	public float footmanVsPeasantModifier = 1.0f;
	public float footmanVsFootmanModifier = 1.0f;
	public float footmanVsArcherModifier = 1.0f;
	public float footmanVsKnightModifier = 1.0f;

	public float archerVsPeasantModifier = 1.0f;
	public float archerVsFootmanModifier = 1.0f;
	public float archerVsArcherModifier = 1.0f;
	public float archerVsKnightModifier = 1.0f;

	public float knightVsPeasantModifier = 1.0f;
	public float knightVsFootmanModifier = 1.0f;
	public float knightVsArcherModifier = 1.0f;
	public float knightVsKnightModifier = 1.0f;

	public void Deserialize(Hashtable ht)
	{
		// Keys are the field names exactly, so renaming a field without also changing its key
		// string here and in Serialize stops existing configs from loading into it.
		SerializationHelpers.getFloat(ht["peasantVsPeasantModifier"],ref peasantVsPeasantModifier);
		SerializationHelpers.getFloat(ht["peasantVsFootmanModifier"],ref peasantVsFootmanModifier);
		SerializationHelpers.getFloat(ht["peasantVsArcherModifier"],ref peasantVsArcherModifier);
		SerializationHelpers.getFloat(ht["peasantVsKnightModifier"],ref peasantVsKnightModifier);
		
		SerializationHelpers.getFloat(ht["footmanVsPeasantModifier"],ref footmanVsPeasantModifier);
		SerializationHelpers.getFloat(ht["footmanVsFootmanModifier"],ref footmanVsFootmanModifier);
		SerializationHelpers.getFloat(ht["footmanVsArcherModifier"],ref footmanVsArcherModifier);
		SerializationHelpers.getFloat(ht["footmanVsKnightModifier"],ref footmanVsKnightModifier);

		SerializationHelpers.getFloat(ht["archerVsPeasantModifier"],ref archerVsPeasantModifier);
		SerializationHelpers.getFloat(ht["archerVsFootmanModifier"],ref archerVsFootmanModifier);
		SerializationHelpers.getFloat(ht["archerVsArcherModifier"],ref archerVsArcherModifier);
		SerializationHelpers.getFloat(ht["archerVsKnightModifier"],ref archerVsKnightModifier);

		SerializationHelpers.getFloat(ht["knightVsPeasantModifier"],ref knightVsPeasantModifier);
		SerializationHelpers.getFloat(ht["knightVsFootmanModifier"],ref knightVsFootmanModifier);
		SerializationHelpers.getFloat(ht["knightVsArcherModifier"],ref knightVsArcherModifier);
		SerializationHelpers.getFloat(ht["knightVsKnightModifier"],ref knightVsKnightModifier);		
	}
	
	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		ht.Add("peasantVsPeasantModifier",peasantVsPeasantModifier);
		ht.Add("peasantVsFootmanModifier",peasantVsFootmanModifier);
		ht.Add("peasantVsArcherModifier",peasantVsArcherModifier);
		ht.Add("peasantVsKnightModifier",peasantVsKnightModifier);
		
		ht.Add("footmanVsPeasantModifier",footmanVsPeasantModifier);
		ht.Add("footmanVsFootmanModifier",footmanVsFootmanModifier);
		ht.Add("footmanVsArcherModifier",footmanVsArcherModifier);
		ht.Add("footmanVsKnightModifier",footmanVsKnightModifier);

		ht.Add("archerVsPeasantModifier",archerVsPeasantModifier);
		ht.Add("archerVsFootmanModifier",archerVsFootmanModifier);
		ht.Add("archerVsArcherModifier",archerVsArcherModifier);
		ht.Add("archerVsKnightModifier",archerVsKnightModifier);

		ht.Add("knightVsPeasantModifier",knightVsPeasantModifier);
		ht.Add("knightVsFootmanModifier",knightVsFootmanModifier);
		ht.Add("knightVsArcherModifier",knightVsArcherModifier);
		ht.Add("knightVsKnightModifier",knightVsKnightModifier);		

		return ht;		
	}	
}

/// <summary>
/// Tuning for one AI difficulty mode. The smartness values are stored as comma-separated strings,
/// "1,1,1" by default, and turned into int arrays only when a getter asks for them.
/// </summary>
[System.Serializable]
public class AISetting : Hashtableable
{
	public DifficultyMode difficultyMode;
	public string peasantSmartness = "1,1,1";
	public string superweaponSmartness = "1,1,1";
	public string defenceSmartness = "1,1,1";
	public string attackSmartness = "1,1,1";
	public string boostSmartness = "1,1,1";
	public float defendDemoChance = 0.5f;
	
	public void Deserialize(Hashtable ht)
	{
		// DifficultyMode.Casual is passed as the default when reading the mode.
		SerializationHelpers.getEnum(ht["difficultyMode"],ref difficultyMode,DifficultyMode.Casual);
		SerializationHelpers.getString(ht["peasantSmartness"],ref peasantSmartness);
		SerializationHelpers.getString(ht["superweaponSmartness"],ref superweaponSmartness);
		SerializationHelpers.getString(ht["defenceSmartness"],ref defenceSmartness);
		SerializationHelpers.getString(ht["attackSmartness"],ref attackSmartness);
		SerializationHelpers.getString(ht["boostSmartness"],ref boostSmartness);
		SerializationHelpers.getFloat(ht["defendDemoChance"],ref defendDemoChance);
	}
	
	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		
		ht.Add("difficultyMode",difficultyMode.ToString());
		ht.Add("peasantSmartness",peasantSmartness);
		ht.Add("superweaponSmartness",superweaponSmartness);
		ht.Add("defenceSmartness",defenceSmartness);
		ht.Add("attackSmartness",attackSmartness);
		ht.Add("boostSmartness",boostSmartness);
		ht.Add("defendDemoChance",defendDemoChance);

		return ht;
	}
	
	/// <summary>
	/// Each getter parses its string again through GetItemDataArrayFromString on every call, so a
	/// changed string takes effect at once and nothing is cached.
	/// </summary>
	public int[] GetPeasantSmartness()
	{
		return SerializationHelpers.GetItemDataArrayFromString<int>(peasantSmartness);
	}
	
	public int[] GetSuperweaponSmartness()
	{
		return SerializationHelpers.GetItemDataArrayFromString<int>(superweaponSmartness);		
	}
	
	public int[] GetDefenceSmartness()
	{
		return SerializationHelpers.GetItemDataArrayFromString<int>(defenceSmartness);				
	}
	
	public int[] GetAttackSmartness()
	{
		return SerializationHelpers.GetItemDataArrayFromString<int>(attackSmartness);						
	}
	
	public int[] GetBoostSmartness()
	{
		return SerializationHelpers.GetItemDataArrayFromString<int>(boostSmartness);								
	}
}

/// <summary>
/// Wraps the array of AISetting entries so that the whole array is stored under the single
/// "aiSettings" key.
/// </summary>
[System.Serializable]
public class AISettings : Hashtableable
{
	public AISetting[] aiSettings;
	
	public void Deserialize(Hashtable ht)
	{
		SerializationHelpers.DeserializeList(ht["aiSettings"],aiSettings,ref aiSettings);
	}
	
	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		ht.Add("aiSettings",SerializationHelpers.ToList(aiSettings));
		return ht;
	}
}

/// <summary>
/// Top-level unit tuning: the UnitTypeInfo array, plus heroic spawn size, damage and health
/// modifiers and a follow range. The heroic values start at 0 and the follow range at 4.
/// </summary>
[System.Serializable]
public class UnitSettings : Hashtableable
{
	public float heroicUnitSpawnSize = 0.0f;
	public float heroicDamageModifier = 0.0f;
	public float heroicHealthModifier = 0.0f;
	
	public UnitTypeInfo[] units;	
	
	public float unitsEnemyMaxFollowRange = 4.0f;
	
	public void Deserialize(Hashtable ht)
	{
		// The units list is read before the scalar values; Serialize writes the same five keys.
		SerializationHelpers.DeserializeList(ht["units"],units,ref units);	
		
		SerializationHelpers.getFloat(ht["heroicUnitSpawnSize"],ref heroicUnitSpawnSize);
		SerializationHelpers.getFloat(ht["heroicDamageModifier"],ref heroicDamageModifier);
		SerializationHelpers.getFloat(ht["heroicHealthModifier"],ref heroicHealthModifier);
		SerializationHelpers.getFloat(ht["unitsEnemyMaxFollowRange"],ref unitsEnemyMaxFollowRange);
	}
	
	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		ht.Add("units",SerializationHelpers.ToList(units));
		ht.Add("heroicUnitSpawnSize",heroicUnitSpawnSize);
		ht.Add("heroicDamageModifier",heroicDamageModifier);
		ht.Add("heroicHealthModifier",heroicHealthModifier);
		ht.Add("unitsEnemyMaxFollowRange",unitsEnemyMaxFollowRange);
		return ht;
	}
}
