/*
 * Abstract base for custom unit attacks that apply damage their own way; StopDamage does nothing
 * unless overridden.
 */
using UnityEngine;

public abstract class CustomAttack : MonoBehaviour
{
    public abstract void Damage(UnitBase damageFrom, UnitBase targetUnit, float baseDamageAmount, float piercingDamageAmount, bool critt, AttackZone attackZone);

	public virtual void StopDamage()
	{
	}
}
