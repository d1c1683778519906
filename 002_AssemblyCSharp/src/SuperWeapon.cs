/*
 * Empty MonoBehaviour base class that MagicSuperWeapon derives from.
 */
using UnityEngine;

public class SuperWeapon : MonoBehaviour 
{

}
