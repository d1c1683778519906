/// <summary>
/// Offsets for one device family; each user decides which offsets it reads.
/// </summary>
[System.Serializable]
public class DeviceModifier
{
	public DeviceFamily deviceFamily;
	public float xOffset;
	public float yOffset;
	public float zOffset;
}
