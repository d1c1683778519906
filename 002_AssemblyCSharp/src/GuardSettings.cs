/*
 * Tags a scene object with the player side that owns it.
 */
using UnityEngine;

public class GuardSettings : MonoBehaviour
{
    public PlayerSide ownedByPlayerSide;
}
