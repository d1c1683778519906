/*
 * Wraps each step that asks for a background in a dialog built from tutorialDialogPrefab, before
 * the base chapter initialization runs. For each such step it sets the next and skip buttons and
 * the labels from the step, moves the step's children into the dialog's custom content at
 * unchanged local positions, and parents the dialog back under the step at its origin. Intro
 * chapters also turn off the right player's super weapon badge count and start tutorial music,
 * which stops again when the chapter is finished or skipped.
 */
using UnityEngine;

public class CRTutorialChapter : TutorialChapter {
	
	//Inspector
	public SceneDepthSetter sceneDepthSetter;
	
	public GameObject tutorialDialogPrefab;
	
	public override void Initialize(object chapterArguments){
		// The depth setter is initialized here only when it will not initialize itself.
		if(sceneDepthSetter != null && !sceneDepthSetter.autoInitialize) {
			sceneDepthSetter.Initialize();
		}
		
		foreach(TutorialStep step in steps) {
			
			if(step.useBackground){
				
				CRTutorialDialog dialog = InstantiateUtility.Instantiate<CRTutorialDialog>(tutorialDialogPrefab, false);
				Transform oldParent = step.transform;
				
				dialog.nextButton.gameObject.SetActive(step.useNextButton);
				dialog.skipButton.gameObject.SetActive(step.useSkipButton);
				
				dialog.headerLabel.Text = step.title;
				dialog.descriptionLabel.Text = step.description;
				
				// Only CRTutorialStep instances receive a reference to their dialog; other steps
				// just hold it as a child.
				if(step is CRTutorialStep) {
					((CRTutorialStep)step).tutorialDialog = dialog;	
				}
				
				// Save transforms from old parent as childs.
                Transform[] children = new Transform[step.transform.childCount];
                int i = 0;
                foreach (Transform t in step.transform) {
                    children[i] = t;
                    ++i;
                }

                // Make dialog the parent and keep the position from the tutorialstep.
                foreach (Transform t in children) {
                    Vector3 oldPosition = t.transform.localPosition;
                    t.parent = dialog.customContent.transform;
                    t.transform.localPosition = oldPosition;
                }

                if (chapterType == TutorialChapterType.TutorialIntro) {
					PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right).PlayerHudManager.unitMenuBar.DisableSuperWeaponBadgeCount();
				}
				
				// make the dialog a child of the tutorial step.
                dialog.transform.parent = oldParent;
				dialog.transform.localPosition = Vector3.zero;
			}
		}
		
		// Base initialization runs only after every dialog is in place under its step.
		base.Initialize (chapterArguments);
		

		if (chapterType == TutorialChapterType.TutorialIntro) {
			MusicManager.Current.StartTutorialMusic();
		}
	}

	public override void OnChapterFinished ()
	{
		StopTutorialMusic();
	}

	public override void OnChapterSkipped ()
	{
		StopTutorialMusic();
	}

	private void StopTutorialMusic(){
		if (chapterType == TutorialChapterType.TutorialIntro) {
			MusicManager.Current.StopAndResetMusic();
		}
	}
}
