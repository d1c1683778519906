/*
 * Base for menu screens: Awake records the world position, OnBringIn moves to endPosiiton's x and
 * z while keeping the recorded y, and OnBringOut returns to the recorded position and then invokes
 * the callback if one is given.
 */
using System;
using UnityEngine;

public class MenuScreen : MonoBehaviour
{
    public bool useWoodBg;

    public Vector3 endPosiiton;

    private Vector3 _startPosition;

    private void Awake()
    {
        this.SetStartPosition();
    }

    protected void SetStartPosition()
    {
        this._startPosition = base.transform.position;
    }

    public virtual void OnBringIn()
    {
        base.transform.position = new Vector3(this.endPosiiton.x, this._startPosition.y, this.endPosiiton.z);
    }

    public virtual void OnBringOut(Action doneCallback)
    {
        base.transform.position = this._startPosition;
        if (doneCallback != null)
        {
            doneCallback();
        }
    }
}
