/*
 * Animates the logo's two towers sliding in from hidden positions while shaking. Awake records
 * each tower's placed position as its end point and moves it to its hide marker's x and z, keeping
 * y, so Awake must run before InitializeAndShow. Showing either snaps both towers to their end
 * points or runs a coroutine that moves the left tower, waits delayBetweenTowers seconds, then
 * moves the right.
 */
using System.Collections;
using UnityEngine;

public class LogoAnimation : MonoBehaviour
{
    public float shakeValue;

    public float osciliations;

    public float delayBetweenTowers;

    public Transform leftTowerShakeSprite;

    public Transform leftTowerMoveObj;

    public Transform rightTowerShakeSprite;

    public Transform rightTowerMoveObj;

    public Transform leftTowerHidePosition;

    public Transform rightTowerHidePosition;

    public PackedSprite[] glows;

    public bool autoStart;

    private Vector3 _leftTowerEndLocalPosition;

    private Vector3 _rightTowerEndLocalPosition;

    private void Awake()
    {
        this._leftTowerEndLocalPosition = this.leftTowerMoveObj.localPosition;
        this._rightTowerEndLocalPosition = this.rightTowerMoveObj.localPosition;
        this.leftTowerMoveObj.localPosition = new Vector3(this.leftTowerHidePosition.localPosition.x, this.leftTowerMoveObj.localPosition.y, this.leftTowerHidePosition.localPosition.z);
        this.rightTowerMoveObj.localPosition = new Vector3(this.rightTowerHidePosition.localPosition.x, this.rightTowerMoveObj.localPosition.y, this.rightTowerHidePosition.localPosition.z);
    }

    private void Start()
    {
        if (this.autoStart)
        {
            this.InitializeAndShow(false);
        }
    }

    public void InitializeAndShow(bool instant)
    {
        if (!instant)
        {
            base.StartCoroutine(this.ShowCR());
        }
        else
        {
            this.leftTowerMoveObj.transform.localPosition = this._leftTowerEndLocalPosition;
            this.rightTowerMoveObj.transform.localPosition = this._rightTowerEndLocalPosition;
        }
    }

    /// <summary>
    /// Each tower moves linearly to its end point over 1 second while its shake sprite shakes
    /// sideways by shakeValue; the shake is stopped when the move completes. The right tower starts
    /// delayBetweenTowers seconds after the left one starts, not after it arrives.
    /// </summary>
    private IEnumerator ShowCR()
    {
        Shake.Do(this.leftTowerShakeSprite.gameObject, new Vector3(this.shakeValue, 0f, 0f), this.osciliations, -0.5f, 0f, null, null);
        AnimatePosition.Do(this.leftTowerMoveObj.gameObject, EZAnimation.ANIM_MODE.To, this._leftTowerEndLocalPosition, EZAnimation.linear, 1f, 0f, null, delegate(EZAnimation anim)
{
            EZAnimator.StopAnimations(this.leftTowerShakeSprite.gameObject);
        });
        yield return new WaitForSeconds(this.delayBetweenTowers);
        Shake.Do(this.rightTowerShakeSprite.gameObject, new Vector3(this.shakeValue, 0f, 0f), this.osciliations, -0.5f, 0f, null, null);
        AnimatePosition.Do(this.rightTowerMoveObj.gameObject, EZAnimation.ANIM_MODE.To, this._rightTowerEndLocalPosition, EZAnimation.linear, 1f, 0f, null, delegate(EZAnimation anim)
{
            EZAnimator.StopAnimations(this.rightTowerShakeSprite.gameObject);
        });
    }
}
