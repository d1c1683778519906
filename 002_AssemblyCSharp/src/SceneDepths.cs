/*
 * Maps SceneDepth layers to world Y values and moves transforms to them. Most layers are fixed
 * constants. AboveGround, OnGround and InSky shift with the z position passed in, so objects at
 * different z get slightly different heights within the same layer.
 */
using UnityEngine;

public static class SceneDepths
{
    public const float tutorialTapHereSigns = 7f;
    public const float unitAndSpecialWeaponMenuBars = 4f;
    public const float aboveGround = 0.5f; // dragons ice crystals etc.
    public const float units = 0.01f;
    public const float spawnZone = 0.009f;
    public const float onGround = 0.05f; // effects such as: holygrounds, deathzones, lightning storm, etc.
    public const float ground = 0.0f;
    public const float levelTileTopLayerDeco = -0.1f;
    public const float levelTileTopLayer = -0.2f;
    public const float levelTileBottomLayerDeco = -0.3f;
    public const float levelTileBottomLayer = -0.4f;
    public const float offScreen = -9999f;
    public const float inSky = 1.5f;

    public static float GetSceneDepth(SceneDepth sceneDepth)
    {
        // Uses z = 0, so the variable layers return their centre value, for example 0.5 for
        // AboveGround.
        return GetSceneDepth(sceneDepth, Vector3.zero);
    }

    public static float GetSceneDepth(SceneDepth sceneDepth, Vector3 calculationPosition)
    {
        switch (sceneDepth)
        {
            case (SceneDepth.AboveGround):
                return GetVariableSceneDepth(aboveGround, calculationPosition);
            case (SceneDepth.Ground):
                return ground;
            case (SceneDepth.LevelTileTopLayerDecoration):
                return levelTileTopLayerDeco;
            case (SceneDepth.LevelTileTopLayer):
                return levelTileTopLayer;
            case (SceneDepth.OnGround):
                return GetVariableSceneDepth(onGround, calculationPosition);
            case (SceneDepth.LevelTileBottomLayerDecoration):
                return levelTileBottomLayerDeco;
            case (SceneDepth.LevelTileBottomLayer):
                return levelTileBottomLayer;
            case (SceneDepth.OffScreen):
                return offScreen;
            case (SceneDepth.Units):
                return units;
            case (SceneDepth.SpawnZone):
                return spawnZone;
            case (SceneDepth.UnitAndSpecialWeaponMenuBars):
                return unitAndSpecialWeaponMenuBars;
            case (SceneDepth.TutorialTapHereSigns):
                return tutorialTapHereSigns;
			case (SceneDepth.InSky):
				return GetVariableSceneDepth(inSky, calculationPosition);
            default:
                // Values without a case fall back to -999, which is distinct from OffScreen's
                // -9999.
                return -999f;
        }

    }

    /// <summary>
    /// Subtracts z times 0.001 from the centre: AboveGround gives 0.4 at z = 100 and 0.55 at z =
    /// -50. OnGround reaches ground's 0 at z = 50.
    /// </summary>
    static float GetVariableSceneDepth(float centerDepth, Vector3 positionToUseForCalculation, float depthMultiplier = 0.001f)
    {
        return centerDepth - (positionToUseForCalculation.z * depthMultiplier);
    }

    /// <summary>
    /// Changes only Y, keeping x and z; the z of calculationPosition sets any variable offset.
    /// </summary>
    public static void SetSceneDepth(this Transform transformToMove, SceneDepth sceneDepth, Vector3 calculationPosition)
    {
        transformToMove.position = VectorUtility.SetY(transformToMove.position, SceneDepths.GetSceneDepth(sceneDepth, calculationPosition));
    }

    public static void SetSceneDepth(this Transform transformToMove, SceneDepth sceneDepth)
    {
        // Uses the transform's own z for the variable layers.
        SetSceneDepth(transformToMove, sceneDepth, transformToMove.position);
    }
}
