/*
 * Area attack that acts only on its first hit. It spawns a rain-of-fire effect at the target
 * attack zone and damages enemies within radius 1 ten times, half a second apart, rolling fresh
 * damage from the attacker's stats on each tick. Further Damage calls are ignored while a run is
 * active. StopDamage ends the run and its animation early.
 */
using System.Collections;
using UnityEngine;

public class RainOfFireAttack : CustomAttack
{
    public GameObject rainOfFirePrefab;

    /// <summary>
    /// Stays set for the whole run of ten half-second waits, about five seconds, so that
    /// overlapping hits don't start a second area.
    /// </summary>
    private bool _active;
    private RainOfFire _currentRainOfFire;

    public override void Damage(UnitBase damageFrom, UnitBase targetUnit, float baseDamageAmount, float piercingDamageAmount, bool critt, AttackZone attackZone)
    {
        if (!_active)
        {
            _active = true;
            StartCoroutine(ApplyContinousDamageToAreaCR(attackZone.GetPosition(), 1.0f, damageFrom));
        }
    }

    private IEnumerator ApplyContinousDamageToAreaCR(Vector3 firePosition, float radius, UnitBase damageFrom)
    {
        var rainOfFire = RainOfFire.Spawn(rainOfFirePrefab, firePosition);
        _currentRainOfFire = rainOfFire;
        // The attacker is read as a LivingUnit, and its min/max stats feed every tick's damage
        // roll.
        var unit = damageFrom as LivingUnit;

        for (int i = 0; i < 10; i++)
        {
            DamageInfo calculatedDamage = DamageUtility.GenerateAttackDamage(unit.MinDamage, unit.MaxDamage, unit.MinPiercingDamage, unit.MaxPiercingDamage, unit.CrittChance, unit.CrittModifier);
            ApplyDamageToArea(firePosition, radius, calculatedDamage.critt, calculatedDamage.baseDamage, calculatedDamage.piercingDamage, damageFrom);
            yield return new WaitForSeconds(0.5f);
        }

        rainOfFire.StopAnimation();
        _currentRainOfFire = null;
        _active = false;
    }

    public override void StopDamage()
    {
        if (_currentRainOfFire != null)
        {
            _currentRainOfFire.StopAnimation();
        }
        StopAllCoroutines();
        // Clearing the flag lets the next Damage call start a new area right away.
        _active = false;
    }

    private void ApplyDamageToArea(Vector3 firePosition, float radius, bool critt, float damageAmount, float piercingDamageAmount, UnitBase damageFrom)
    {
        Collider[] units = Physics.OverlapSphere(firePosition, radius, PhysicLayerMask.UnitsAndBuildings);

        foreach (Collider c in units)
        {
            UnitBase foundUnit = c.GetComponent<UnitReference>().unit;
            // Skips null references, units owned by the attacker's player and the attacker itself.
            if (foundUnit != null && foundUnit.ownedByPlayer != damageFrom.ownedByPlayer && foundUnit != damageFrom)
            {
                foundUnit.Damage(damageAmount, piercingDamageAmount, critt, damageFrom, (AttackZone)null);
            }
        }
    }
}
