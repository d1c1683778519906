/// <summary>
/// Holds the string error kinds for HTTP requests; each constant's value equals its own name.
/// </summary>
public static class BribetiaHTTPErrorType
{
	public const string HTTPRequestException	= "HTTPRequestException";
	public const string InternetNotReachable	= "InternetNotReachable";
	public const string Unknown 				= "Unknown";
	public const string NotLoggedIn				= "NotLoggedIn";	
	public const string VersionOutdated			= "VersionOutdated";
	public const string Signature				= "Signature";
}
