/*
 * Keeps one persistent manager that picks a device profile, either the simulated one or the
 * closest match to the real screen's aspect ratio and size. From that profile it derives the
 * world-unit screen height and the sprite resolution, and it routes startup and reloads through an
 * Init scene. Awake claims the static singleton, caches the virtual screen types and computes the
 * device settings; Start then loads a pending reload target or the default scene. The static
 * getters read the live instance while playing and otherwise fall back to fixed defaults. The
 * texture methods build Resources paths from the current sprite resolution, assign textures to
 * materials and record them in _loadedTextures so the unload methods can release them later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MelneVelManager : MonoBehaviour
{
    /// <summary>
    /// Raised only through OnSceneLoaded; nothing in this class calls that method, so the event
    /// fires only when other code calls it.
    /// </summary>
    public event Action<string> SceneLoaded;
    /// <summary>
    /// Holds the first instance that ran Awake. Later instances leave it alone and skip all setup,
    /// and only the holder clears it again in OnDestroy.
    /// </summary>
    private static MelneVelManager _current;
    public static MelneVelManager Current
    {
        get { return _current; }
    }
    /// <summary>
    /// Set to true by ChangeScene just before it loads a scene, and never reset to false here.
    /// </summary>
    public static bool initialized;
    public bool releaseBuild;
    /// <summary>
    /// When true, UpdateDeviceSettings takes simulatedDevice instead of measuring the screen, and
    /// ShouldLoadSpriteAtlas accepts every atlas whatever its scene filter.
    /// </summary>
    public bool useSimulatedDevice = true;
    public DeviceType simulatedDevice = DeviceType.iPadMediumRes;
    public GameOrientation screenOrientation;
    /// <summary>
    /// Base height in world units for the iPhone virtual height. UpdateDeviceSettings scales it by
    /// the chosen virtual height over the iPhone's, so landscape iPad gives 10 * 768 / 640 = 12.
    /// </summary>
    public float screenHeightInUnitsForiPhone = 10.0f;
    /// <summary>
    /// Loaded by Start only when it is non-empty, changeToDefaultSceneOnStart is true and no reload
    /// target is pending in loadedFromScene.
    /// </summary>
    public string defaultScene = "GamePlay";
    public bool changeToDefaultSceneOnStart = true;
    public bool runIn60Fps = true;

    // release build options
    public UnityEngine.Object spriteAtlasMaterialFolder;
    public UnityEngine.Object fontAtlasMaterialFolder;
    /// <summary>
    /// Entries read by _DEPRECATED_LoadSpriteAtlases; each supplies a material, a texture subfolder
    /// and an optional scene filter.
    /// </summary>
    private SpriteAtlasResolutionBinder[] spriteAtlasesAndTextures;
    /// <summary>
    /// Overrides the size-based choice between the two monitor variants in
    /// CalculateCurrentClosestDeviceType.
    /// </summary>
    public WidescreenMonitorSupport widescreenMonitorSupport;

    /// <summary>
    /// Materials whose mainTexture was set by DynamicallyLoadTextureForMaterial. Only key
    /// membership matters and the value is always true; the check also stops a second load, which
    /// would make Add throw on the duplicate key.
    /// </summary>
    public Dictionary<Material, bool> _loadedTextures = new Dictionary<Material, bool>();
    /// <summary>
    /// Static so it survives loading the Init scene; an empty string means no reload is pending.
    /// </summary>
    public static string loadedFromScene = string.Empty;

    /// <summary>
    /// When true the object is not kept across loads, so the next level load destroys it and
    /// OnDestroy clears the singleton.
    /// </summary>
    public bool onlyLiveInThisScene = false;

    /// <summary>
    /// These initial values only hold until Awake calls UpdateDeviceSettings, which overwrites all
    /// four of the device, resolution, height and orientation fields.
    /// </summary>
    private DeviceType _currentDeviceType = DeviceType.iPadHighRes;    
    private SpriteResolution _currentSpriteResolution = SpriteResolution.Medium;
    private float _currentScreenHeightInUnits = 10.0f;
    private VirtualScreenType[] _allVirtualScreenTypes;
    private GameOrientation _currentGameOrientation;

    /// <summary>
    /// True from ReloadSceneTogetherWithInitScene until ChangeScene starts the next load.
    /// </summary>
    private static bool _isChangingScene;

    /// <summary>
    /// Start is not guarded by the singleton check. Every instance, including a duplicate placed in
    /// a reloaded Init scene, therefore runs ChangeScene, while only the first one computes device
    /// settings.
    /// </summary>
    void Awake()
    {
        if (_current == null)
        {
            _current = this;
            // The enum values are cached for the loop in CalculateCurrentClosestDeviceType, so
            // this has to run before UpdateDeviceSettings.
            Array virtualScreenValues = Enum.GetValues(typeof(VirtualScreenType));
            _allVirtualScreenTypes = new VirtualScreenType[virtualScreenValues.Length];
            virtualScreenValues.CopyTo(_allVirtualScreenTypes, 0);

            if (runIn60Fps)
            {
                Application.targetFrameRate = 60;
            }

            if (!onlyLiveInThisScene)
            {
                DontDestroyOnLoad(gameObject);
            }

            // Runs after _current is set, because UpdateDeviceSettings reads the device type back
            // through the static getters.
            UpdateDeviceSettings();
        }
    }

    void Start()
    {
        ChangeScene();
    }

    public static void ReloadSceneTogetherWithInitScene()
    {
        ReloadSceneTogetherWithInitScene(Application.loadedLevelName);
    }

    /// <summary>
    /// Records the target in the static loadedFromScene and loads Init. The next ChangeScene, run
    /// from a manager's Start, then loads sceneName instead of defaultScene.
    /// </summary>
    public static void ReloadSceneTogetherWithInitScene(string sceneName)
    {
        _isChangingScene = true;
        loadedFromScene = sceneName;
        Application.LoadLevel("Init");
    }

    public void OnSceneLoaded(string scene)
    {
        if (SceneLoaded != null)
        {
            SceneLoaded(scene);
        }
    }

    private void ChangeScene()
    {
        // A pending reload target takes priority over defaultScene. The target is cleared once
        // used, so later Start calls do not load it again.
        if (loadedFromScene != string.Empty)
        {
            _isChangingScene = false;
            MelneVelManager.initialized = true;
            string sceneToLoad = loadedFromScene;
            loadedFromScene = string.Empty;
            Application.LoadLevel(sceneToLoad);
        }
        else if (defaultScene != string.Empty &&
            changeToDefaultSceneOnStart)
        {
            _isChangingScene = false;
            MelneVelManager.initialized = true;
            Application.LoadLevel(defaultScene);
        }
        else
        {

        }
    }

    void OnEnable()
    {
    }

    void OnDestroy()
    {
        // Only the holder clears the reference, so destroying a duplicate instance does not drop
        // the live singleton.
        if (_current == this)
        {
            _current = null;
        }
    }

    /// <summary>
    /// Adds a trailing slash to a non-empty folder, so "UI" becomes "UI/", while an empty folder
    /// stays empty and the path gets no extra slash.
    /// </summary>
    private string GetFormattedFolderName(string folderName)
    {
        string formattedFolderName = folderName;
        if (formattedFolderName != string.Empty)
        {
            formattedFolderName += "/";
        }

        return formattedFolderName;
    }

    /// <summary>
    /// With a simulated device every atlas loads. Otherwise an atlas loads only if its scene filter
    /// is empty or equals the currently loaded level's name.
    /// </summary>
    private bool ShouldLoadSpriteAtlas(string loadForScene)
    {
        bool shouldLoadSpriteAtlas = false;

        if (useSimulatedDevice)
        {
            shouldLoadSpriteAtlas = true;
        }
        else
        {
            if (loadForScene == string.Empty)
            {
                shouldLoadSpriteAtlas = true;
            }
            else if (loadForScene == Application.loadedLevelName)
            {
                shouldLoadSpriteAtlas = true;
            }
        }

        return shouldLoadSpriteAtlas;
    }

    /// <summary>
    /// Linear search using Unity's == on materials; a null list protects nothing and returns false.
    /// </summary>
    private static bool ContainsMaterial(Material material,
        Material[] materialList)
    {
        if (materialList != null)
        {
            for (int i = 0; i < materialList.Length; i++)
            {
                if (materialList[i] == material)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Keys are gathered first and removed after the loop, because changing a dictionary during
    /// foreach throws. Protected materials keep both their texture and their entry and are only
    /// logged. With AlwaysUnload each texture is unloaded at once; with OnlyWhenUnused the
    /// references are cleared and UnloadUnusedAssets frees them after the collection; any other
    /// strategy only clears the references.
    /// </summary>
    public static void UnloadDynamicallyLoadedTextures(UnloadTexturesStrategy unloadTexturesStrategy, 
        Material[] doNotUnload, MonoBehaviour unloadedBy)
    {
        if (_current != null)
        {
            List<Material> entriesToRemove = new List<Material>();

            foreach (KeyValuePair<Material, bool> entry in _current._loadedTextures)
            {
                if (!ContainsMaterial(entry.Key, doNotUnload))
                {
                    if (unloadTexturesStrategy == UnloadTexturesStrategy.AlwaysUnload)
                    {
                        Resources.UnloadAsset(entry.Key.mainTexture);
                    }

                    // The reference is cleared under every strategy, so the material shows no
                    // texture until it is loaded again.
                    entry.Key.mainTexture = null;
                    entriesToRemove.Add(entry.Key);
                }
                else
                {
                    Debug.LogError("*** Will not unload texture: " + entry.Key.mainTexture);
                }
            }

            foreach (Material materialToRemove in entriesToRemove)
            {
                _current._loadedTextures.Remove(materialToRemove);
            }

            // Collected before UnloadUnusedAssets so the cleared texture references no longer keep
            // the assets alive.
            GC.Collect();

            if (unloadTexturesStrategy == UnloadTexturesStrategy.OnlyWhenUnused)
            {
                Resources.UnloadUnusedAssets();
            }
        }
        else
        {
            Debug.LogError("Najj! You tried to unload dynamically loaded textures before the MelneVel Manager had been created, " +
                "only do this when the game is running and after the App Manager has been initialized! /The MelneVel Manager");
        }
    }

    /// <summary>
    /// Plain membership test on _loadedTextures. It also returns false, with an error log, when no
    /// manager exists.
    /// </summary>
    public static bool IsTextureDynamicallyLoadedForMaterial(Material material)
    {
        if (_current != null)
        {
            if (_current._loadedTextures.ContainsKey(material))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            Debug.LogError("Argh! You tried to check if a texture was loaded for a material before the MelneVel Manager had been created, " +
                "only do this when the game is running and after the App Manager has been initialized! /The MelneVel Manager");
            return false;
        }
    }

    /// <summary>
    /// Unlike the bulk method, this always unloads the texture asset whatever the strategy. It
    /// returns silently with no manager and only logs for a material it does not track.
    /// </summary>
    public static void UnloadDynamicallyLoadedTextureForMaterial(Material material, MonoBehaviour unloadedBy)
    {
        if (_current == null)
        {
            return;
        }

        if (_current._loadedTextures.ContainsKey(material))
        {
            Resources.UnloadAsset(material.mainTexture);
            material.mainTexture = null;
            _current._loadedTextures.Remove(material);
        }
        else
        {
            Debug.LogError("You tried unloading the texture for a material (" + material.name + ") that is not known by the MelneVel Manager! " +
                "Did nothing. /The MelneVel Manager");
        }
    }

    /// <summary>
    /// Builds "Font Atlases/&lt;material name&gt;" plus a resolution suffix, so material "Title" at
    /// High loads "Font Atlases/Title@High". It needs no manager, since the resolution then falls
    /// back to Medium, and it yields null when no TextAsset exists at that path.
    /// </summary>
    public static TextAsset GetFontForMaterial(Material material)
    {
        SpriteResolution spriteResolution = GetUsedSpriteResolution();
        string path = string.Empty;
        string fonts = "Font Atlases";

        if (spriteResolution == SpriteResolution.Medium)
        {
            path = fonts + "/" + material.name + string.Empty;
        }
        else if (spriteResolution == SpriteResolution.High)
        {
            path = fonts + "/" + material.name + "@High";
        }
        else if (spriteResolution == SpriteResolution.Low)
        {
            path = fonts + "/" + material.name + "@Low";
        }

        TextAsset font = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        return font;
    }

    /// <summary>
    /// Materials already tracked are skipped, so a second call neither reloads nor hits a duplicate
    /// key. A null material passes this check only to be logged below.
    /// </summary>
    public static void DynamicallyLoadTextureForMaterial(Material material, 
        bool forSpriteText, MonoBehaviour loadedBy, SupportedSpriteResolutions supportedSpriteResolutions = 
        SupportedSpriteResolutions.All)
    {
        if (_current != null)
        {
            if (material == null || !_current._loadedTextures.ContainsKey(material))
            {
                SpriteResolution spriteResolution = GetUsedSpriteResolution();

                // MediumOnly and HighOnly force that resolution; All and any other value keep the
                // device's resolution, which may be Low.
                if (supportedSpriteResolutions == SupportedSpriteResolutions.MediumOnly)
                {
                    spriteResolution = SpriteResolution.Medium;
                }
                else if (supportedSpriteResolutions == SupportedSpriteResolutions.HighOnly)
                {
                    spriteResolution = SpriteResolution.High;
                }

                string path = string.Empty;
                // Always empty, so the path is "Sprite Atlases/<name>" or "Font Atlases/<name>"
                // with an optional "@High" or "@Low" suffix.
                string textureFolder = string.Empty;
                string spritesFolder = "Sprite Atlases";
                if (forSpriteText)
                {
                    spritesFolder = "Font Atlases";
                }

                if (material == null)
                {
                    Debug.LogError("Material is null: " + loadedBy.transform.parent.name + "/" + loadedBy.transform.name);
                }
                else
                {
                    if (spriteResolution == SpriteResolution.Medium)                    
                    {                 
                        path = spritesFolder + "/" + textureFolder + material.name;                    
                    }
                    else if (spriteResolution == SpriteResolution.High)
                    {
                        path = spritesFolder + "/" + textureFolder + material.name + "@High";
                    }
                    else if (spriteResolution == SpriteResolution.Low)
                    {
                        path = spritesFolder + "/" + textureFolder + material.name + "@Low";
                    }

                    Texture2D texture = Resources.Load(path, typeof(Texture2D)) as Texture2D;

                    // A missing texture is only logged and the material stays untracked, so a
                    // later call tries the load again.
                    if (texture == null)
                    {
                        Debug.LogError("Warning! The material " + material.name + " didn't have a texture with the path: " + path + ", make sure this texture exists!");
                    }
                    else
                    {
                        material.mainTexture = texture;
                        _current._loadedTextures.Add(material, true);
                    }
                }
            }
        }
        else
        {
            Debug.LogError("Argh! You tried to load a texture for material before the MelneVel Manager had been created, " +
                "only do this when the game is running and after the App Manager has been initialized! /The MelneVel Manager");
        }
    }

    /// <summary>
    /// Recursive walk up to the root. A root named "Canvas" gives "/Canvas", and its child "Button"
    /// gives "/Canvas/Button".
    /// </summary>
    private static string GetGameObjectPath(GameObject current)
    {
        if (current.transform.parent == null)
        {
            return "/" + current.name;
        }

        return GetGameObjectPath(current.transform.parent.gameObject) + "/" + current.name;
    }

    /// <summary>
    /// Uses the instance's own sprite resolution and clears mainTexture when a load fails. Textures
    /// set here are not added to _loadedTextures, so the unload methods do not release them.
    /// </summary>
    public void _DEPRECATED_LoadSpriteAtlases()
    {
        for (int i = 0; i < spriteAtlasesAndTextures.Length; i++)
        {
            if (spriteAtlasesAndTextures[i].spriteAtlasMaterial != null)
            {
                if (ShouldLoadSpriteAtlas(spriteAtlasesAndTextures[i].loadForScene))
                {
                    string texturePath = null;
                    string formattedTextureFolder = GetFormattedFolderName(spriteAtlasesAndTextures[i].textureFolder);

                    if (_currentSpriteResolution == SpriteResolution.Medium)
                    {   
                       texturePath = "Sprite Atlases/" + formattedTextureFolder + spriteAtlasesAndTextures[i].spriteAtlasMaterial.name;                       
                    }
                    else if (_currentSpriteResolution == SpriteResolution.High)
                    {
                        texturePath = "Sprite Atlases/" + formattedTextureFolder + spriteAtlasesAndTextures[i].spriteAtlasMaterial.name + "@High";
                    }
                    else if (_currentSpriteResolution == SpriteResolution.Low)
                    {
                        texturePath = "Sprite Atlases/" + formattedTextureFolder + spriteAtlasesAndTextures[i].spriteAtlasMaterial.name + "@Low";
                    }

                    Texture2D texture = Resources.Load(texturePath) as Texture2D;
                    if (texture != null)
                    {
                        spriteAtlasesAndTextures[i].spriteAtlasMaterial.mainTexture = texture;
                    }
                    else
                    {
                        spriteAtlasesAndTextures[i].spriteAtlasMaterial.mainTexture = null;
                        Debug.LogError("Warning! Could not load sprite atlas texture: " + texturePath);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Outside play mode it uses the fixed last-used defaults; in play mode it uses the manager's
    /// current values, or iPad medium landscape when no manager exists.
    /// </summary>
    public static float CalculateWorldUnitsPerPixel()
    {
        DeviceType deviceType = DeviceType.iPadMediumRes;
        GameOrientation gameOrientation = GameOrientation.Landscape;

        if (!(Application.isPlaying))
        {
            deviceType = GetLastUsedDeviceType();
            gameOrientation = GetLastUsedGameOrientation();
        }
        else if (_current != null)
        {
            deviceType = _current._currentDeviceType;
            gameOrientation = _current._currentGameOrientation;
        }

        return CalculateWorldUnitsPerPixel(GetVirtualScreenTypeForDeviceType(deviceType), gameOrientation);
    }

    /// <summary>
    /// The height in units comes from GetUsedScreenHeightInUnits whatever type is passed, so only
    /// the pixel height follows the arguments. Landscape iPad at 12 units gives 12 / 768 = 0.015625
    /// units per pixel.
    /// </summary>
    public static float CalculateWorldUnitsPerPixel(VirtualScreenType virtualScreenType, GameOrientation screenOrientation)
    {
        float unitsPerPixel = GetUsedScreenHeightInUnits() /
           GetVirtualScreenTypeHeight(virtualScreenType, screenOrientation);

        return unitsPerPixel;
    }

    /// <summary>
    /// This and the other GetLastUsed methods return constants, which the public getters use
    /// whenever the application is not playing.
    /// </summary>
    private static float GetLastUsedScreenHeightInUnits()
    {
        float screenHeightInUnits = 10.0f;
        return screenHeightInUnits;        
    }

    private static GameOrientation GetLastUsedGameOrientation()
    {
        GameOrientation gameOrientation = GameOrientation.Landscape;
        return gameOrientation;
    }

    private static SpriteResolution GetLastUsedSpriteResolution()
    {
        SpriteResolution spriteResolution = SpriteResolution.Medium;

        return spriteResolution;
    }

    public static bool IsLoaded
    {
        get { return _current != null; }
    }

    public static bool IsChangingScene
    {
        get { return _isChangingScene; }
    }

    private static DeviceType GetLastUsedDeviceType()
    {
        DeviceType deviceType = DeviceType.iPadMediumRes;
        return deviceType;
    }

    public static DeviceType GetUsedDeviceType()
    {
        if ( !(Application.isPlaying) )
        {
            return GetLastUsedDeviceType();
        }

        if (_current != null)
        {
            return _current._currentDeviceType;
        }
        else
        {
            return DeviceType.iPadMediumRes;
        }
    }

    public static float GetUsedScreenHeightInUnits()
    {
        if ( !(Application.isPlaying) )
        {
            return GetLastUsedScreenHeightInUnits();
        }

        if (_current != null)
        {
            return _current._currentScreenHeightInUnits;
        }
        else
        {
            return 10.0f;
        }
    }

    /// <summary>
    /// Reads the public screenOrientation directly rather than _currentGameOrientation, so a change
    /// to the field in the Inspector shows here at once.
    /// </summary>
    public static GameOrientation GetUsedGameOrientation()
    {
        if ( !(Application.isPlaying) )
        {
            return GetLastUsedGameOrientation();
        }

        if (_current != null)
        {
            return _current.screenOrientation;
        }
        else
        {
            return GameOrientation.Landscape;
        }
    }

    public static SpriteResolution GetUsedSpriteResolution()
    {
        if ( !(Application.isPlaying) )
        {
            return GetLastUsedSpriteResolution();
        }

        if (_current != null)
        {
            return _current._currentSpriteResolution;
        }
        else
        {
            return SpriteResolution.Medium;
        }
    }

    /// <summary>
    /// Heights in virtual pixels: landscape returns the short side and portrait the long side. The
    /// default branch covers Unknown with the iPad values.
    /// </summary>
    public static float GetVirtualScreenTypeHeight(VirtualScreenType virtualScreenType, GameOrientation screenOrientation)
    {
        if (screenOrientation == GameOrientation.Landscape)
        {
            switch (virtualScreenType)
            {
                case VirtualScreenType.iPad:
                    return 768.0f;
                case VirtualScreenType.iPhone:
                    return 640.0f;
                case VirtualScreenType.Widescreen:
                    return 640.0f;
                case VirtualScreenType.WidescreenMonitor:
                    return 710.0f;
                case VirtualScreenType.SmallWidescreenMonitor:
                    return 640.0f;
                default:
                    return 768.0f;
            }
        }
        else
        {
            switch (virtualScreenType)
            {
                case VirtualScreenType.iPad:
                    return 1024.0f;
                case VirtualScreenType.iPhone:
                    return 960.0f;
                case VirtualScreenType.Widescreen:
                    return 1136.0f;
                case VirtualScreenType.WidescreenMonitor:
                    return 1136.0f;
                case VirtualScreenType.SmallWidescreenMonitor:
                    return 1024.0f;
                default:
                    return 1024.0f;
            }
        }
    }

    public static VirtualScreenType GetUsedVirtualScreenType()
    {
        return GetVirtualScreenTypeForDeviceType(GetUsedDeviceType());
    }

    public static VirtualScreenType GetVirtualScreenTypeForDeviceType(DeviceType deviceType)
    {
        switch (deviceType)
        {
            case DeviceType.iPadMediumRes:
            case DeviceType.iPadHighRes:
                return VirtualScreenType.iPad;

            case DeviceType.iPhoneMediumRes:
                return VirtualScreenType.iPhone;

            case DeviceType.WidescreenMediumRes:
            case DeviceType.WidescreenHighRes:
                return VirtualScreenType.Widescreen;

            case DeviceType.WidescreenMonitorMediumRes:
            case DeviceType.WidescreenMonitorHighRes:
                return VirtualScreenType.WidescreenMonitor;

            case DeviceType.SmallWidescreenMonitorMediumRes:
            case DeviceType.SmallWidescreenMonitorHighRes:
                return VirtualScreenType.SmallWidescreenMonitor;
        }

        return VirtualScreenType.Unknown;
    }

    /// <summary>
    /// Ratios are width over height for the orientation, so portrait is the landscape value
    /// inverted. Both monitor types share 1.6, and Unknown returns 0.
    /// </summary>
    public static float GetVirtualScreenTypeAspectRatio(VirtualScreenType virtualScreenType, GameOrientation screenOrientation)
    {
        if (virtualScreenType == VirtualScreenType.iPad)
        {
            if (screenOrientation == GameOrientation.Landscape)
            {
                return 1.3333334f;
            }
            else
            {
                return 0.75f;
            }
        }
        else if (virtualScreenType == VirtualScreenType.iPhone)
        {
            if (screenOrientation == GameOrientation.Landscape)
            {
                return 1.5f;
            }
            else
            {
                return 0.6666667f;
            }
        }
        else if (virtualScreenType == VirtualScreenType.SmallWidescreenMonitor)
        {
            if (screenOrientation == GameOrientation.Landscape)
            {
                return 1.6f;
            }
            else
            {
                return 0.625f;
            }
        }
        else if (virtualScreenType == VirtualScreenType.Widescreen)
        {
            if (screenOrientation == GameOrientation.Landscape)
            {
                return 1.7777778f;
            }
            else
            {
                return 0.5625f;
            }
        }
        else if (virtualScreenType == VirtualScreenType.WidescreenMonitor)
        {
            if (screenOrientation == GameOrientation.Landscape)
            {
                return 1.6f;
            }
            else
            {
                return 0.625f;
            }
        }

        return 0.0f;
    }

    /// <summary>
    /// The width is the other orientation's height, so landscape iPad is 1024 wide.
    /// </summary>
    public static float GetVirtualScreenTypeWidth(VirtualScreenType virtualScreenType, GameOrientation screenOrientation)
    {
        if (screenOrientation == GameOrientation.Landscape)
        {
            return GetVirtualScreenTypeHeight(virtualScreenType, GameOrientation.Portrait);
        }

        return GetVirtualScreenTypeHeight(virtualScreenType, GameOrientation.Landscape);
    }

    /// <summary>
    /// Compares the real screen's width-to-height ratio with each virtual type in the given
    /// orientation. Using the larger side as maxScreenDimension keeps the size thresholds below the
    /// same in either orientation.
    /// </summary>
    private DeviceType CalculateCurrentClosestDeviceType(GameOrientation gameOrientation)
    {
        float screenWidth = 0.0f;
        float screenHeight = 0.0f;

        screenWidth = Screen.width;
        screenHeight = Screen.height;

        float screenAspectRatio = screenWidth / screenHeight;
        float maxScreenDimension = screenWidth;

        if (screenHeight > maxScreenDimension)
        {
            maxScreenDimension = screenHeight;
        }

        bool foundMatchingAspectRatio = false;
        float minimumDiffToFitScreenAspectRatio = 0.0f;
        DeviceType bestFittingDevice = DeviceType.iPadMediumRes;
        VirtualScreenType bestFittingVirtualScreenType = VirtualScreenType.iPad;

        foreach (VirtualScreenType virtualScreenType in _allVirtualScreenTypes)
        {
            float virtualAspectRatio = MelneVelManager.GetVirtualScreenTypeAspectRatio(virtualScreenType, gameOrientation);

            float aspectRatioDiff = screenAspectRatio - virtualAspectRatio;

            bool isCloseEnough = false;

            if (Mathf.Abs(aspectRatioDiff) < 0.05f)
            {
                isCloseEnough = true;
            }

            // A type qualifies if the screen is at least as wide or within 0.05 of it. Among
            // qualifiers the smallest signed difference wins, so a slightly narrower match within
            // tolerance beats an exact or wider one, and a tie keeps the earlier enum value.
            if ((screenAspectRatio >= virtualAspectRatio) || isCloseEnough)
            {
                if ( !(foundMatchingAspectRatio) || (aspectRatioDiff < minimumDiffToFitScreenAspectRatio))
                {
                    minimumDiffToFitScreenAspectRatio = aspectRatioDiff;
                    bestFittingVirtualScreenType = virtualScreenType;
                    foundMatchingAspectRatio = true;
                }
            }
        }

        // Unknown's ratio is 0, so it always qualifies but only wins when nothing else does. None
        // of the branches below match it, and the default iPadMediumRes is returned.
        if (!(foundMatchingAspectRatio))
        {
            Debug.LogError("Warning! Couldn't find a device type that will fit for: " + screenWidth + " x " + screenHeight + "! Cropping will occur! /MelneVelManager");
        }
        else
        {
            // At 1920x1080 landscape the ratio is 1.778 and Widescreen wins, with a difference
            // near 0 against 0.178 for the monitors. The larger side 1920 exceeds 1300, so the
            // result is WidescreenHighRes.
            if (bestFittingVirtualScreenType == VirtualScreenType.iPad)
            {
                if (maxScreenDimension > 1200)
                {
                    return DeviceType.iPadHighRes;
                }

                return DeviceType.iPadMediumRes;
            }
            else if (bestFittingVirtualScreenType == VirtualScreenType.iPhone)
            {
                return DeviceType.iPhoneMediumRes;
            }
            else if (bestFittingVirtualScreenType == VirtualScreenType.WidescreenMonitor
                     || bestFittingVirtualScreenType == VirtualScreenType.SmallWidescreenMonitor)
            {
                // This set here is contradictory for the widescreen monitor but we do it since we don't
                // have many widescreen monitor artwork, so better to use the small version and downsample than
                // to use the stretched iPad artwork.
                VirtualScreenType smallVirtualScreenType = VirtualScreenType.SmallWidescreenMonitor;

                // At 1280x800 the ratio 1.6 selects the monitor branch. 1280 is below both 1900
                // and 1300, so the result is SmallWidescreenMonitorMediumRes unless the support
                // setting forces the large variant.
                if (maxScreenDimension > 1900)
                {
                    smallVirtualScreenType = VirtualScreenType.WidescreenMonitor;
                }

                if (widescreenMonitorSupport == WidescreenMonitorSupport.SupportOnlyLarge)
                {
                    smallVirtualScreenType = VirtualScreenType.WidescreenMonitor;
                }
                else if (widescreenMonitorSupport == WidescreenMonitorSupport.SupportOnlySmall)
                {
                    smallVirtualScreenType = VirtualScreenType.SmallWidescreenMonitor;
                }
                
                if (maxScreenDimension > 1300)
                {
                    if (smallVirtualScreenType == VirtualScreenType.WidescreenMonitor)
                    {
                        return DeviceType.WidescreenMonitorHighRes;
                    }
                    else
                    {
                        return DeviceType.SmallWidescreenMonitorHighRes;
                    }
                }
                else
                {
                    if (smallVirtualScreenType == VirtualScreenType.WidescreenMonitor)
                    {
                        return DeviceType.WidescreenMonitorMediumRes;
                    }
                    else
                    {
                        return DeviceType.SmallWidescreenMonitorMediumRes;
                    }
                }
            }
            else if (bestFittingVirtualScreenType == VirtualScreenType.Widescreen)
            {
                if (maxScreenDimension > 1300)
                {
                    return DeviceType.WidescreenHighRes;
                }
                else
                {
                    return DeviceType.WidescreenMediumRes;
                }
            }
        }

        return bestFittingDevice;
    }

    public string OnSetup()
    {
        return "Did nothing";
    }

    public string OnSetupHelloWorld()
    {
        return "Hi there! Fun game ey? :D";
    }

    /// <summary>
    /// Switches to measuring the real screen and restricts monitor matching to the small variant;
    /// the returned text is only a message.
    /// </summary>
    public string OnSetupForRelease()
    {
        useSimulatedDevice = false;
        releaseBuild = true;
        widescreenMonitorSupport = WidescreenMonitorSupport.SupportOnlySmall;

        return "MelneVelManager prepared for release!";
    }

    /// <summary>
    /// Starts from the iPhone height, picks the device type, then scales the height by that type's
    /// virtual height over the iPhone's. Landscape iPad gives 10 * 768 / 640 = 12 units, and
    /// portrait Widescreen gives 10 * 1136 / 960, about 11.83.
    /// </summary>
    private void UpdateDeviceSettings()
    {
        _currentDeviceType = DeviceType.iPhoneMediumRes;
        _currentGameOrientation = screenOrientation;
        _currentScreenHeightInUnits = screenHeightInUnitsForiPhone;
        
        if (useSimulatedDevice)
        {
            _currentDeviceType = simulatedDevice;
        }
        else
        {
            _currentDeviceType = CalculateCurrentClosestDeviceType(screenOrientation);
        }

        float iPhoneHeight = GetVirtualScreenTypeHeight(VirtualScreenType.iPhone, _currentGameOrientation);
        // GetUsedVirtualScreenType reads _currentDeviceType through _current, which is correct
        // here only because Awake set _current to this before calling this method.
        float newVirtualHeight = GetVirtualScreenTypeHeight(GetUsedVirtualScreenType(), _currentGameOrientation);
        float theRatioDiff = newVirtualHeight / iPhoneHeight;
        _currentScreenHeightInUnits = _currentScreenHeightInUnits * theRatioDiff;

        // HighRes devices get High and all other types keep Medium, so Low is never chosen here.
        _currentSpriteResolution = SpriteResolution.Medium;
        switch(_currentDeviceType)
        {
            case DeviceType.iPhoneMediumRes:
            case DeviceType.iPadMediumRes:
            case DeviceType.WidescreenMediumRes:
            case DeviceType.WidescreenMonitorMediumRes:
            case DeviceType.SmallWidescreenMonitorMediumRes:
                _currentSpriteResolution = SpriteResolution.Medium;
                break;
            case DeviceType.iPadHighRes:
            case DeviceType.WidescreenHighRes:
            case DeviceType.WidescreenMonitorHighRes:
            case DeviceType.SmallWidescreenMonitorHighRes:
                _currentSpriteResolution = SpriteResolution.High;
                break;

        }
    }
}
