/// <summary>
/// Names the notifications for outdated versions, login, logout and profile updates; each value
/// equals its name.
/// </summary>
public static class BribetiaMessages
{
	public const string NotifyVersionOutdated			= "NotifyVersionOutdated";
	public const string NotifyLoggedIn					= "NotifyLoggedIn";
	public const string NotifyLoggedOut					= "NotifyLoggedOut";
	public const string NotifyProfileUpdated			= "NotifyProfileUpdated";
}
