/// <summary>
/// How dynamically loaded textures are freed when a scene is left: AlwaysUnload frees each texture
/// at once; OnlyWhenUnused drops the references and lets Resources.UnloadUnusedAssets free what no
/// one uses.
/// </summary>
public enum UnloadTexturesStrategy
{
    AlwaysUnload,
    OnlyWhenUnused
}
