/*
 * Holds per-unit-type spawn sounds, split into orc and human sets with normal and heroic variants,
 * and plays a random one when a unit spawns. The static Current points to the most recently
 * awakened instance until it is destroyed. Awake resolves inherited load options and unloads every
 * clip, then listens for scene loads: scenes whose name contains Level get their clips loaded, and
 * other scenes unload them again. Red players use the orc sets and Blue players the human sets.
 */
using UnityEngine;

[System.Serializable]
public class UnitSpawnCategory
{
	/// <summary>
	/// Key matched by PlayRandomUnitSpawnSound; only the first category with a given type is used.
	/// </summary>
	public UnitType unitType;
	
	/// <summary>
	/// Lets heroic spawns also draw from the normal sounds, in one shared random pick.
	/// </summary>
	public bool permitHeroicToUseNormalSpawnSounds;
	
	public SoundFile[] orcSpawnSounds;
	public SoundFile[] orcHeroicSpawnSounds;	
	public SoundFile[] humanSpawnSounds;
	public SoundFile[] humanHeroicSpawnSounds;	
}

public class CastleRaidSoundManager : MonoBehaviour 
{	
	protected static CastleRaidSoundManager _current = null;
	public static CastleRaidSoundManager Current
	{
		get { return _current; }
	}
	
	/// <summary>
	/// Load option given to every sound file whose own option is Inherit.
	/// </summary>
	public SceneTypes loadSoundsForSceneInheritedOption;	
	
	public UnitSpawnCategory[] unitSpawnCategories;
		
	void Awake()
	{
		_current = this;
		
		//Set the base option for the files, otherwise it will try to load them because it thinks loadSoundForScene is Never
		SetInheritedOptionsOnSoundFiles();
		
		//To prep for dynamic loading, also clear files so that automatic preload will not happen.
		ClearAllSoundFilesToPrepForDynamicLoad();
		
		// MelneVelManager.Current must already exist when this Awake runs, or subscribing throws.
		MelneVelManager.Current.SceneLoaded += OnSceneLoaded;
	}
	
	void OnDestroy()
	{		
		if (MelneVelManager.Current != null)
		{
			MelneVelManager.Current.SceneLoaded -= OnSceneLoaded;
		}
		_current = null;
	}
	
	/// <summary>
	/// Unloads the Level clips of all four arrays in every category; runs on Awake and on entering
	/// any scene without Level in its name.
	/// </summary>
	public void ClearAllSoundFilesToPrepForDynamicLoad()
	{
		foreach (UnitSpawnCategory unitSpawnCategory in unitSpawnCategories)
		{			
			SoundManager.UnloadAudioClipsForSoundFiles(
					SceneTypes.Level,
					unitSpawnCategory.orcSpawnSounds,
					true
				);
			SoundManager.UnloadAudioClipsForSoundFiles(
					SceneTypes.Level,
					unitSpawnCategory.orcHeroicSpawnSounds,
					true
				);
			SoundManager.UnloadAudioClipsForSoundFiles(
					SceneTypes.Level,
					unitSpawnCategory.humanSpawnSounds,
					true
				);
			SoundManager.UnloadAudioClipsForSoundFiles(
					SceneTypes.Level,
					unitSpawnCategory.humanHeroicSpawnSounds,
					true
				);
		}
	}
	
	void SetInheritedOptionsOnSoundFiles()
	{		
		foreach (UnitSpawnCategory unitSpawnCategory in unitSpawnCategories)
		{
			foreach (SoundFile soundFile in unitSpawnCategory.orcSpawnSounds)
			{
				// Only Inherit is replaced; files with any other option keep theirs.
				if (soundFile.loadSoundForScene == SceneTypes.Inherit)
					soundFile.loadSoundForScene = loadSoundsForSceneInheritedOption;
			}
			
			foreach (SoundFile soundFile in unitSpawnCategory.orcHeroicSpawnSounds)
			{
				if (soundFile.loadSoundForScene == SceneTypes.Inherit)
					soundFile.loadSoundForScene = loadSoundsForSceneInheritedOption;
			}
			
			foreach (SoundFile soundFile in unitSpawnCategory.humanSpawnSounds)
			{
				if (soundFile.loadSoundForScene == SceneTypes.Inherit)
					soundFile.loadSoundForScene = loadSoundsForSceneInheritedOption;
			}
			
			foreach (SoundFile soundFile in unitSpawnCategory.humanHeroicSpawnSounds)
			{
				if (soundFile.loadSoundForScene == SceneTypes.Inherit)
					soundFile.loadSoundForScene = loadSoundsForSceneInheritedOption;
			}
		}
	}
	
