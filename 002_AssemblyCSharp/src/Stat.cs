/// <summary>
/// One statistic; valueType says which value field StatFormatter reads.
/// </summary>
public class Stat
{
		public string displayName;
		public string id;
		public StatValueType valueType;
		public int intValue = 0;
		public float floatValue = 0;
		public string stringValue;

}
