/*
 * Warning sign sprite placed at the above-ground scene depth on Start. Hide either hides the
 * sprite or shows it with a half-second spring scale animation.
 */
using UnityEngine;

public class DragonWarningSign : MonoBehaviour
{
    public PackedSprite sprite;
    public Transform depthCalculationPoint;

    private void Start()
    {
        // The depth is computed from depthCalculationPoint rather than from the sign's own
        // position.
        SceneDepths.SetSceneDepth(transform, SceneDepth.AboveGround, depthCalculationPoint.position);
    }

    public void Hide(bool hide)
    {
        if (hide)
        {
            sprite.Hide(true);
        }
        else
        {
            sprite.Hide(false);

			AnimateScale.Do(sprite.gameObject, EZAnimation.ANIM_MODE.By, Vector3.zero, Vector3.one, new EZAnimation.Interpolator(EZAnimation.spring), 0.5f);
        }
    }
}
