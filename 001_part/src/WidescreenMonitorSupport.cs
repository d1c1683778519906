/// <summary>
/// Which monitor layouts a build may pick. SupportBoth chooses by screen size; the others force
/// the large or the small layout.
/// </summary>
public enum WidescreenMonitorSupport
{
    SupportBoth,
    SupportOnlyLarge,
    SupportOnlySmall
}
