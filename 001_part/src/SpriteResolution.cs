/// <summary>
/// Texture size of the sprite and font atlases: Medium has no file suffix, High and Low load
/// "@High" and "@Low".
/// </summary>
public enum SpriteResolution
{
    Medium,
    High,
    Low
}
