/*
 * Inspector-only component marking which player side owns the object.
 */
using UnityEngine;

public class TurretSettings : MonoBehaviour {
	//inspector
	public PlayerSide ownedByPlayerSide;
}
