/*
 * Holds a tutorial dialog's labels, buttons and sprites, and drives its in and out animation.
 */
using UnityEngine;

public class CRTutorialDialog : MonoBehaviour {

    public AnimateItIn dialogAnimator;
    public SpriteText descriptionLabel;
    public SpriteText headerLabel;
    public UIButton nextButton;
    public UIButton skipButton;
    public PackedSprite background;
    public PackedSprite headerDarkPaper;
    public GameObject customContent;

    public CRTutorialDialog() {
    }

    public float AnimateIn() {
        return dialogAnimator.BringIn();
    }

    /// <summary>
    /// CRTutorialStep waits this many seconds before running the base hide logic.
    /// </summary>
    public float AnimateOut() {
        return dialogAnimator.BringOut();
    }

}
