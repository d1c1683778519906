/// <summary>
/// The devices the game lays itself out for. Each name is a DeviceFamily name plus the sprite
/// resolution (MediumRes, HighRes), so removing the suffix gives the family.
/// </summary>
public enum DeviceType
{
    iPhoneMediumRes,
    iPadMediumRes,
    iPadHighRes,
    WidescreenMediumRes,
    WidescreenHighRes,
    SmallWidescreenMonitorMediumRes,
    SmallWidescreenMonitorHighRes,
    WidescreenMonitorMediumRes,
    WidescreenMonitorHighRes
}
