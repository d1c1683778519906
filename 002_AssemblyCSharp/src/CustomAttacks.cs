/*
 * Attack hooks that deal damage. The base passes damage straight to the target's Damage. The
 * frostball first applies or refreshes a frost slow on living targets, then deals the same damage.
 */
using UnityEngine;

public class CustomAttack : MonoBehaviour
{
    public virtual void Damage(UnitBase damageFrom, UnitBase targetUnit, float baseDamageAmount, float piercingDamageAmount, bool critt, AttackZone attackZone)
    {
        targetUnit.Damage(baseDamageAmount, piercingDamageAmount, critt, damageFrom, attackZone);
    }

    public virtual void StopDamage()
    {
        
    }
}

public class FrostballAttack : CustomAttack
{
    public override void Damage(UnitBase damageFrom, UnitBase targetUnit, float baseDamageAmount, float piercingDamageAmount, bool critt, AttackZone attackZone)
    {
        // The category check guards the cast below.
        if( targetUnit.unitTypeCategory == UnitTypeCategory.LivingUnit ) {
            (targetUnit as LivingUnit).ActivateOrRefreshBuffDebuff<FrostSlowDebuff>();
        }

        base.Damage(damageFrom, targetUnit, baseDamageAmount, piercingDamageAmount, critt, attackZone);
    }
}
