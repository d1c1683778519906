using UnityEngine;

[System.Serializable]
public class TutorialChapterInfo
{
	public TutorialChapterType chapterType;
	public GameObject	TutorialChapterPrefab;
}

/// <summary>
/// Creates chapters from prefabs and stores which chapters have been played in PlayerPrefs.
/// </summary>
public class TutorialManager : MonoBehaviour 
{
	private static TutorialManager _current;
	public static TutorialManager Current {
		get { return _current; }
	}
	
	public TutorialChapterInfo[]	chapterList;
	
	private TutorialChapter	_currentChapter;
	private System.Action _chapterFinishedCallback;
	private System.Action _chapterSkippedCallback;
	
	void Awake()
	{
		// The last one to wake becomes Current; nothing stops two managers from existing at once.
		_current = this;
	}
	
	public virtual void Initialize()
	{
		// always remain at 0,0,0 for child collider boxes to work properly
		this.transform.position = Vector3.zero;
		
	}
	
	/// <summary>
	/// A new call replaces the stored callbacks without stopping a chapter already playing.
	/// </summary>
	public void PlayChapter(TutorialChapterType chapterType, System.Action chapterSkippedCallback, System.Action chapterFinishedCallback, 
		object chapterArguments = null)
	{
		// save variables for callback
		_chapterFinishedCallback = chapterFinishedCallback;
		_chapterSkippedCallback = chapterSkippedCallback;

		// parse chapter info to get chapter
		TutorialChapterInfo chapterInfo = this.GetChapterInfo( chapterType );
		
		// instantiate chapter GO
		TutorialChapter chapter = InstantiateUtility.Instantiate<TutorialChapter>(chapterInfo.TutorialChapterPrefab, false);
		chapter.transform.parent = this.transform;
		chapter.transform.localPosition = Vector3.zero;
		
		_currentChapter = chapter;
		
		// add listener
		chapter.ChapterFinished += this.ChapterFinished;
		
		// add listener
		chapter.ChapterSkipped += this.ChapterSkipped;

		// Start the chapter
		chapter.Initialize(chapterArguments);
	}
	
	// tutorial chapter callback
	public void ChapterFinished(TutorialChapter tutorialChapter)
	{
		// notate seeing chapter
		this.SetChapterAsPlayed(tutorialChapter.chapterType);
		
		// destroy GO
		InstantiateUtility.Destroy( tutorialChapter.gameObject );
		_currentChapter = null;
		
		// Notify FTUX manager so it can decide what to do next
		if ( this._chapterFinishedCallback != null )
		{
			this._chapterFinishedCallback();
		}
	}
	
	// tutorial chapter callback
	public void ChapterSkipped(TutorialChapter tutorialChapter)
	{
		// notate seeing chapter
		this.SetChapterAsPlayed(tutorialChapter.chapterType);
		
		_currentChapter = null;
		
		// Notify FTUX manager so it can decide what to do next
		if ( this._chapterSkippedCallback != null )
		{
			this._chapterSkippedCallback();
		}
	}
	
	// if you aren't saving profile after every chapter you can use these to set as played / unplayed
	private void SetChapterAsPlayed(TutorialChapterType chapterType)
	{
		// Keys are the prefix plus the enum name, so renaming an enum member loses its saved
		// progress.
		PlayerPrefs.SetInt(CHAPTER_KEY + chapterType.ToString(), 1);
		PlayerPrefs.Save();
	}
	// if you aren't saving profile after every chapter you can use these to set as played / unplayed
	private void SetChapterAsPlayed(TutorialChapterInfo chapter)
	{
		PlayerPrefs.SetInt(CHAPTER_KEY + chapter.chapterType.ToString(), 1);
		PlayerPrefs.Save ();
	}
	
	TutorialChapterInfo GetChapterInfo(TutorialChapterType chapterType)
	{
		foreach (TutorialChapterInfo chapter in this.chapterList)
		{
			if ( chapter.chapterType == chapterType )
			{
				return chapter;	
			}
		}
		
		return null;	
	}
	
	
	#region Chapter saving
	private const string CHAPTER_KEY = "CHAPTER_KEY_";
	/// <summary>
	/// If you are not storing save game data after each tutorial completes you can use this to keep track
	/// of which tutorial chapters have been played (rather than manually creating saving code.
	/// </summary>
	public bool HasPlayedChapter(TutorialChapterType chapter)
	{
		// Only the value 1 counts as played; a missing key reads as 0.
		int hasPlayed = PlayerPrefs.GetInt (CHAPTER_KEY + chapter.ToString (), 0);
		if ( hasPlayed == 1 )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	#endregion

	public void StopAllTutorialChapters()
	{
		if ( this._currentChapter != null )
		{
			// SkipChapter raises ChapterSkipped, which also clears _currentChapter and runs the
			// skip callback.
			this._currentChapter.SkipChapter();
			this._currentChapter = null;
		}
	}

	// FOR DEBUG ONLY - Only use to test out / debug tutorial chapters over and over
	#region Tutorial reset
	public void ResetTutorialProgress()
	{
		Debug.LogWarning("Resetting tutorial progress!");
		foreach (TutorialChapterInfo chapter in this.chapterList)
		{
			// Keys are only deleted; PlayerPrefs.Save is not called here, unlike
			// SetChapterAsPlayed.
			PlayerPrefs.DeleteKey(CHAPTER_KEY + chapter.chapterType);
		}
	}
	
	public void ResetTutorialProgressForChapter(TutorialChapterType chapter)
	{
		foreach (TutorialChapterInfo chapterInfo in this.chapterList)
		{
			if ( chapterInfo.chapterType == chapter )
			{
				PlayerPrefs.DeleteKey(CHAPTER_KEY + chapterInfo.chapterType);
			}
		}
	}
	#endregion

	
}
