/*
 * Prepares each scene for a multi-resolution 2D game. Awake checks that the init scene's manager
 * is loaded, unloads textures loaded dynamically earlier, and loads the textures of the preloaded
 * materials and font materials. Start sizes the orthographic cameras, converts each virtual screen
 * type's pixel size into world units, and narrows the camera viewport so the current virtual
 * screen width sits centred. Other code reads the resulting world sizes through Current and the
 * getters, which hold zeros until Start has run. Because of ExecuteInEditMode the lifecycle
 * methods and OnGUI also run in the editor, but the scene reload and the viewport padding happen
 * only in play mode.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class IglooSceneManager : MonoBehaviour
{
    /// <summary>
    /// Overwritten by every Awake and cleared by every OnDestroy, so the manager that woke most
    /// recently is current.
    /// </summary>
    private static IglooSceneManager _current = null;

    /// <summary>
    /// Gets the one and only instance.
    /// </summary>
    public static IglooSceneManager Current
    {
        get { return _current; }
    }

    public UnloadTexturesStrategy unloadTexturesStrategy;
    public Camera mainCamera;
    public Camera hudCamera;
    /// <summary>
    /// Passed to the unload step along with the strategy, and their textures are loaded again in
    /// Awake.
    /// </summary>
    public Material[] preloadedMaterials;
    /// <summary>
    /// Loaded with the font flag set to true, separately from preloadedMaterials.
    /// </summary>
    public Material[] preloadedFontMaterials;

    //-----

    public bool printScreenAndDeviceInfo = false;

    //-----

    private bool _screenDataUpdated = false;
    private bool _calculatedScreenSizeData = false;
    /// <summary>
    /// World units per pixel for the used virtual screen type and orientation, cached by
    /// CalculateScreenSizeData.
    /// </summary>
    private float _worldUnitsPerPixel = 0f;
    private float _iPhoneWorldWidth;
    private float _iPhoneWorldHeight;
    private float _iPadWorldWidth;
    private float _iPadWorldHeight;
    private float _widescreenWorldWidth;
    private float _widescreenWorldHeight;
    private float _widescreenMonitorWorldWidth;
    private float _widescreenMonitorWorldHeight;
    private float _smallWidescreenMonitorWorldWidth;
    private float _smallWidescreenMonitorWorldHeight;
    /// <summary>
    /// World size of the actual camera view, derived from the main camera's orthographic size and
    /// its pixel dimensions.
    /// </summary>
    private float _currentScreenWorldWidth;
    private float _currentScreenWorldHeight;

    //-----

    /// <summary>
    /// If enabled, will unload and try to remove all textures loaded during this scene 
    /// this will result in loading any textures the next time this scene gets loaded
    /// (even when they are not used by the preloaded materials during init)
    /// NEVER unloads FONT Texture!
    /// </summary>
    public bool unloadDynamicallyLoadedTextures = true;
    public bool alwaysLoadInitScene = true;
    public bool drawDeviceBoundaries = true;

    //-----

		
    public bool ScreenDataUpdated
    {
        get { return _screenDataUpdated; }
    }

    //-----

    private void Awake()
    {
        _current = this;
        // Only in play mode, and only when the manager is not loaded yet, the scene is reloaded
        // together with the init scene.
        if (alwaysLoadInitScene && Application.isPlaying)
        {
            if (!MelneVelManager.IsLoaded)
            {
                MelneVelManager.ReloadSceneTogetherWithInitScene();
            }
        }

        // Unloading runs before the preloaded textures below are loaded.
        if (unloadDynamicallyLoadedTextures && MelneVelManager.IsLoaded)
        {
            MelneVelManager.UnloadDynamicallyLoadedTextures(unloadTexturesStrategy, preloadedMaterials, this);
        }

        if (MelneVelManager.IsLoaded)
        {
            foreach (Material material in preloadedMaterials)
            {
                // Each preloaded material is loaded for all supported sprite resolutions. The
                // second argument is false here and true for the font materials.
                MelneVelManager.DynamicallyLoadTextureForMaterial(material, false, this, SupportedSpriteResolutions.All);
            }
            foreach (Material fontMaterial in preloadedFontMaterials)
            {
                MelneVelManager.DynamicallyLoadTextureForMaterial(fontMaterial, true, this, SupportedSpriteResolutions.All);
            }

            // The manager is notified last, after the textures are loaded, and receives the name
            // of the loaded level.
            MelneVelManager.Current.OnSceneLoaded(Application.loadedLevelName);
        }
    }

    /// <summary>
    /// Order matters: UpdateCameraPosition sets the orthographic size that CalculateScreenSizeData
    /// reads, and UpdateCameraPadding needs the world widths that this calculation produces.
    /// </summary>
    public void UpdateAllScreenRelated()
    {
        UpdateCameraPosition();
        CalculateScreenSizeData();

        UpdateCameraPadding();
    }

    private void Start()
    {
        UpdateAllScreenRelated();

        // Set only after the first calculation, so readers of ScreenDataUpdated know that the
        // getters hold real values.
        _screenDataUpdated = true;
    }

    private void OnDestroy()
    {
        _current = null;
    }
		
    private void OnEnable()
    {
    }

    public float GetScreenWorldWidth()
    {
        return _currentScreenWorldWidth;
    }

    public float GetScreenWorldHeight()
    {
        return _currentScreenWorldHeight;
    }

    /// <summary>
    /// Returns the cached world width for the given virtual screen type. It returns 0 for any type
    /// not handled here, and for every type before CalculateScreenSizeData has run.
    /// </summary>
    public float GetVirtualScreenWorldWidth(VirtualScreenType aspectRatioType)
    {
        switch (aspectRatioType)
        {
            case VirtualScreenType.iPad:
                return _iPadWorldWidth;
            case VirtualScreenType.iPhone:
                return _iPhoneWorldWidth;
            case VirtualScreenType.SmallWidescreenMonitor:
                return _smallWidescreenMonitorWorldWidth;
            case VirtualScreenType.Widescreen:
                return _widescreenWorldWidth;
            case VirtualScreenType.WidescreenMonitor:
                return _widescreenMonitorWorldWidth;
	        default:
		        break;
	    }
        return 0f;
    }

    /// <summary>
    /// Does the same lookup as GetVirtualScreenWorldWidth for heights; an unknown type gives 0.
    /// </summary>
    public float GetVirtualScreenWorldHeight(VirtualScreenType aspectRatioType)
    {
        switch (aspectRatioType)
        {
            case VirtualScreenType.iPad:
                return _iPadWorldHeight;
            case VirtualScreenType.iPhone:
                return _iPhoneWorldHeight;
            case VirtualScreenType.SmallWidescreenMonitor:
                return _smallWidescreenMonitorWorldHeight;
            case VirtualScreenType.Widescreen:
                return _widescreenWorldHeight;
            case VirtualScreenType.WidescreenMonitor:
                return _widescreenMonitorWorldHeight;
        }
        return 0f;
            }

    private void CalculateScreenSizeData()
    {
        VirtualScreenType aspectRatioType = MelneVelManager.GetUsedVirtualScreenType();
        GameOrientation orientationType = MelneVelManager.GetUsedGameOrientation();
        _worldUnitsPerPixel = MelneVelManager.CalculateWorldUnitsPerPixel(aspectRatioType, orientationType);

        // Each virtual screen type's pixel size for the current orientation is scaled by the same
        // units-per-pixel value, so all types share one world scale.
        _iPhoneWorldWidth = MelneVelManager.GetVirtualScreenTypeWidth(VirtualScreenType.iPhone, orientationType) * _worldUnitsPerPixel;
        _iPhoneWorldHeight = MelneVelManager.GetVirtualScreenTypeHeight(VirtualScreenType.iPhone, orientationType) * _worldUnitsPerPixel;
        _iPadWorldWidth = MelneVelManager.GetVirtualScreenTypeWidth(VirtualScreenType.iPad, orientationType) * _worldUnitsPerPixel;
        _iPadWorldHeight = MelneVelManager.GetVirtualScreenTypeHeight(VirtualScreenType.iPad, orientationType) * _worldUnitsPerPixel;
        _widescreenWorldWidth =
            MelneVelManager.GetVirtualScreenTypeWidth(VirtualScreenType.Widescreen, orientationType) *
            _worldUnitsPerPixel;
        _widescreenWorldHeight =
            MelneVelManager.GetVirtualScreenTypeHeight(VirtualScreenType.Widescreen, orientationType) *
            _worldUnitsPerPixel;
        _widescreenMonitorWorldWidth =
            MelneVelManager.GetVirtualScreenTypeWidth(VirtualScreenType.WidescreenMonitor, orientationType) *
            _worldUnitsPerPixel;
        _widescreenMonitorWorldHeight =
            MelneVelManager.GetVirtualScreenTypeHeight(VirtualScreenType.WidescreenMonitor, orientationType) *
            _worldUnitsPerPixel;
        _smallWidescreenMonitorWorldWidth =
            MelneVelManager.GetVirtualScreenTypeWidth(VirtualScreenType.SmallWidescreenMonitor, orientationType) *
            _worldUnitsPerPixel;
        _smallWidescreenMonitorWorldHeight =
            MelneVelManager.GetVirtualScreenTypeHeight(VirtualScreenType.SmallWidescreenMonitor, orientationType) *
            _worldUnitsPerPixel;

        // Orthographic size is half the view height in world units. For example, size 5 on a
        // 768-pixel-high view gives 10/768 units per pixel, and a view 1366 pixels wide is then
        // about 17.79 units wide.
        float unitsPerPixel = (mainCamera.orthographicSize * 2) / mainCamera.pixelHeight;

        _currentScreenWorldWidth = unitsPerPixel * mainCamera.pixelWidth;
        _currentScreenWorldHeight = unitsPerPixel * mainCamera.pixelHeight;

        _calculatedScreenSizeData = true;
    }

    private void OnGUI()
    {
        if (printScreenAndDeviceInfo)
        {
            String resolution = MelneVelManager.GetVirtualScreenTypeWidth(MelneVelManager.GetUsedVirtualScreenType(), MelneVelManager.GetUsedGameOrientation()) + " x " + MelneVelManager.GetVirtualScreenTypeHeight(MelneVelManager.GetUsedVirtualScreenType(), MelneVelManager.GetUsedGameOrientation());
            // Drawn as a button only to display the actual screen size, the device type, and the
            // virtual screen type with its resolution.
            GUILayout.Button(Screen.width + " x " + Screen.height + " (Device Type: " + MelneVelManager.GetUsedDeviceType() + ", Virtual Screen Size: " + MelneVelManager.GetUsedVirtualScreenType() + ", " + resolution + ")");
        }
    }

    public float GetPixelsPerWorldUnit()
    {
        // Reciprocal of GetWorldUnitsPerPixel; if that returns zero, the result is infinity.
        float pixelsPerWorldUnit = 1f / GetWorldUnitsPerPixel();
        return pixelsPerWorldUnit;
    }

    public float GetWorldUnitsPerPixel()
    {
        // Recomputed from the manager on each call instead of using the cached
        // _worldUnitsPerPixel, so it also works before Start.
        GameOrientation orientationType = MelneVelManager.GetUsedGameOrientation();
        float worldUnitsPerPixel = MelneVelManager.CalculateWorldUnitsPerPixel(
            MelneVelManager.GetUsedVirtualScreenType(),
            orientationType);

        return worldUnitsPerPixel;
    }

    public void _DEPRECATED_FixSpriteCameraIfNeeded(SpriteRoot spriteRoot)
    {
        // A render camera whose name starts with an asterisk is replaced by mainCamera. Any other
        // camera, or a missing one, is left as it is.
        if (spriteRoot.RenderCamera != null && spriteRoot.RenderCamera.name.StartsWith("*"))
        {
            spriteRoot.RenderCamera = mainCamera;
        }
    }
    public void _DEPRECATED_FixSpriteCameraIfNeeded(SpriteText spriteText)
    {
        if (spriteText.RenderCamera != null && spriteText.RenderCamera.name.StartsWith("*"))
        {
            spriteText.RenderCamera = mainCamera;
        }
    }

    private void UpdateCameraPadding()
    {
        // The viewport changes only in play mode, not in the editor.
        if (Application.isPlaying)
        {
            var screenNativeWidthInWorldUnits = GetScreenWorldWidth();

            VirtualScreenType virtualScreenType = MelneVelManager.GetUsedVirtualScreenType();
            float virtualWorldWidthInWorldUnits = GetVirtualScreenWorldWidth(virtualScreenType);

            var cameraSpaceWidthInWorldUnits = screenNativeWidthInWorldUnits - virtualWorldWidthInWorldUnits;
            // Half of the unused fraction goes on each side. With a screen 17.78 units wide and a
            // virtual width of 13.33 units, (4.45 / 17.78) / 2 = 0.125, giving a rect that starts
            // at x 0.125 with width 0.75. A virtual screen wider than the actual one makes the
            // padding negative.
            var desiredCameraPadding = cameraSpaceWidthInWorldUnits / screenNativeWidthInWorldUnits / 2;

            mainCamera.rect = new Rect(desiredCameraPadding, 0f, 1f - (desiredCameraPadding * 2), 1f);

            if (hudCamera != null)
            {
                // The HUD camera copies the main camera's viewport so both layers line up.
                hudCamera.rect = mainCamera.rect;
        }
    }
    }

    public string OnSetupForRelease()
    {
        // Turns off the resolution overlay and returns a status message to the caller.
        printScreenAndDeviceInfo = false;

        return "IglooSceneManager prepared for release!";
    }

    private void UpdateCameraPosition()
    {
        if (mainCamera != null)
        {
            VirtualScreenType aspectRatioType = MelneVelManager.GetUsedVirtualScreenType();
            GameOrientation orientationType = MelneVelManager.GetUsedGameOrientation();

            // Orthographic size is half the view height, so the manager's screen height in units
            // sets the visible height exactly.
            mainCamera.orthographicSize = MelneVelManager.GetUsedScreenHeightInUnits() / 2;

            if (hudCamera != null)
            {
                hudCamera.orthographicSize = mainCamera.orthographicSize;
            }
        }
        else
        {
            // Without a main camera, only this error is logged and no camera size is set.
            Debug.LogError(
                    "Oops! You haven't configured the camera to be used be the multi resolution scene initializer. Without it we can't set the proper camera size for the iPad aspect ratios. /Multi Resolution Scene Initializer");
        }
    }
}