	public void OnSceneLoaded(string sceneLoaded)
	{		
		// Case-sensitive substring test, so any scene name containing Level counts.
		if (sceneLoaded.Contains("Level"))
		{
			foreach (UnitSpawnCategory unitSpawnCategory in unitSpawnCategories)
			{
				SoundManager.Current.LoadUnloadedAudioClipsForSoundFiles(
					SceneTypes.Level,
					unitSpawnCategory.orcSpawnSounds,
					false
				);
				SoundManager.Current.LoadUnloadedAudioClipsForSoundFiles(
						SceneTypes.Level,
						unitSpawnCategory.orcHeroicSpawnSounds,
						false
					);
				SoundManager.Current.LoadUnloadedAudioClipsForSoundFiles(
						SceneTypes.Level,
						unitSpawnCategory.humanSpawnSounds,
						false
					);
				SoundManager.Current.LoadUnloadedAudioClipsForSoundFiles(
						SceneTypes.Level,
						unitSpawnCategory.humanHeroicSpawnSounds,
						false
					);
			}
		}
		else
		{
			//Make sure that unneeded audioclips are deallocated
			ClearAllSoundFilesToPrepForDynamicLoad();
		}
	}
	
	public void PlayRandomUnitSpawnSound(UnitType unitType, PlayerColor playerColor, bool isHeroic)
	{
		// With sound disabled nothing is chosen or played.
		if (SoundManager.Current.IsSoundEnabled)
		{			
			foreach (UnitSpawnCategory unitSpawnCategory in unitSpawnCategories)
			{
				if (unitSpawnCategory.unitType == unitType)
				{
					// Colours other than Red and Blue match the category but play nothing.
					if (playerColor == PlayerColor.Red)
						PlaySoundFileForUnitCategory(unitSpawnCategory.orcSpawnSounds, 
							unitSpawnCategory.orcHeroicSpawnSounds, 
							isHeroic, 
							unitSpawnCategory.permitHeroicToUseNormalSpawnSounds);
					else if (playerColor == PlayerColor.Blue)
						PlaySoundFileForUnitCategory(unitSpawnCategory.humanSpawnSounds, 
							unitSpawnCategory.humanHeroicSpawnSounds, 
							isHeroic, 
							unitSpawnCategory.permitHeroicToUseNormalSpawnSounds);

					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Picks uniformly over the allowed pool; an empty pool plays nothing.
	/// </summary>
	void PlaySoundFileForUnitCategory(SoundFile[] spawnSounds, SoundFile[] heroicSpawnSounds, bool isHeroic, bool permitHeroicToUseNormalSpawnSounds)
	{
		if (isHeroic)
		{
			//Use basic spawn sounds too
			if (permitHeroicToUseNormalSpawnSounds)
			{
				// Example: 3 normal and 2 heroic sounds give a pick in 0..4, since the integer
				// Range excludes its max; 0 to 2 play normal sounds, and 3 and 4 play heroic
				// entries 0 and 1.
				int totalSoundsToConsider = spawnSounds.Length + heroicSpawnSounds.Length;
				int soundChoice = Random.Range(0, totalSoundsToConsider);
				
				if (soundChoice < spawnSounds.Length)
				{
					SoundManager.Current.PlaySoundFile(spawnSounds[soundChoice]);
				}
				else if (heroicSpawnSounds.Length > 0)
				{
					int adjustedHeroicSoundChoiceValue = soundChoice - spawnSounds.Length;
					SoundManager.Current.PlaySoundFile(heroicSpawnSounds[adjustedHeroicSoundChoiceValue]);
				}
			}
			else
			{
				if (heroicSpawnSounds.Length > 0)
				{
					int soundChoice = Random.Range(0, heroicSpawnSounds.Length);
					SoundManager.Current.PlaySoundFile(heroicSpawnSounds[soundChoice]);					
				}
			}
		}
		else if (spawnSounds.Length > 0)
		{
			int soundChoice = Random.Range(0, spawnSounds.Length);
			SoundManager.Current.PlaySoundFile(spawnSounds[soundChoice]);									
		}
	}
}
