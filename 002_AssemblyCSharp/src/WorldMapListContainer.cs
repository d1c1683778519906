/*
 * Builds and manages the level banners placed on a two-part world map, plus one ambient particle
 * system for each part. Placeholders set up in the scene give each banner its level and position.
 * On the first Initialize real banners replace the placeholders, and later calls only recreate
 * particle systems destroyed by StopAllAnimationsAndParticleSystem. The bulk operations all go
 * through GetAllLevelBanners, which merges both parts into one list ordered by level.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pairs a level with a marker transform. Only the marker's parent and local position are used, and
/// the marker is destroyed once its banner exists.
/// </summary>
[System.Serializable]
public class WorldMapLevelBannerPlaceholder
{
    public Level level;
    public Transform placeholderPosition;
}

public class WorldMapListContainer : MonoBehaviour
{
    public List<WorldMapLevelBannerPlaceholder> worldMapPart1BannerPlaceholders ;
    public List<WorldMapLevelBannerPlaceholder> worldMapPart2BannerPlaceholders ;

    public Transform winterMap;
    public Transform grassMap;

    public GameObject winterParticleSystemPrefab;
    public GameObject grassParticleSystemPrefab;

    private ParticleSystem _winterParticleSystem;
    private ParticleSystem _grassParticleSystem;

    public GameObject levelBannerPrefab;

    /// <summary>
    /// Created on the first Initialize. Until then, GetAllLevelBanners and every method that uses
    /// it would pass null to AddRange and throw.
    /// </summary>
    private List<LevelBanner> _worldMapPart1Levels;
    private List<LevelBanner> _worldMapPart2Levels;

    private bool _initialized = false;

    public void Initialize()
    {
        // Only the first call builds the banners; the placeholders are destroyed and cleared during
        // it, so a second build would find none.
        if (!_initialized)
        {
            _initialized = true;

            // build banners
            _worldMapPart1Levels = new List<LevelBanner>();
            _worldMapPart2Levels = new List<LevelBanner>();

            InstantiateLevelBanners(worldMapPart1BannerPlaceholders, _worldMapPart1Levels);
            InstantiateLevelBanners(worldMapPart2BannerPlaceholders, _worldMapPart2Levels);
        }

        // start particle systems (again after StopAllAnimationsAndParticleSystem destroyed them)
        if (winterParticleSystemPrefab != null && _winterParticleSystem == null)
        {
            _winterParticleSystem = InstantiateUtility.Instantiate<ParticleSystem>(winterParticleSystemPrefab, false);
            _winterParticleSystem.transform.parent = winterMap;
            // Each system is parented to its own map with a fixed local offset, so it follows that
            // map's transform.
            _winterParticleSystem.transform.localPosition = new Vector3(0,0,-1);
            _winterParticleSystem.transform.localRotation = Quaternion.identity;
        }
        
        if (grassParticleSystemPrefab != null && _grassParticleSystem == null)
        {
            _grassParticleSystem = InstantiateUtility.Instantiate<ParticleSystem>(grassParticleSystemPrefab, false);
            _grassParticleSystem.transform.parent = grassMap;
            _grassParticleSystem.transform.localPosition = new Vector3(1,0,-1);
            _grassParticleSystem.transform.localRotation = Quaternion.identity;
        }
    }

    public void HideAllBannersAndDots()
    {
        foreach (LevelBanner levelBanner in GetAllLevelBanners())
        {
            levelBanner.HideBannerAndDot();
        }
    }

    public void StopAllAnimationsAndParticleSystem()
    {
        foreach (LevelBanner levelBanner in GetAllLevelBanners())
        {
            levelBanner.StopAllAnimationsAndParticleSystem();
        }
        
        // The particle systems are destroyed, not only stopped; the next Initialize recreates them.
        CleanUpParticleSystems();
    }

    public void EnableBannerControls(bool enable)
    {
        foreach (LevelBanner levelBanner in GetAllLevelBanners())
        {
            // Locking is the inverse of enabling: EnableBannerControls(false) sets ControlsLocked
            // on every banner.
            levelBanner.ControlsLocked = !enable;
        }
    }

    /// <summary>
    /// Stop and Clear remove the live particles before the object is destroyed. Each field is set
    /// to null so that Initialize's null check creates a new system.
    /// </summary>
    private void CleanUpParticleSystems()
    {
        if (_winterParticleSystem != null)
        {
            _winterParticleSystem.Stop();
            _winterParticleSystem.Clear();
            InstantiateUtility.Destroy(_winterParticleSystem.gameObject);
            _winterParticleSystem = null;
        }

        if (_grassParticleSystem != null)
        {
            _grassParticleSystem.Stop();
            _grassParticleSystem.Clear();
            InstantiateUtility.Destroy(_grassParticleSystem.gameObject);
            _grassParticleSystem = null;
        }
    }

    /// <summary>
    /// Each new banner takes its placeholder's parent and local position, so it appears where the
    /// placeholder was, in the same space. Its object name is LevelBanner_ followed by the level's
    /// string form.
    /// </summary>
    private void InstantiateLevelBanners(List<WorldMapLevelBannerPlaceholder> sourceBannerPlaceholders, List<LevelBanner> targetBanners)
    {
        // instantiate new banners
        foreach (WorldMapLevelBannerPlaceholder levelBannerPlaceholder in sourceBannerPlaceholders)
        {
            LevelBanner newLevelBanner = InstantiateUtility.Instantiate<LevelBanner>(levelBannerPrefab, true);
            newLevelBanner.transform.parent = levelBannerPlaceholder.placeholderPosition.parent;
            newLevelBanner.transform.localRotation = Quaternion.identity;
            newLevelBanner.transform.localPosition = levelBannerPlaceholder.placeholderPosition.localPosition;

            newLevelBanner.level = levelBannerPlaceholder.level;
            newLevelBanner.gameObject.name = "LevelBanner_" + newLevelBanner.level;

            targetBanners.Add(newLevelBanner);
        }

        // clean up placeholder objects
        for (int i = sourceBannerPlaceholders.Count - 1; i >= 0; i--)
        {
            WorldMapLevelBannerPlaceholder levelBannerPlaceholder = sourceBannerPlaceholders[i];
            Destroy(levelBannerPlaceholder.placeholderPosition.gameObject);
        }

        // Clearing leaves the placeholder list empty at run time.
        sourceBannerPlaceholders.Clear();
    }

    /// <summary>
    /// Returns a new list on each call, so callers can keep it or reorder it without changing the
    /// stored lists. Sorting by level merges the two parts into one order, whichever part each
    /// banner came from.
    /// </summary>
    public List<LevelBanner> GetAllLevelBanners()
    {
        List<LevelBanner> allLevelBanners = new List<LevelBanner>();
        allLevelBanners.AddRange(_worldMapPart1Levels);
        allLevelBanners.AddRange(_worldMapPart2Levels);

        allLevelBanners.Sort(delegate(LevelBanner banner1, LevelBanner banner2)
                             { return banner1.level.CompareTo(banner2.level); });

        return allLevelBanners;
    }
}
