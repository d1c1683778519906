/// <summary>
/// The screen shapes the layout is made for. The order matters: the closest-device search takes the
/// first of equally good candidates. Unknown and the Web_* screens have no aspect ratio, so that
/// search never picks them over a named screen; IPad is another name for iPad.
/// </summary>
public enum VirtualScreenType
{
    Unknown,
    iPad,
    iPhone,
    Widescreen,
    SmallWidescreenMonitor,
    WidescreenMonitor,
    Web_954x600_HDPI,
    Web_1024x768_HDPI2,
    Web_1280x720_720P,
    IPad = iPad
}
