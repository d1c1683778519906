using UnityEngine;

/// <summary>
/// One step of a chapter; subclasses show their content and call NotifyStepFinished to move the
/// chapter on.
/// </summary>
public class TutorialStep : MonoBehaviour
{
	public string description;
	public string title;
	
	private TutorialChapter _tutorialChapter;
	
	public bool useNextButton = true;
	public bool useSkipButton = true;
	public bool useBackground = true;
	
	public TutorialChapter TutorialChapter {
		get{ return this._tutorialChapter; }
	}
	
	public virtual void Initialize(TutorialChapter tutorialChapter)
	{
		this._tutorialChapter = tutorialChapter;
		
		// The chapter shows the step straight after this through OnShow.
		this.gameObject.SetActive(false);	// start hidden
	}
	
	// called when all beats for the step are completed - do necceary cleanup
	public virtual void OnHide(TutorialStep nextStep, bool cancelled)
	{
		this.gameObject.SetActive(false);
	}
	
	// show necessary beats - called when the chapter is ready to show the beats
	public virtual void OnShow(TutorialStep previousStep)
	{
		this.gameObject.SetActive(true);
	}

	#region Shared actions callable by a step
	// Initiate End
	public event System.Action<TutorialStep> StepFinished;
	
	/// <summary>
	/// The chapter's listener advances to the next step, so raise this only once per step.
	/// </summary>
	protected void NotifyStepFinished()
	{
		if ( this.StepFinished != null )
		{
			this.StepFinished(this);
		}
	}
	
	/// <summary>
	/// Advances the chapter directly without raising StepFinished; only valid after Initialize has
	/// set the chapter.
	/// </summary>
	public void NextStep()
	{
		this._tutorialChapter.NextStep();
	}
	
	public void SkipChapter()
	{
		this._tutorialChapter.SkipChapter();
	}
	#endregion
}
