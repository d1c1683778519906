/*
 * Saved state of one unit type (upgrade level, locked, purchased and multiplayer unlock), written
 * to and read from a SerializeItem under fixed key names.
 */
using System;

[Serializable]
public class UnitProfile
{
	public UnitType unitType;
	public int upgradeLevel;
	/// <summary>
	/// Units start locked until loaded data says otherwise.
	/// </summary>
	public bool locked = true;
	public bool purchased;
	public bool unlockedMultiplayer;

	public UnitProfile()
	{
	}
	
	public void Deserialize(SerializeItem serializedData)
	{
		// Each read is given the field's current value as its default.
		upgradeLevel = serializedData.GetItemIntValue("upgradeLevel", upgradeLevel);
		unitType = serializedData.GetItemEnumValue("unitType", unitType);
		locked = serializedData.GetItemBoolValue("locked", locked);
		purchased = serializedData.GetItemBoolValue("purchased", purchased);
		unlockedMultiplayer = serializedData.GetItemBoolValue("unlockedMultiplayer", unlockedMultiplayer);
	}
	
	public SerializeItem Serialize()
	{
		SerializeItem serializedItem = new SerializeItem(GetType().ToString());
		serializedItem.AddItem("unitType", unitType);
		serializedItem.AddItem("upgradeLevel", upgradeLevel);
		serializedItem.AddItem("locked", locked);
		serializedItem.AddItem("purchased", purchased);
		serializedItem.AddItem("unlockedMultiplayer", unlockedMultiplayer);
		return serializedItem;
	}
}
