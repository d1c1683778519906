/*
 * Base for per-unit attack animations: by default damage lands at once, the animation lasts one
 * attack cooldown, and start and stop do nothing. Initialize must run first.
 */
using UnityEngine;

public class CustomAttackAnimation : MonoBehaviour {

    protected LivingUnit _forUnit;

    public virtual void Initialize( LivingUnit forUnit )
    { 
        _forUnit = forUnit;
    }

    public virtual float GetDealDamageDelay()
    {
        return 0f;
    }

    public virtual float GetAttackAnimationLength()
    {
        return _forUnit.AttackCooldown;
    }

    public virtual void StartAttack()
    {
        
    }

    public virtual void StopAttack()
    {
        
    }
}
