using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays its steps in array order, one at a time, and reports finishing or skipping through events.
/// </summary>
public class TutorialChapter : MonoBehaviour 
{
	public TutorialStep[] steps;
	
	public TutorialChapterType chapterType;
	
	public Material[] materialsUsed;
	
	private TutorialStep _currentStep;
	public TutorialStep CurrentStep
	{
		get	{ return this._currentStep; }
	}
	
	// To be used in case there is a need for debugging and you don't want to play through a chapter just to get to a certain step
	// Only supported by certain chapters
	public int					debugStartAtStep;
	
	public SupportedSpriteResolutions supportedSpriteResolution = SupportedSpriteResolutions.iPhone;
	
	private TutorialStep _previousStep;
	
	private int _currentStepIndex;
	
	private object _chapterArguments;
	public object ChapterArguments {
		get { return this._chapterArguments; }
	}
	
	/// <summary>
	/// Reloads textures and sprites for the current screen, hides all steps, subscribes to them,
	/// then starts at step 0.
	/// </summary>
	public virtual void Initialize(object chapterArguments)
	{
		this._chapterArguments = chapterArguments;
		
		// re-initialize to current screen size
		foreach (Material mat in this.materialsUsed)
		{
			if ( mat != null )
			{
				MelneVelManager.DynamicallyLoadTextureForMaterial(mat, false, this, this.supportedSpriteResolution);
			}
		}
		
		PackedSprite[] spriteBases = this.gameObject.GetComponentsInChildren<PackedSprite>();
		foreach (PackedSprite spritebase in spriteBases)
		{
			spritebase.Reinitialize();
		}
		
		foreach (TutorialStep step in this.steps)
		{
			step.gameObject.SetActive(false);
			
			// add listener
			step.StepFinished += new System.Action<TutorialStep>(this.StepFinished);
		}
		
		this._currentStepIndex = 0;
		
		this.PlayChapter();
	}
	
	private void StepFinished(TutorialStep tutorialStep)
	{
		this.NextStep();
	}
	
	/// <summary>
	/// Moves to the next step, or after the last one hides it and finishes the chapter.
	/// </summary>
	public virtual void NextStep()
	{
		// if any steps left
		if ( this._currentStepIndex < this.steps.Length-1 )
		{
			this.PlayStep(this.steps[++this._currentStepIndex]);
		}
		else
		{
			// otherwise end the chapter
			this.steps[this._currentStepIndex].OnHide(null, false);	
			this.NotifyChapterFinished();
		}
	}
	
	public virtual void OnChapterFinished()
	{
		
	}
	
	// called when tutorial was skipped
	public virtual void OnChapterSkipped()
	{
		
	}
	
	public event System.Action<TutorialChapter> ChapterFinished;
	public event System.Action<TutorialChapter> ChapterSkipped;
	
	/// <summary>
	/// The override runs first, then steps are hidden and unsubscribed, before listeners hear about
	/// it.
	/// </summary>
	private void NotifyChapterFinished()
	{
		this.OnChapterFinished();
		this.CleanUp();

		AppManager.Current.Track(TrackEvents.TutorialChapterEnded, HummingbirdTrackerParams.TutorialChapter.ToString(), this.chapterType.ToString());
		
		if ( this.ChapterFinished != null )
		{
			this.ChapterFinished(this);
		}
	}
	
	/// <summary>
	/// Tracks the step index reached at the time of the skip.
	/// </summary>
	private void NotifyChapterSkipped()
	{
		this.OnChapterSkipped();
		
		Dictionary<string, string> eventMap = new Dictionary<string, string>();
		eventMap.Add(HummingbirdTrackerParams.TutorialChapter.ToString(), this.chapterType.ToString());
		eventMap.Add(HummingbirdTrackerParams.TutorialStep.ToString(), 
			this._currentStepIndex.ToString());
		AppManager.Current.Track(TrackEvents.TutorialChapterSkipped, eventMap);
		
		if ( this.ChapterSkipped != null )
		{
			this.ChapterSkipped(this);
		}
	}
	
	// remove objects while saving references to needed objects
	private void CleanUp()
	{
		foreach (TutorialStep step in this.steps)
		{
			step.gameObject.SetActive(false);
			
			// remove listener
			step.StepFinished -= this.StepFinished;
		}
	}
	
	/// <summary>
	/// The current step is hidden with cancelled set, unlike a normal finish.
	/// </summary>
	private void CancelCurrentStep()
	{
		this.steps[this._currentStepIndex].OnHide(null, true);
		
		CleanUp();
	}
	
	/// <summary>
	/// The current step is cancelled and cleaned up before listeners are told.
	/// </summary>
	public void SkipChapter()
	{
		this.CancelCurrentStep();
		this.NotifyChapterSkipped();
	}

	// override to set states, etc...
	public virtual void PlayChapter()
	{
		int debugging = 0;
		// With no steps nothing plays and no finish or skip event is raised, so a waiting manager
		// is never called back.
		if ( this.steps.Length > debugging )
		{
			this._currentStepIndex = debugging;
			this.PlayStep(this.steps[debugging]);
			AppManager.Current.Track(TrackEvents.TutorialChapterStarted, HummingbirdTrackerParams.TutorialChapter.ToString(), this.chapterType.ToString());
		}
		else
		{
			Debug.LogWarning("Tried to play tutorial chapter [" + this.chapterType + "] but there were no steps!");
		}
	}
	
	/// <summary>
	/// Relies on _currentStepIndex already pointing at step; the previous entry in the array is
	/// hidden before this one is shown.
	/// </summary>
	public virtual void PlayStep(TutorialStep step)
	{
		TutorialStep lastStep = null;
		if ( this._currentStepIndex > 0 )
		{
			int lastIndex = this._currentStepIndex-1;
			lastStep = this.steps[lastIndex];
		}

		// handle hiding last step - this may be redundant with the way PlayChapter uses its own PlayStep
		if ( lastStep != null )
		{
			lastStep.OnHide(step, false);
		}
		
		// handle current step
		step.Initialize(this);
		
		if ( this._currentStepIndex > 0 )
		{
			int lastStepIndex = this._currentStepIndex-1;
			// The previous step is passed only when there is one, so step 0 always gets null.
			step.OnShow(lastStep);	
		}
		else
		{
			step.OnShow(null);
		}
	}
}
