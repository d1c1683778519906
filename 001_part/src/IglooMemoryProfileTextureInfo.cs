using UnityEngine;

/// <summary>
/// One loaded texture in the memory profiler's list. texture is only kept when asked for.
/// </summary>
public class IglooMemoryProfileTextureInfo
{
    public string textureName;
    public Texture texture;
    public string textureType;
    public float memSizeMb;
}
