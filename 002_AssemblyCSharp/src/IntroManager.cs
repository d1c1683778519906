/*
 * Plays the intro slideshow chapter once and then loads the menu scene. If the chapter was shown
 * before, it is unloaded and the menu loads at once. Otherwise this subscribes to the slideshow
 * events and loads the menu when the chapter finishes.
 */
using UnityEngine;

public class IntroManager : MonoBehaviour {

	public SlideshowChapters introChapterKey;
	public string menuSceneName;

	// Use this for initialization
	void Start () {
		if (SlideshowChapterManager.Current.HaveShownChapter(introChapterKey.ToString()))
		{
			SlideshowChapterManager.Current.UnloadChapter(introChapterKey.ToString());
			LoadMenuScene();
		}
		else
		{
			
			SlideshowChapterManager.Current.ActiveSlideshowFinished += OnActiveSlideshowFinished;
			SlideshowChapterManager.Current.ActiveSlideshowSlideStarted += OnActiveSlideshowSlideStarted;
			SlideshowChapterManager.Current.ActiveSlideshowSlideSkipped += OnActiveSlideshowSlideSkipped;
			SlideshowChapterManager.Current.ActiveSlideshowSlideFinished += OnActiveSlideshowSlideFinished;
	
			SlideshowChapterManager.Current.PlayChapter(introChapterKey.ToString(), false, true, true, null);
		}
		
	}
	
	void OnActiveSlideshowSlideStarted()
	{
		
	}
	
	void OnActiveSlideshowSlideSkipped()
	{
		
	}
	
	void OnActiveSlideshowSlideFinished()
	{
	}
	
	void OnActiveSlideshowFinished(string chapterKey)
	{
		LoadMenuScene();
	}

	void LoadMenuScene()
	{
		Application.LoadLevel(menuSceneName);
	}
	
	/// <summary>
	/// Removes all four handlers so the manager keeps no reference to this destroyed object; the
	/// null check covers the manager being gone first.
	/// </summary>
	void OnDestroy()
	{
		if (SlideshowChapterManager.Current != null)
		{
			SlideshowChapterManager.Current.ActiveSlideshowFinished -= OnActiveSlideshowFinished;
			SlideshowChapterManager.Current.ActiveSlideshowSlideStarted -= OnActiveSlideshowSlideStarted;
			SlideshowChapterManager.Current.ActiveSlideshowSlideSkipped -= OnActiveSlideshowSlideSkipped;
			SlideshowChapterManager.Current.ActiveSlideshowSlideFinished -= OnActiveSlideshowSlideFinished;
			
		}
	}
}
