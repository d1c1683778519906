/*
 * Static physics layer bitmasks, one bit per named layer, built once when the class is first used;
 * the combined masks OR those bits together.
 */
using UnityEngine;

public class PhysicLayerMask : MonoBehaviour 
{
	/// <summary>
	/// A name missing from the project gives -1, and 1 &lt;&lt; -1 sets only the sign bit.
	/// </summary>
	public static int Buildings = 1 << LayerMask.NameToLayer("Buildings");
	public static int Units = 1 << LayerMask.NameToLayer("Units");
	public static int Barricades = 1 << LayerMask.NameToLayer("Barricades");
	public static int Turrets = 1 << LayerMask.NameToLayer("Turrets");
	public static int GuardZones = 1 << LayerMask.NameToLayer("GuardZones");
	public static int Chests = 1 << LayerMask.NameToLayer("Chests");
	public static int Resources = 1 << LayerMask.NameToLayer("Resources");
	public static int LockZones = 1 << LayerMask.NameToLayer("LockZones");
	
	// Combined masks
	public static int UnitsAndBuildings = Buildings | Units | Barricades | Turrets | Chests;
	public static int ResourcesAndLockZones = Resources | LockZones;
}
