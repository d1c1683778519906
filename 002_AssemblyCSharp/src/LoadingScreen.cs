/*
 * Loading screen that shows a tip message and slides in five framing parts as it appears.
 * OnBringOut starts all five out animations and, after the bottom part's out duration, lets the
 * base class move the screen back and invoke the callback.
 */
using System;
using UnityEngine;

public class LoadingScreen : MenuScreen
{
    public AnimateItIn topAnimateIn;

    public AnimateItIn bottomAnimateIn;

    public AnimateItIn leftAnimateIn;

    public AnimateItIn rightAnimateIn;

    public AnimateItIn tipTextbottomAnimateIn;

    public SpriteText tipText;

    public void Initialize(string tipTextMessage)
    {
        this.tipText.Text = tipTextMessage;
    }

    public override void OnBringIn()
    {
        this.topAnimateIn.BringIn();
        this.bottomAnimateIn.BringIn();
        this.leftAnimateIn.BringIn();
        this.rightAnimateIn.BringIn();
        this.tipTextbottomAnimateIn.BringIn();
        base.OnBringIn();
    }

    public override void OnBringOut(Action doneCallback)
    {
        this.topAnimateIn.BringOut();
        this.bottomAnimateIn.BringOut();
        this.leftAnimateIn.BringOut();
        this.rightAnimateIn.BringOut();
        this.tipTextbottomAnimateIn.BringOut();
        // The wait uses only the bottom part's out duration, so the screen moves and doneCallback
        // runs once that span has passed.
        InvokeUtility.RunActionDelayed(delegate
        {
            base.OnBringOut(doneCallback);
        }, this.bottomAnimateIn.animateOutDuration, this);
    }
}
