/*
 * Carries one hit's base damage, piercing damage and critical flag; zero returns all-default
 * values.
 */
using UnityEngine;

public struct DamageInfo
{
    public float baseDamage;
    public float piercingDamage;
    public bool critt;

    public static DamageInfo zero
    {
        get
        {
            DamageInfo di = new DamageInfo();
            return di;
        }
    }
}
