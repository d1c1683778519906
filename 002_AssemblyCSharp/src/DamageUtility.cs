/*
 * Rolls one hit by drawing base and piercing damage from their ranges. A second roll from 0 to 1
 * that lands at or below crittChance multiplies both values by critModifier and sets the crit
 * flag.
 */
using System;
using UnityEngine;

public static class DamageUtility
{
	public static DamageInfo GenerateAttackDamage(float minDamage, float maxDamage, float minPiercingDamage, float maxPiercingDamage, float crittChance, float critModifier)
    {
        bool isCritt = false;
        float baseDamage = UnityEngine.Random.Range(minDamage, maxDamage);
        float piercingDamage = UnityEngine.Random.Range(minPiercingDamage, maxPiercingDamage);
        float randomValue = UnityEngine.Random.Range(0f, 1f);

        // A crittChance of 1 or more always crits.
        if (randomValue <= crittChance)
        {
            isCritt = true;

            baseDamage *= critModifier;
            piercingDamage *= critModifier;
        }
        DamageInfo info = new DamageInfo();
        info.baseDamage = baseDamage;
        info.piercingDamage = piercingDamage;
        info.critt = isCritt;
        return info;
    }
}
