/// <summary>
/// Which atlas sizes a group of textures has. MediumOnly and HighOnly always load that size; every
/// other value loads the device's size.
/// </summary>
public enum SupportedSpriteResolutions
{
    All,
    MediumOnly,
    HighOnly,
    iPhone,
    Hd
}
