/*
 * Two attack animations with a channel phase. The warlock plays begin, channel and end clips,
 * timing the channel as the unit's attack cooldown minus both clip lengths and one more second.
 * The wizard channels for three quarters of the cooldown, deals its damage at that moment and then
 * plays the attack clip.
 */
using System.Collections;
using UnityEngine;

public class WarlockCustomAttackAnimation : CustomAttackAnimation
{
    private float _beginAttackAnimationLength;
    private float _endAttackAnimationLength;

    public override void StartAttack()
    {
        // Stopping by name first restarts the sequence instead of running two at once; the string
        // form works because the coroutine was started by name.
        StopCoroutine("StartAttackCR");
        StartCoroutine("StartAttackCR");
    }

    public override void StopAttack()
    {
        StopCoroutine("StartAttackCR");
    }

    public override void Initialize( LivingUnit forUnit )
    {
        base.Initialize(forUnit);

        _beginAttackAnimationLength = GetAnimationLength("WarlockBeginAttack");
        _endAttackAnimationLength = GetAnimationLength("WarlockEndAttack");
    }

    public override float GetDealDamageDelay()
    {
        return 0f;
    }

    private float GetAnimationLength(string animationName)
    {
        // Clip names carry the owner's player colour as a suffix.
        var uvAnimation = _forUnit.unitSprite.GetAnim(animationName + _forUnit.ownedByPlayer.PlayerColor);

        return uvAnimation.GetFrameCount() / uvAnimation.framerate;
    }

    private IEnumerator StartAttackCR()
    {
        _forUnit.SetAnimation("WarlockBeginAttack");
        yield return new WaitForSeconds(_beginAttackAnimationLength);
        _forUnit.SetAnimation("WarlockChannelingAttack");
        // For example, a cooldown of 4 s with 0.5 s begin and end clips channels for 2 s.
        yield return new WaitForSeconds(_forUnit.AttackCooldown - _beginAttackAnimationLength - _endAttackAnimationLength - 1f);
        _forUnit.SetAnimation("WarlockEndAttack");
    }
}

public class WizardCustomAttackAnimation : CustomAttackAnimation
{
    private float _channelingTime;

    public override void StartAttack()
    {
        StopCoroutine("StartAttackCR");
        StartCoroutine("StartAttackCR");
    }

    public override void StopAttack()
    {
        StopCoroutine("StartAttackCR");
    }

    public override void Initialize( LivingUnit forUnit )
    {
        base.Initialize(forUnit);

        // The damage delay and the clip switch both use this value, so the hit lands as the attack
        // clip starts: a 2 s cooldown gives 1.5 s.
        _channelingTime = forUnit.AttackCooldown * 0.75f;

        var animation = _forUnit.unitSprite.GetAnim("WizardAttack" + _forUnit.ownedByPlayer.PlayerColor);
    }

    public override float GetDealDamageDelay()
    {
        return _channelingTime;
    }

    public override float GetAttackAnimationLength()
    {
        return _forUnit.AttackCooldown;
    }

    private IEnumerator StartAttackCR()
    {
        _forUnit.SetAnimation("WizardChannelAttack");
        yield return new WaitForSeconds(_channelingTime);
        _forUnit.SetAnimation("WizardAttack");
    }
}
