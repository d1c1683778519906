/*
 * Subclass of BuildingUnit that adds nothing and inherits all its behaviour.
 */
using UnityEngine;

public class DpsDummyUnit : BuildingUnit
{

}
