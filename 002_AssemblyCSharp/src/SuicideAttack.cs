/*
 * Self-destruct attack. It explodes at the attacker's centre, kills the attacker, then damages
 * enemies within 2.5 units. Units that are not buildings take damage that falls off linearly with
 * distance: at most 0.3 of it for living units and 1.5 for barricades and turrets. Only the
 * nearest enemy building takes the full, unscaled damage.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuicideAttack : CustomAttack
{

    /// <summary>
    /// Pairs a building with its distance so that the nearest one can be picked after the scan.
    /// </summary>
    private struct FoundBuilding
    {
        public UnitBase foundUnit;
        public float distance;

        public FoundBuilding(UnitBase foundUnit, float distance)
        {
            this.foundUnit = foundUnit;
            this.distance = distance;
        }
    }

    private const float SCAN_DISTANCE = 2.5f;
    private const float TURRET_AND_BARRICADE_MODIFIER = 1.5f;
    private const float LIVING_UNIT_MODIFIER = 0.3f;

    public GameObject explosionPrefab;

    public override void Damage(UnitBase damageFrom, UnitBase targetUnit, float baseDamageAmount, float piercingDamageAmount, bool critt, AttackZone attackZone)
    {
        Vector3 centerPos = damageFrom.centerPosition.position;
        var explosion = InstantiateUtility.Instantiate<Explosion>(explosionPrefab, true);
        explosion.Explode(centerPos);

        damageFrom.Kill(damageFrom);
        Collider[] units = Physics.OverlapSphere(centerPos, SCAN_DISTANCE, PhysicLayerMask.UnitsAndBuildings);

        List<FoundBuilding> buildingsCloseBy = new List<FoundBuilding>();
        foreach (Collider c in units)
        {
            UnitBase foundUnit = c.GetComponent<UnitReference>().unit;
            if (foundUnit != null && foundUnit.ownedByPlayer != damageFrom.ownedByPlayer && foundUnit != (UnitBase)damageFrom)
            {
                // Distance is measured to the target's attack zone position, not to its collider.
                float unitDistance = Vector3.Distance(centerPos, foundUnit.GetAttackZone((UnitBase)foundUnit).GetPosition());
                // A unit 1.0 away gets (1 - 1/2.5) × 0.3 = 0.18 of the damage; one at distance 0
                // gets 0.3.
                float distanceModifier = (1 - (unitDistance / SCAN_DISTANCE)) * LIVING_UNIT_MODIFIER;
                if (foundUnit.unitTypeCategory == UnitTypeCategory.BuildingUnit)
                {
                    buildingsCloseBy.Add(new FoundBuilding(foundUnit, unitDistance));
                }
                else
                {
                    if (foundUnit.unitTypeCategory == UnitTypeCategory.BarricadeUnit || foundUnit.unitTypeCategory == UnitTypeCategory.TurretUnit)
                    {
                        // Same falloff with factor 1.5: at 1.0 away the modifier is 0.6 × 1.5 =
                        // 0.9, and at distance 0 it reaches 1.5.
                        distanceModifier = (1 - (unitDistance / SCAN_DISTANCE)) * TURRET_AND_BARRICADE_MODIFIER;
                    }


                    foundUnit.Damage(distanceModifier * baseDamageAmount, distanceModifier * piercingDamageAmount, critt, damageFrom, (AttackZone)null);
                }
            }
        }

        if (buildingsCloseBy.Count > 0)
        {
            // On a tie the earlier building is kept, since only a strictly smaller distance
            // replaces it.
            FoundBuilding closestBuilding = buildingsCloseBy[0];
            foreach (FoundBuilding foundB in buildingsCloseBy)
            {
                if (foundB.distance < closestBuilding.distance)
                {
                    closestBuilding = foundB;
                }
            }

            // Buildings get no distance falloff, and only this one building is hit.
            closestBuilding.foundUnit.Damage(baseDamageAmount, piercingDamageAmount, critt, damageFrom, (AttackZone)null);
            
        }
    }
}
