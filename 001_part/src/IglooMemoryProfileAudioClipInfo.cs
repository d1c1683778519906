/// <summary>
/// One loaded audio clip in the memory profiler's list; length is in seconds.
/// </summary>
public class IglooMemoryProfileAudioClipInfo
{
    public string audioClipName;
    public float length;
}
