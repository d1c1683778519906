/*
 * Spawns tree resources in clusters inside scene zones, and chests on dry ground, on random timers
 * read from the current level's settings. InitializeAndStartSpawning finds the zone groups once
 * and sizes a RectangleSpawner to the smallest zone. It then stops running spawners, optionally
 * clears old trees and chests, and starts one timer coroutine per active group; chests start only
 * through StartSpawningChests. Each group's activeResources list caps spawning and answers
 * closest-resource searches. RemoveResource empties an entry from that list before the object
 * fades and is destroyed, and a game-ended message stops spawning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
    public GameObject resourcePrefab;
    public float clusterSpreadSizeX = 0.3f;
    public float clusterSpreadSizeZ = 0.2f;
    public float totalFieldHeight = 9f;

    /// <summary>
    /// These fields hold per-level values read in Awake: the seconds between spawn attempts, the
    /// cap on tracked trees per group, the trees per cluster and the harvest amount given to each
    /// new tree.
    /// </summary>
    float _spawnMinTime;
    float _spawnMaxTime;
    int _maxSpawnItems;
    int _spawnClusterSize;
    float _availableHarvestAmount;

    /// <summary>
    /// When true, removed trees fade for 0.5 s before being destroyed.
    /// </summary>
    bool _fadeOutResources = true;

    public ResourceSpawnZoneGroup[] spawnZoneGroups;

    public GameObject chestUnitPrefab;
    bool _spawnChests;

    /// <summary>
    /// These defaults are replaced in Awake by the level's chest settings.
    /// </summary>
    float _minChestSpawnTime = 5f;
    float _maxChestSpawnTime = 50f;
    int _maxNumberOfChests = 2;

    /// <summary>
    /// Weights per chest type, indexed by ChestType value and fed to RandomizeMachine in
    /// SpawnChest.
    /// </summary>
    int[] _chestSpawnChance;

    List<ChestUnit> _spawnedChests;

    /// <summary>
    /// Created once in InitializeAndStartSpawning. It supplies the cluster offsets, and its Width
    /// and Height narrow the area where a cluster centre can land.
    /// </summary>
    RectangleSpawner _clusterSpawner;

    bool _isSpawning;
    bool _isSpawningChests;

    /// <summary>
    /// Handles of the running spawn coroutines, the chest one included, so StopSpawning stops
    /// exactly these and leaves removal coroutines running.
    /// </summary>
    List<Coroutine> _spawnCoroutines = new List<Coroutine>();

    bool _initialized;

    static ResourceManager _current = null;

    public static ResourceManager Current
    {
        get { return _current; }
    }

    /// <summary>
    /// CRGameSettingsManager and AppManager instances must already exist, because every setting is
    /// looked up here by AppManager's current level; the values are not read again later.
    /// </summary>
    void Awake()
    {
        _current = this;

        _spawnMinTime = CRGameSettingsManager.Current.GetActiveGameSettings().GetResourcesMinSpawnTime(AppManager.Current.currentLevel);
        _spawnMaxTime = CRGameSettingsManager.Current.GetActiveGameSettings().GetResourcesMaxSpawnTime(AppManager.Current.currentLevel);
		_maxSpawnItems = CRGameSettingsManager.Current.GetActiveGameSettings().GetResourceMaxSpawnItems(AppManager.Current.currentLevel);
		_spawnClusterSize = CRGameSettingsManager.Current.GetActiveGameSettings().GetResourcesSpawnClusterSize(AppManager.Current.currentLevel);
		_availableHarvestAmount = CRGameSettingsManager.Current.GetActiveGameSettings().GetResourceAvailableHarvestAmount(AppManager.Current.currentLevel);

        _spawnedChests = new List<ChestUnit>();

        LevelSetting currentLevelSettings = CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelSettingForLevel(AppManager.Current.currentLevel);
        _minChestSpawnTime = currentLevelSettings.chestSpawnMinTime;
        _maxChestSpawnTime = currentLevelSettings.chestSpawnMaxTime;
        _maxNumberOfChests = currentLevelSettings.maxNumberOfChests;
        _chestSpawnChance = currentLevelSettings.GetChestSpawnChance();
    }

    void OnEnable()
    {
        Messenger.AddListener("NotifyGameEnded", OnNotifyGameEnded);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("NotifyGameEnded", OnNotifyGameEnded);
    }

    /// <summary>
    /// Can be called again to restart. Setup runs only once, but every call stops all spawners,
    /// chests included, and restarts only tree spawning, so chests need another StartSpawningChests
    /// call.
    /// </summary>
    public void InitializeAndStartSpawning(bool clearOldTrees, bool clearOldChests)
    {
        if (!_initialized)
        {
			// A scene object named "ResourceSpawnZoneGroups" carrying that component must exist,
			// or the lookups below throw.
			GameObject spawnZoneObj = GameObject.Find("ResourceSpawnZoneGroups");
			ResourceSpawnZoneGroups spawnZoneGroup = spawnZoneObj.GetComponent<ResourceSpawnZoneGroups>();
			this.spawnZoneGroups = spawnZoneGroup.spawnZoneGroups;
            // Width and height start at 0.4 and shrink to the smallest zone x and z sizes across
            // all groups; for example, zones of 1.0 by 0.3 and 0.35 by 2 give 0.35 by 0.3.
            float minResourceMargin = 0.2f;
            float spawnAreaWidth = 0.4f;
            float spawnAreaHeight = 0.4f;

            foreach (ResourceSpawnZoneGroup spawnZoneGroup2 in spawnZoneGroups)
            {
                // The lists are created here, and every method that reads activeResources depends
                // on this having run.
                spawnZoneGroup2.activeResources = new List<Resource>();

                foreach (BoxCollider zone in spawnZoneGroup2.spawnZones)
                {
                    if (zone.size.x < spawnAreaWidth)
                    {
                        spawnAreaWidth = zone.size.x;
                    }
                    if (zone.size.z < spawnAreaHeight)
                    {
                        spawnAreaHeight = zone.size.z;
                    }
                }
            }

            _clusterSpawner = new RectangleSpawner(minResourceMargin, spawnAreaWidth, spawnAreaHeight);
            _initialized = true;
        }
        

        // Stopping first resets _isSpawning, which StartSpawning checks, so a repeat call really
        // restarts the timers instead of being skipped.
        StopSpawning();

        if (clearOldChests)
        {
            ClearAllChests();
        }

        if (clearOldTrees)
        {
            ClearAllTrees();
        }

        StartSpawning();
    }

    void StopSpawning()
    {
        _isSpawning = false;
        _isSpawningChests = false;

        foreach (Coroutine spawnCoroutine in _spawnCoroutines)
        {
            StopCoroutine(spawnCoroutine);
        }
        _spawnCoroutines.Clear();
    }

    void StartSpawning()
    {
        // Groups that are inactive in the hierarchy at this moment get no coroutine, even if they
        // are enabled later.
        if (!_isSpawning)
        {
            _isSpawning = true;

            foreach (ResourceSpawnZoneGroup spawnZoneGroup in spawnZoneGroups)
            {
                if (spawnZoneGroup.gameObject.activeInHierarchy)
                {
                    _spawnCoroutines.Add(StartCoroutine(TryToSpawnResourceCR(spawnZoneGroup)));
                }
            }
        }
    }

    public void StartSpawningChests()
    {
        // The flag prevents a second chest coroutine until StopSpawning clears it.
        if (!_isSpawningChests)
        {
            _isSpawningChests = true;

            _spawnCoroutines.Add(StartCoroutine(SpawnChestsCR()));
        }
    }

    /// <summary>
    /// Removes every listed tree from the scene as well as from the lists.
    /// </summary>
    void ClearAllTrees()
    {
        foreach (ResourceSpawnZoneGroup spawnZoneGroup in spawnZoneGroups)
        {
            // Walks backward because RemoveResource deletes from this same list.
            for (int i = spawnZoneGroup.activeResources.Count - 1; i >= 0; i--)
            {
                RemoveResource(spawnZoneGroup.activeResources[i]);
            }
        }
    }

    void OnNotifyGameEnded()
    {
        StopSpawning();
    }

    public Resource FindClosestResource(Vector3 fromPosition, PlayerSide playerSideToCheck)
    {
        return FindClosestResource(fromPosition, null, playerSideToCheck);
    }

    /// <summary>
    /// Unlike FindClosestResource, this keeps consumed resources; only the player-side filter
    /// applies.
    /// </summary>
    public List<Resource> GetAllResources(PlayerSide playerSideToCheck)
    {
        List<Resource> allResources = new List<Resource>();
        foreach (ResourceSpawnZoneGroup spawnZoneGroup in spawnZoneGroups)
        {
            foreach (Resource resource in spawnZoneGroup.activeResources)
            {
                if (resource.CanPlayerSideUseResources(playerSideToCheck))
                {
                    allResources.Add(resource);
                }
            }
        }
        return allResources;
    }

    /// <summary>
    /// A null group searches all groups. It skips resources that are consumed or that the side
    /// can't use, and nothing at 1,000,000 units or farther is returned. The strict less-than keeps
    /// the first of equally close resources, and the result is null when nothing qualifies.
    /// </summary>
    public Resource FindClosestResource(Vector3 fromPosition, ResourceSpawnZoneGroup spawnZoneGroup, PlayerSide playerSideToCheck)
    {
        Resource closestResource = null;
        float closestDistance = 1000000f;

        if (spawnZoneGroup == null)
        {
            foreach (ResourceSpawnZoneGroup spawnZoneGroup2 in spawnZoneGroups)
            {
                foreach (Resource resource in spawnZoneGroup2.activeResources)
                {
                    if (resource.CanPlayerSideUseResources(playerSideToCheck))
                    {
                        float distance = Vector3.Distance(fromPosition, resource.transform.position);
                        if (!resource.IsConsumed && distance < closestDistance)
                        {
                            closestResource = resource;
                            closestDistance = distance;
                        }
                    }
                }
            }
        }
        else
        {
            foreach (Resource resource in spawnZoneGroup.activeResources)
            {
                if (resource.CanPlayerSideUseResources(playerSideToCheck))
                {
                    float distance = Vector3.Distance(fromPosition, resource.transform.position);
                    if (!resource.IsConsumed && distance < closestDistance)
                    {
                        closestResource = resource;
                        closestDistance = distance;
                    }
                }
            }
        }

        return closestResource;
    }

    /// <summary>
    /// Runs until stopped from outside. Each round waits a random time in [_spawnMinTime,
    /// _spawnMaxTime], then spawns a cluster only if the group is under its cap.
    /// </summary>
    IEnumerator TryToSpawnResourceCR(ResourceSpawnZoneGroup spawnZoneGroup)
    {
        while (true)
        {
            float nextSpawnTime = UnityEngine.Random.Range(_spawnMinTime, _spawnMaxTime);
            yield return new WaitForSeconds(nextSpawnTime);

            if (ShouldSpawnResource(spawnZoneGroup))
            {
                SpawnResource(spawnZoneGroup);
            }
        }
    }

    /// <summary>
    /// ClearAllChests relies on this removal from _spawnedChests.
    /// </summary>
    public void DestroyChest(ChestUnit chestUnit)
    {
        InstantiateUtility.Destroy(chestUnit.gameObject);
        _spawnedChests.Remove(chestUnit);
    }

    void ClearAllChests()
    {
        // Walks backward because DestroyChest removes from the list being walked.
        for (int i = _spawnedChests.Count - 1; i >= 0; i--)
        {
            DestroyChest(_spawnedChests[i]);
        }
        _spawnedChests.Clear();
    }

    IEnumerator SpawnChestsCR()
    {
        while (_isSpawningChests)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(_minChestSpawnTime, _maxChestSpawnTime));
            // A chest spawns only while fewer than _maxNumberOfChests are alive; a skipped round
            // simply waits again.
            if (_spawnedChests.Count < _maxNumberOfChests)
            {
                SpawnChest();
            }
        }
    }

    /// <summary>
    /// Counts every tracked tree, including trees that are not yet shown.
    /// </summary>
    bool ShouldSpawnResource(ResourceSpawnZoneGroup spawnZoneGroup)
    {
        if (spawnZoneGroup.activeResources.Count < _maxSpawnItems)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    void SpawnResource(ResourceSpawnZoneGroup spawnZoneGroup)
    {
        Vector3 clusterSpawnPosition = Vector3.zero;
        if (TryToGetRandomSpawnPosition(spawnZoneGroup, out clusterSpawnPosition))
        {
            // Offsets for the whole cluster are drawn once, and the indexing below assumes at
            // least _spawnClusterSize points come back.
            List<Vector2> clusterSpawnPoints = _clusterSpawner.CalculateSpawnPoints(_spawnClusterSize);

            for (int i=0; i<_spawnClusterSize; i++)
            {

                // The cap is checked again for each tree, so a cluster can be cut short: with a
                // cap of 10, 8 tracked trees and clusters of 4, only 2 spawn.
                if (!ShouldSpawnResource(spawnZoneGroup))
                {
                    break;
                }

                // The spawner points are 2D; their y becomes world z around the cluster centre.
                Vector3 spawnPosition = clusterSpawnPosition + new Vector3(clusterSpawnPoints[i].x, 0f, clusterSpawnPoints[i].y);

                // Integer Random.Range excludes the upper bound, so the stage is 0, 1 or 2 before
                // the cast to ResourceSize.
                int randomTreeStage = UnityEngine.Random.Range(0, 3);

                Resource newResource = InstantiateUtility.Instantiate<Resource>(resourcePrefab, true);

				bool useWinterTree = false;

				if(Levels.IsLevelWinter(AppManager.Current.currentLevel) || spawnZoneGroup.forceWinterTrees)
					useWinterTree = true;

                newResource.Initialize(_availableHarvestAmount, (ResourceSize)randomTreeStage, useWinterTree, spawnZoneGroup.availableFor);
                Transform resourceTransform = newResource.transform;
                resourceTransform.parent = transform;
                resourceTransform.position = spawnPosition;

                // Each tree appears 0.1 to 0.2 s later, but it is tracked at once so caps and
                // searches count it right away.
                InvokeUtility.RunActionDelayed(delegate
                {
                    newResource.Show();
                    newResource.UpdateDepthPosition();
                }, UnityEngine.Random.Range(0.1f, 0.2f), this);
                
                spawnZoneGroup.activeResources.Add(newResource);
            }
        }
    }

    void SpawnChest()
    {
        // The weights are rebuilt on each call; index i of _chestSpawnChance becomes ChestType i.
        RandomizeMachine randomizeMachine = new RandomizeMachine();
        for (int i = 0; i < _chestSpawnChance.Length; ++i)
        {
            randomizeMachine.AddRandomObject((ChestType)i, _chestSpawnChance[i]);
        }

        ChestType spawnChestType = (ChestType)randomizeMachine.GetRandomObject();

        bool isPositionOk = false;
        Vector3 chestPosition = Vector3.zero;

        // Up to 20 random points are tried, with x and z from -5 to 5 at height 1, and the first
        // one not on water wins. If all 20 fail, no chest spawns this round.
        int numberOfTries = 20;
        for (int i = 0; i < numberOfTries; ++i)
        {
            Vector3 tempPosition = new Vector3(UnityEngine.Random.Range(-5f, 5f), 1f, UnityEngine.Random.Range(-5f, 5f));
            if (!TileLevelLandscapeMetadata.Current.IsWaterAtWorldPosition(tempPosition.x, tempPosition.z, true))
            {
                chestPosition = tempPosition;
                isPositionOk = true;
                break;
            }
        }

        if (isPositionOk)
        {
            ChestUnit newChestUnit = InstantiateUtility.Instantiate<ChestUnit>(chestUnitPrefab, true);
            newChestUnit.InitializeChestUnit(spawnChestType, chestPosition);
            _spawnedChests.Add(newChestUnit);
        }
    }

    public void DestroyAllResources()
    {
        foreach (ResourceSpawnZoneGroup spawnZoneGroup in spawnZoneGroups)
        {
            for (int i = spawnZoneGroup.activeResources.Count - 1; i >= 0; i--)
            {
                RemoveResource(spawnZoneGroup.activeResources[i]);
            }
        }
        ClearAllChests();
    }

    public void RemoveResource(Resource resourceToRemove)
    {
        RemoveResource(resourceToRemove, 0f);
    }

    /// <summary>
    /// The tree leaves every group's list at once, so it stops counting toward caps and searches.
    /// The object itself goes only after destroyDelay seconds plus any fade.
    /// </summary>
    public void RemoveResource(Resource resourceToRemove, float destroyDelay)
    {
        foreach (ResourceSpawnZoneGroup spawnZoneGroup in spawnZoneGroups)
        {
            spawnZoneGroup.activeResources.Remove(resourceToRemove);
        }

        // Started with a plain StartCoroutine and not added to _spawnCoroutines, so StopSpawning
        // doesn't cancel pending removals.
        StartCoroutine(DestroyResourceDelayed(resourceToRemove, destroyDelay));
    }

    IEnumerator DestroyResourceDelayed(Resource resource, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (_fadeOutResources)
        {
            float fadeOutTime = 0.5f;

            FadeSpriteUtility.FadeOutIncludeChildren(resource.gameObject, fadeOutTime, delegate
            {
                DestroyResource(resource);
            });
        }
        else
        {
            DestroyResource(resource);
        }
    }

    void DestroyResource(Resource resource)
    {
        InstantiateUtility.Destroy(resource.gameObject);
    }

    /// <summary>
    /// Picks a random zone of the group, then a random centre within the zone's x and z size minus
    /// the cluster spawner's Width and Height, with y set to 0. For example, a zone 2 wide with a
    /// spawner 0.4 wide gives x offsets in [-0.8, 0.8].
    /// </summary>
    bool TryToGetRandomSpawnPosition(ResourceSpawnZoneGroup spawnZoneGroup, out Vector3 spawnPosition)
    {
        spawnPosition = spawnZoneGroup.transform.position;

        int numberOfTries = 30;

        for (int i = 0; i < numberOfTries; i++)
        {
            BoxCollider randomZone = spawnZoneGroup.spawnZones[UnityEngine.Random.Range(0, spawnZoneGroup.spawnZones.Length)];

            float spawnAreaWidth = randomZone.size.x;
            float spawnAreaHeight = randomZone.size.z;

            float minResourceMargin = 0f;

            spawnAreaWidth -= _clusterSpawner.Width;
            spawnAreaHeight -= _clusterSpawner.Height;

            spawnPosition = randomZone.transform.position;
            spawnPosition.x += UnityEngine.Random.Range(-spawnAreaWidth * 0.5f, spawnAreaWidth * 0.5f);
            spawnPosition.y = 0f;
            spawnPosition.z += UnityEngine.Random.Range(-spawnAreaHeight * 0.5f, spawnAreaHeight * 0.5f);

            if (minResourceMargin <= 0f || spawnZoneGroup.activeResources.Count == 0)
            {
                return true;
            }

            Resource closeResource = FindClosestResource(spawnPosition, spawnZoneGroup, PlayerSide.Both);
            if (closeResource != null)
            {
                float distance = Vector3.Distance(closeResource.GetPosition(), spawnPosition);
                if (distance > minResourceMargin)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Stops every coroutine here, pending removals included, and empties the lists without
    /// destroying anything itself; trees are parented to this object, so they go with it.
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();

        foreach (ResourceSpawnZoneGroup spawnZoneGroup in spawnZoneGroups)
        {
            spawnZoneGroup.activeResources.Clear();
        }

        _current = null;
    }
}
