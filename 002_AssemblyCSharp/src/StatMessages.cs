/// <summary>
/// Names the message for a changed game stat; its value equals its name.
/// </summary>
public static class StatMessages
{
	public const string NotifyGameStatChanged = "NotifyGameStatChanged";
}
