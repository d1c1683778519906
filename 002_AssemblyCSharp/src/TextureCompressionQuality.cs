/// <summary>
/// Compression quality levels; declared out of order, but Low 0, Medium 1, High 2.
/// </summary>
public enum TextureCompressionQuality
{
	Medium = 1,
	High = 2,
	Low = 0
}
