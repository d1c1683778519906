/*
 * Shows a tutorial step inside a CRTutorialDialog whose next and skip buttons call back into this
 * step. When the neighbouring step also uses the background, the dialog frame stays in place and
 * only the text and custom content fade. Otherwise the whole dialog animates in or out. Hiding
 * waits for that transition before the base hide runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CRTutorialStep : TutorialStep {

    [NotEditableAttribute("Set at runtime", typeof(CRTutorialDialog))]
    public CRTutorialDialog tutorialDialog;

    public override void Initialize(TutorialChapter tutorialChapter)
    {
        // These assignments replace any action set earlier, so afterwards the buttons advance or
        // skip through this step.
        tutorialDialog.nextButton.actionToInvoke = new Action(NextStep);
        tutorialDialog.skipButton.actionToInvoke = new Action(SkipChapter);
        base.Initialize(tutorialChapter);
    }

    public override void OnShow(TutorialStep previousStep)
    {
        tutorialDialog.dialogAnimator.autoInitialize = true;

        if (previousStep != null && previousStep.useBackground)
        {
            // The previous step left the dialog on screen, so the animator starts moved in and
            // only the labels fade in over 0.5 seconds.
            tutorialDialog.dialogAnimator.startMovedIn = true;
            base.OnShow(previousStep);
            tutorialDialog.headerLabel.FadeIn(0.5f, null, 1f, false);
            tutorialDialog.descriptionLabel.FadeIn(0.5f, null, 1f, false);
            return;
        }
        else
        {
            tutorialDialog.dialogAnimator.startMovedIn = false;
            base.OnShow(previousStep);
            // The slide-in runs one frame later, after the base show logic of this frame has
            // completed.
            InvokeUtility.RunActionDelayedOneFrame((Action)(() => {
                tutorialDialog.AnimateIn();
            }), this.TutorialChapter);
            base.OnShow(previousStep);
        }
    }

    public override void OnHide(TutorialStep nextStep, bool cancelled)
    {
        StartCoroutine(OnHideCR(nextStep, cancelled));
    }

    private IEnumerator OnHideCR(TutorialStep nextStep, bool cancelled)
    {
        if (nextStep != null && nextStep.useBackground)
        {
            tutorialDialog.background.Hide(true);
            tutorialDialog.headerDarkPaper.Hide(true);
            tutorialDialog.nextButton.Hide(true);
            tutorialDialog.skipButton.Hide(true);
            tutorialDialog.headerLabel.FadeOut(0.5f, null);
            tutorialDialog.descriptionLabel.FadeOut(0.5f, null);
            tutorialDialog.customContent.FadeOutIncludeChildren(0.5f, null);

            // This wait matches the 0.5-second fades above, so the base hide runs once they have
            // finished.
            yield return new WaitForSeconds(0.5f);
            base.OnHide(nextStep, cancelled);
        } else {
            float animTime = tutorialDialog.AnimateOut();
            yield return new WaitForSeconds(animTime);
            base.OnHide(nextStep, cancelled);
        }
        yield break;
    }

}
