using System;
using System.Runtime.CompilerServices;

[Serializable]
public class StoryLock {
	public Level levelThatLocksChapter;
	
	public SlideshowChapters chapter = SlideshowChapters.None;
}

[Serializable]
public class StoryShows {
	public Level showOnLevel;
	
	public SlideshowChapters chapter = SlideshowChapters.None;
}

[Serializable]
public class StorySettings {
	

	public StoryLock [] storyLocks;
	
	public StoryShows [] storyShows;
	
	/// <summary>
	/// Level.None when the chapter has no show entry.
	/// </summary>
	public Level LevelToShowChapterOn (SlideshowChapters chapter)
	{
		foreach(StoryShows showSetting in storyShows)
		{
			if(showSetting.chapter == chapter)
			{
				return showSetting.showOnLevel;
			}
		}
		
		return Level.None;
	}
	
	/*
	 * Returns true if a Storyline Unlocking level has been completed
	 * Is chapter 1 intro special case:  Requires level 1 to be beaten and level 1 to have been started once
	 * 
	 */
	public bool IsSlideshowChapterUnlocked(SlideshowChapters chapter)
	{
		// A chapter with no lock entry checks whether Level.None has been beaten.
		Level levelThatUnlocks = Level.None;
		foreach(StoryLock setting in storyLocks)
		{
			if(setting.chapter == chapter)
			{
				levelThatUnlocks = setting.levelThatLocksChapter;
				break;
			}
		}
		
		bool chapterIsUnlocked = AppManager.Current.currentPlayerProfile.GetIfLevelHasBeenBeaten(levelThatUnlocks);
		
		if(chapterIsUnlocked && chapter == SlideshowChapters.Chapter1Intro)
		{
			/*
			 * Chapter 1 intro is a special case...It is unlocked by default since level 1 is unlocked, however chapter 1 intro can only
			 * be played once you have actually loaded into level 1 once
			 */
			
			chapterIsUnlocked = AppManager.Current.HaveStartedFirstLevelOnceInSingleplayer();
		}
		
		return chapterIsUnlocked;
	}
}


[Serializable]
public class ChallengeModeSetting {
	public ChallengeMode challengeMode;
	public string formatedName;
	public string description;
}

[Serializable]
public class TutorialShowSetting {
	public TutorialChapterType chapter;
	
	public Level level;
}

[Serializable]
public class CRGameOfflineSettings
{	
	
	public StorySettings storySettings;
	
	public TutorialShowSetting [] tutorialShowSettings;
	
	public UnitType [] unitSortOrder;

	public ChallengeModeSetting [] challengeModeSettings;
	
	public bool useBloodEffects = false;
	
	/// <summary>
	/// Unlisted types sort after listed ones at index 100, which assumes fewer than 100 entries.
	/// </summary>
	public int GetUnitSortIndex (UnitType unitType)
	{
		for(int i = 0; i < unitSortOrder.Length; i ++)
		{
			if(unitSortOrder[i] == unitType)
			{
				return i;
			}
		}
		return 100;
	}
	
	public ChallengeModeSetting GetChallengeModeSetting(ChallengeMode challengeMode)
	{
		foreach(ChallengeModeSetting challengeModeSetting in challengeModeSettings)
		{
			if(challengeModeSetting.challengeMode == challengeMode)
			{
				return challengeModeSetting;
			}
		}
		return null;
	}	
	
	/// <summary>
	/// TutorialChapterType.None means no tutorial for this level.
	/// </summary>
	public TutorialChapterType TutorialChapterToPlay (Level level)
	{
		foreach(TutorialShowSetting tutorialSetting in tutorialShowSettings)
		{
			if(tutorialSetting.level == level)
			{
				return tutorialSetting.chapter;
			}
		}
		
		return TutorialChapterType.None;
	}
}
