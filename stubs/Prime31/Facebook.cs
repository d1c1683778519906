// Stand-in for Prime31's Facebook and social plug-ins (FacebookAndroid, FacebookManager, FacebookCombo, TwitterCombo, P31Error): no Facebook app here, so sign-in and sharing fail.
using System;
using System.Collections.Generic;

public enum FacebookSessionDefaultAudience { None, Friends, Everyone }

public class P31Error
{
	public string message;

	public P31Error(string message)
	{
		this.message = message;
	}
}

public static class FacebookAndroid
{
	const string Unavailable = "Facebook is not available";

	public static void init(bool printDebugOutput) { }
	public static void logout() { }

	public static void loginWithReadPermissions(string[] permissions)
	{
		// Only loginFailedEvent is ever raised here, so sessionOpenedEvent never fires, while the
		// plug-in raises it after a successful native login.
		P31Runner.Later(() => FacebookManager.RaiseLoginFailed(new P31Error(Unavailable)));
	}

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		P31Runner.Later(() => FacebookManager.RaiseReauthorizationFailed(new P31Error(Unavailable)));
	}

	public static bool isSessionValid()
	{
		return false;
	}

	public static string getAccessToken()
	{
		return string.Empty;
	}

	public static List<object> getSessionPermissions()
	{
		return new List<object>();
	}
}

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<P31Error> reauthorizationFailedEvent;
	public static event Action<P31Error> shareDialogFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;

	internal static void RaiseLoginFailed(P31Error error) { loginFailedEvent?.Invoke(error); }
	internal static void RaiseReauthorizationFailed(P31Error error) { reauthorizationFailedEvent?.Invoke(error); }
	internal static void RaiseShareDialogFailed(P31Error error) { shareDialogFailedEvent?.Invoke(error); }
}

public static class FacebookCombo
{
	public static void init() { }

	public static void showFacebookShareDialog(Dictionary<string, object> parameters)
	{
		P31Runner.Later(() => FacebookManager.RaiseShareDialogFailed(new P31Error("Facebook is not available")));
	}
}

public static class TwitterCombo
{
	/// <summary>
	/// Sends nothing in this stub, while the plug-in posts the status to Twitter.
	/// </summary>
	public static void postStatusUpdate(string status) { }
}
