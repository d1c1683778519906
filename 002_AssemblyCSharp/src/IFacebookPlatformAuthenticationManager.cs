/*
 * Contract for Facebook sign-in: initialize with an app ID and default permissions, log in with
 * read and write permission lists, reauthorize for publish permissions with an access token, log
 * out, and destroy. Results arrive through callbacks; Logout takes only a success callback.
 */
using System;


public interface IFacebookPlatformAuthenticationManager
{
    void Initialize( string fbAppId, string facebookDefaultPermissions );
    void LoginWithRequestedReadPermissions( string[] readPermissions, string[] writePermissions, bool useDeprecatedLoginFlow, Action<string> successCallback, Action<string> failureCallback );
    void Logout(Action successCallback);
    void ReauthorizeWithPublishPermissions( string accessToken, string[] writePermissions, Action<string> successCallback, Action<string> failureCallback );
    void Destroy();
}
