/*
 * Keeps a client login session with a remote service. Initialize stores the endpoints and
 * settings, builds the HMAC key from a scene object, restores the cached access token and user ID
 * from encrypted prefs, and can log in automatically. Every server reply passes through
 * handleResponse, which turns server error codes into ErrorType values, invalidates the session or
 * flags the build as outdated, checks the response signature when enforcement is on, and caches
 * any new token or user ID sent in headers. All traffic goes through BribetiaHTTP.Current, so that
 * object must exist, and Initialize must run before SignedRequest because the key and host are set
 * there. Login changes are broadcast through Messenger as NotifyLoggedIn and NotifyLoggedOut.
 */
using System;
using System.Collections;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;

// A client library that synchronizes user authentication with the Bribetia service.
public class BribetiaAuthManager : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Keys for EncryptedPlayerPrefs, so the token and user ID survive restarts until Logout or
    /// InvalidateSession deletes them.
    /// </summary>
    public const string USER_ID_KEY = "USER_ID_KEY";
    public const string CACHED_ACCESS_TOKEN_KEY = "CACHED_ACCESS_TOKEN";
    /// <summary>
    /// Used as a PlayerPrefs key prefix with the game version appended, so each build keeps its own
    /// outdated flag.
    /// </summary>
    public const string VERSION_OUTDATED = "VERSION_OUTDATED";
    public const string VERSION_OUTDATED_MESSAGE = "VERSION_OUTDATED_MESSAGE";

    /// <summary>
    /// Response header names that handleResponse reads to update the cached token and user ID;
    /// SignedRequest also sends the token under ACCESS_TOKEN_HEADER_KEY.
    /// </summary>
    public const string ACCESS_TOKEN_HEADER_KEY = "X-Bribetia-Access-Token";
    public const string USER_ID_HEADER_KEY = "X-Bribetia-User";

    /// <summary>
    /// Values that handleResponse writes into BribetiaHTTPError.type after decoding a server error
    /// code. Unknown has the same text as BribetiaHTTPError.Type.Unknown, so the two sets compare
    /// equal on that value.
    /// </summary>
    public static class ErrorType
    {
        public const string Unknown = "Unknown";
        public const string NotLoggedIn = "NotLoggedIn";
        public const string VersionOutdated = "VersionOutdated";
        public const string Signature = "Signature";
        public const string WrongAuthType = "WrongAuthType";
        public const string UsernameTaken = "UsernameTaken";
        public const string ClockSkew = "ClockSkew";
    }

    #endregion

    #region Public Fields

    /// <summary>
    /// When true, SignedRequest adds a debug-sleep header whose value is Random.Range over the two
    /// bounds below; the integer overload excludes the upper bound, giving 1000 to 2999 with the
    /// defaults.
    /// </summary>
    public bool SimulateCrappyCellularNetwork = false; // Communicates with Bribetia server while simulating a slow/crappy cell data connection
    public int DebugMinRequestTime = 1000;
    public int DebugMaxRequestTime = 3000;
    /// <summary>
    /// When set, a failed signature check also shows a message box. Initialize overwrites this
    /// value and OnSetup forces it back to false.
    /// </summary>
    public bool debugMode = false;
    public string debugAccessToken = string.Empty;

    #endregion

    #region Private Fields

    private bool _isConnected;
    private bool _isVersionOutdated;
    /// <summary>
    /// Prefixed to every endpoint path to form request URLs.
    /// </summary>
    private string host;
    private string validateAccessTokenEndpoint;
    private string authEndpoint;
    private string registerEndpoint;
    /// <summary>
    /// Set the first time RetryLogin starts, so later StartCoroutine calls return at once and only
    /// one loop runs; nothing in this class clears it.
    /// </summary>
    private bool retryLoginRunning;
    private bool retryRegisterRunning;

    public bool KeepTryingToConnectIfLoggedIn = true;
    public bool KeepTryingToRegisterIfLoggedIn = true;
    /// <summary>
    /// Seconds that RetryLogin waits between checks.
    /// </summary>
    public int KeepTryingToConnectIfLoggedInInterval = 30;
    /// <summary>
    /// HMAC-SHA1 key used by sign, built in Initialize.
    /// </summary>
    private string _k;
    private string _gameVersionNumber;
    /// <summary>
    /// When true, handleResponse rejects a successful response whose X-Bribetia-Signature header is
    /// missing or differs from sign applied to the body.
    /// </summary>
    private bool _enforceSignatureFromServer;

    #endregion

    /// <summary>
    /// Turns a server error code into an ErrorType name. For example, code 6 gives ClockSkew, and
    /// any value outside 1 to 6 gives Unknown.
    /// </summary>
    public static string errorTypeFromCode(int code)
    {
        switch (code)
        {
            case 1:
                return ErrorType.NotLoggedIn;
            case 2:
                return ErrorType.VersionOutdated;
            case 3:
                return ErrorType.Signature;
            case 4:
                return ErrorType.WrongAuthType;
            case 5:
                return ErrorType.UsernameTaken;
            case 6:
                return ErrorType.ClockSkew;
            default:
                return ErrorType.Unknown;
        }
    }

    /// <summary>
    /// Reads the account "type" field sent by the server. The match is exact and case-sensitive, so
    /// "Facebook" gives Unknown.
    /// </summary>
    public static BribetiaAuthType getAuthTypeFromString(string type)
    {
        switch (type)
        {
            case "facebook":
                return BribetiaAuthType.Facebook;
            case "password":
                return BribetiaAuthType.UsernamePassword;
            case "app-install-id":
                return BribetiaAuthType.AppInstallId;
            default:
                return BribetiaAuthType.Unknown;
        }
    }

    /// <summary>
    /// While true, RetryLogin skips its reconnect attempt but keeps waiting and checking.
    /// </summary>
    public bool PauseAutoLogin { get; set; }

    public bool IsConnected
    {
        get
        {
            // Combines the outcome of the last request with the device's current reachability, so
            // this reads false offline even right after a successful call.
            bool isConnected = _isConnected && (Application.internetReachability != NetworkReachability.NotReachable);
            return isConnected;
        }

        private set
        {
            _isConnected = value;
        }
    }

    public bool IsLoggedIn { get; private set; }

    public bool IsVersionOutdated
    {
        get
        {
            return _isVersionOutdated;
        }

        private set
        {
            // Writes PlayerPrefs only when the value changes. For example, with version "1.2" the
            // flag is stored under "VERSION_OUTDATED1.2".
            if (this._isVersionOutdated != value)
            {
                PlayerPrefs.SetInt(VERSION_OUTDATED + this._gameVersionNumber, value ? 1 : 0);
                this._isVersionOutdated = value;
            }
        }
    }

    public string AccessToken { get; private set; }

    public string UserId { get; private set; }

    public BribetiaAuthType AccountType { get; private set; }

    public void OnSetup()
    {
        // Overrides whatever debugMode Initialize set.
        this.debugMode = false;
    }

    public string SettingsCellKey { get; set; }

    #region Accessors

    /// <summary>
    /// Points to the last instance whose Awake ran, and is cleared in OnDestroy.
    /// </summary>
    public static BribetiaAuthManager Current { get; private set; }

    #endregion

    #region Initialization

    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        StopAllCoroutines();

        Current = null;
    }

    #endregion

    /// <summary>
    /// Stores the configuration first, because the auto-login requests below read host, the
    /// endpoints and _k through SignedRequest and authOrRegister.
    /// </summary>
    public void Initialize(string appInstallId, bool debugMode, string gameVersionNumber, string settingsCellKey, string host,
        string validateAccessTokenEndpoint, string authEndpoint, string registerEndpoint, bool autoLogin, bool enforceSignatureFromServer)
    {
        this._gameVersionNumber = gameVersionNumber;
        this._enforceSignatureFromServer = enforceSignatureFromServer;

        this.debugMode = debugMode;
        SettingsCellKey = settingsCellKey;
        this.host = host;
        this.validateAccessTokenEndpoint = validateAccessTokenEndpoint;
        this.authEndpoint = authEndpoint;
        this.registerEndpoint = registerEndpoint;

        // Concatenates the scene object's attacks strings in list order and passes the result
        // through StringEncryptorDecryptor.EncryptDecrypt to get the signing key.
        YetiMother yetiMother = FindObjectOfType(typeof(YetiMother)) as YetiMother;
        string yetiMessage = string.Empty;

        if (yetiMother != null && yetiMother.attacks != null)
        {
            foreach (string snowAttack in yetiMother.attacks)
            {
                yetiMessage += snowAttack;
            }
        }

        _k = StringEncryptorDecryptor.EncryptDecrypt(yetiMessage);

        // Restores the flag by writing the field directly, which bypasses the setter and its
        // PlayerPrefs write.
        int isVersionOutdated = PlayerPrefs.GetInt(VERSION_OUTDATED + this._gameVersionNumber, 0);
        if (isVersionOutdated == 1)
        {
            this._isVersionOutdated = true;
        }

        AccessToken = EncryptedPlayerPrefs.GetString(CACHED_ACCESS_TOKEN_KEY, string.Empty);
        UserId = EncryptedPlayerPrefs.GetString(USER_ID_KEY, string.Empty);

        // With no cached token, registers using the app-install-id as credentials. With a cached
        // token, validates it through a signed GET instead.
        if (autoLogin)
        {
            if (string.IsNullOrEmpty(AccessToken))
            {
                var credentials = new Hashtable { { "app-install-id", appInstallId } };
                Register(credentials, delegate(BribetiaHTTPError error, object response)
                {
                    // On a WrongAuthType reply, the stored user ID and session are cleared.
                    if ((error != null) && (error.type == ErrorType.WrongAuthType))
                    {
                        Logout();
                    }
                });
            }
            else
            {
                SignedRequest("GET", validateAccessTokenEndpoint, null, delegate(BribetiaHTTPError error, object o)
                {
                    if (error != null)
                    {
                        // For NotLoggedIn, handleResponse has already invalidated the session, and
                        // Logout also drops the user ID. Any other error, such as a network
                        // failure, keeps the cached token and starts the retry loop.
                        if (error.type == ErrorType.NotLoggedIn)
                        {
                            Logout();
                        }
                        else
                        {
                            StartCoroutine(RetryLogin());
                        }
                    }
                    else
                    {
                        // Expects a JSON object body. handleResponse passes the raw HTTP.Response
                        // when the reply is not JSON, and this cast requires a Hashtable.
                        var response = (Hashtable)o;
                        string type = (string)response["type"];

                        if (!string.IsNullOrEmpty(type))
                        {
                            AccountType = getAuthTypeFromString(type);
                        }

                        this.IsLoggedIn = true;

                        Messenger.Invoke("NotifyLoggedIn");

                        // The loop also starts after a success, so a later loss of connection is
                        // retried.
                        StartCoroutine(RetryLogin());
                    }
                });
            }
        }
    }

    /// <summary>
    /// Waits the interval and then revalidates the token, but only while logged in, not connected
    /// and not paused. alreadyTryingToLogin keeps at most one request in flight. A successful reply
    /// sets IsConnected through handleResponse, which stops further attempts until the connection
    /// drops again. KeepTryingToConnectIfLoggedIn is checked only between waits.
    /// </summary>
    private IEnumerator RetryLogin()
    {
        if (!retryLoginRunning)
        {
            retryLoginRunning = true;

            bool alreadyTryingToLogin = false;

            while (KeepTryingToConnectIfLoggedIn)
            {
                yield return new WaitForSeconds(KeepTryingToConnectIfLoggedInInterval);

                if (!alreadyTryingToLogin && IsLoggedIn && !IsConnected && !PauseAutoLogin)
                {
                    alreadyTryingToLogin = true;
                    SignedRequest("GET", validateAccessTokenEndpoint, null, delegate(BribetiaHTTPError error, object response)
                    {
                        alreadyTryingToLogin = false;
                    });

                }
            }
        }
    }

    private IEnumerator RetryRegister()
    {
        if (!retryLoginRunning)
        {
            retryLoginRunning = true;

            bool alreadyTryingToRegister = false;

            while (KeepTryingToConnectIfLoggedIn)
            {
                yield return new WaitForSeconds(KeepTryingToConnectIfLoggedInInterval);

                if (!alreadyTryingToRegister && !IsLoggedIn && !IsConnected && !PauseAutoLogin)
                {
                    alreadyTryingToRegister = true;
                    SignedRequest("GET", validateAccessTokenEndpoint, null, delegate(BribetiaHTTPError error, object response)
                    {
                        alreadyTryingToRegister = false;
                    });

                }
            }
        }
    }

    /// <summary>
    /// Authenticates the user with the given credentials.
    /// 
    /// Returns the user ID upon success. Use ValidateAccessToken to verify that access token is
    /// still valid without re-authenticating.
    /// </summary>
    public void Auth(Hashtable credentials, Action<BribetiaHTTPError, object> callback)
    {
        authOrRegister(authEndpoint, credentials, callback);
    }

    /// <summary>
    /// Register a user with the given credentials.
    /// 
    /// Returns the user ID upon success.
    /// </summary>
    public void Register(Hashtable credentials, Action<BribetiaHTTPError, object> callback)
    {
        authOrRegister(registerEndpoint, credentials, callback);
    }

    /// <summary>
    /// Posts the credentials as JSON through BribetiaHTTP.Post without signing. handleResponse then
    /// stores the token and user ID from the response headers.
    /// </summary>
    void authOrRegister(string path, Hashtable credentials, Action<BribetiaHTTPError, object> callback)
    {
        if (credentials == null)
        {
            // Null credentials fail at once with an Unknown-typed error, and no request is sent.
            callback(new BribetiaHTTPError("no credentials given"), null);
            return;
        }

        BribetiaHTTP.Current.Post(host + path, MiniJsonExtensions.toJson(credentials), delegate(BribetiaHTTPError error, HTTP.Response response)
        {
            handleResponse(error, response, delegate(BribetiaHTTPError err, object o)
            {
                if (err != null)
                {
                    // Every failure, including network errors, broadcasts NotifyLoggedOut with the
                    // error before the caller's callback runs.
                    Messenger<BribetiaHTTPError>.Invoke("NotifyLoggedOut", err);
                    callback(err, o);
                }
                else
                {
                    // Requires a JSON object body with an optional "type" string. When "type" is
                    // absent, AccountType keeps its previous value.
                    var account = (Hashtable)o;
                    string type = (string)account["type"];

                    if (!string.IsNullOrEmpty(type))
                    {
                        AccountType = getAuthTypeFromString(type);
                    }

                    Messenger.Invoke("NotifyLoggedIn");

                    StartCoroutine(RetryLogin());

                    callback(null, account);
                }
            });
        });
    }

    /// <summary>
    /// Clears the user ID and then the session. InvalidateSession broadcasts NotifyLoggedOut.
    /// </summary>
    public void Logout()
    {
        UserId = string.Empty;
        EncryptedPlayerPrefs.DeleteKey(USER_ID_KEY);
        InvalidateSession();
    }

    /// <summary>
    /// Drops the token and logged-in state but keeps the user ID. handleResponse calls it when the
    /// server reports NotLoggedIn.
    /// </summary>
    void InvalidateSession()
    {
        EncryptedPlayerPrefs.DeleteKey(CACHED_ACCESS_TOKEN_KEY);
        IsLoggedIn = false;
        AccessToken = string.Empty;

        Messenger.Invoke("NotifyLoggedOut");
    }

    /// <summary>
    /// Normalises every reply before callers see it. An error gets classified, applies its side
    /// effects and goes to the callback with null data. A success updates the cached credentials
    /// and state and passes on either decoded JSON or the raw response.
    /// </summary>
    void handleResponse(BribetiaHTTPError error, HTTP.Response response, Action<BribetiaHTTPError, object> callback)
    {
        if (error != null)
        {
            // Only Unknown-typed errors, meaning non-2xx replies whose body is in message, are
            // decoded. Transport exceptions keep their type.
            if (error.type == ErrorType.Unknown)
            {
                // Deserialize the error JSON
                object serverError;
                try
                {
                    serverError = MiniJSON.jsonDecode(error.message);
                }
                catch (Exception)
                {
                    serverError = null;
                }

                // The body must decode to an object with an "error" entry. For example,
                // {"error":{"code":2}} becomes VersionOutdated.
                if ((serverError != null) && (serverError.GetType() == typeof(Hashtable)) && ((Hashtable)serverError).ContainsKey("error"))
                {
                    // Read the error code and description
                    var responseHashtable = (Hashtable)((Hashtable)serverError)["error"];
                    error.type = ErrorType.Unknown;
                    if (responseHashtable.ContainsKey("code"))
                    {
                        int errorCode = 0;
                        // If the code can't be read as an int, the type stays Unknown.
                        if (SerializationHelpers.getInt(responseHashtable["code"], ref errorCode))
                        {
                            error.type = errorTypeFromCode(errorCode);
                        }
                    }
                    else if (error.request.response.status == 401)
                    {
                        // fall back to the 401 response instead of an error code.
                        error.type = ErrorType.NotLoggedIn;
                    }

                    // The message is replaced only when a type was recognised. A "message" object
                    // is re-serialised to JSON, and any other value uses ToString.
                    if (error.type != ErrorType.Unknown)
                    {
                        error.message = "Unknown error";
                        if (responseHashtable.ContainsKey("message"))
                        {
                            if (responseHashtable["message"].GetType() == typeof(Hashtable))
                            {
                                error.message = MiniJsonExtensions.toJson((Hashtable)responseHashtable["message"]);
                            }
                            else
                            {
                                error.message = responseHashtable["message"].ToString();
                            }
                        }
                    }
                }
            }

            // NotLoggedIn clears the session, VersionOutdated sets the persistent flag, and a
            // transport exception marks the connection down, which lets RetryLogin act.
            switch (error.type)
            {
                case ErrorType.NotLoggedIn:
                    InvalidateSession();
                    break;
                case ErrorType.VersionOutdated:
                    IsVersionOutdated = true;
                    break;
                case BribetiaHTTPError.Type.HTTPRequestException:
                    IsConnected = false;
                    break;
            }

            callback(error, null);
        }
        else
        {
            if (response != null)
            {
                string signature = response.GetHeader("X-Bribetia-Signature");
                
                // The expected signature is the lowercase hex HMAC of the response body text.
                // Equals is ordinal, so an uppercase header fails.
                if(this._enforceSignatureFromServer)
                {
                    if(string.IsNullOrEmpty(signature) || !signature.Equals(sign(response.Text)))
                    {
                        string foundheaders = String.Empty;
                        foreach(string s in response.AvailableHeaders())
                        {
                            foundheaders += s + ",";
                        }

                        if(debugMode)
                        {
                            MsgBox.Show("bad or no signature!!!", true);
                        }
                        callback(new BribetiaHTTPError("bad or no signature from bribetia"), null);
                        return;
                    }
                }

                // The token is stored only when the header is present and differs from the cached
                // one, so responses without it keep the current token.
                string versionAtServer = response.GetHeader(ACCESS_TOKEN_HEADER_KEY);
                if (!string.IsNullOrEmpty(versionAtServer) && !versionAtServer.Equals(AccessToken))
                {
                    AccessToken = versionAtServer;
                    EncryptedPlayerPrefs.SetString(CACHED_ACCESS_TOKEN_KEY, AccessToken);
                }

                string userId = response.GetHeader(USER_ID_HEADER_KEY);
                if (!string.IsNullOrEmpty(userId) && !userId.Equals(UserId))
                {
                    UserId = userId;
                    EncryptedPlayerPrefs.SetString(USER_ID_KEY, UserId);
                }
            }

            // Any successful response clears the outdated flag and marks the client logged in and
            // connected.
            IsVersionOutdated = false;
            IsLoggedIn = true;
            IsConnected = true;

            string contentType = response.GetHeader("Content-Type");
            // If decoding throws or yields null, the raw HTTP.Response is passed on, so callers
            // get either a decoded object or the response.
            if (!string.IsNullOrEmpty(contentType) && contentType.ToLower().Contains("application/json"))
            {
                // Deserialize response JSON into hashtable
                object data = null;
                try
                {
                    data = MiniJSON.jsonDecode(response.Text);
                }
                catch (Exception ex)
                {
                    Debug.Log("ex: " + ex.Message);
                }

                callback(null, data ?? response);
            }
            else
            {
                callback(null, response);
            }
        }
    }

    /// <summary>
    /// Sign string with a shared secret
    /// </summary>
    /// <param name="message">JSON encoded message to sign.</param>
    string sign(string message)
    {
        // ASCIIEncoding turns characters outside ASCII into '?' in both the key and the message. A
        // SHA-1 HMAC gives 20 bytes. BitConverter renders them as "AB-CD-…", and with the dashes
        // removed and the text lowercased the result is 40 hex characters.
        var encoding = new ASCIIEncoding();
        var sha1 = new HMACSHA1(encoding.GetBytes(this._k));
        byte[] hash = sha1.ComputeHash(encoding.GetBytes(message));
        var sb = new StringBuilder(BitConverter.ToString(hash));
        sb.Replace("-", string.Empty);
        string output = sb.ToString();

        return output.ToLower();
    }

    /// <summary>
    /// Signs and sends an HTTP request, indicating the canonical state of a user.
    /// </summary>
    /// <param name="method">HTTP method</param>
    /// <param name="path">URI path for the specific endpoint (ex /user/access_token)</param>
    /// <param name="jsonBody">a valid JSON string representation of the message body, or null</param>
    /// <param name="callback">callback handler to be called upon return of a response</param>
    public void SignedRequest(string method, string path, string jsonBody, Action<BribetiaHTTPError, object> callback)
    {
        // The host is prefixed for the URL, but only the path goes into the signed text.
        var url = host + path;
        var req = new HTTP.Request(method, url);

        // The token header is sent only when a token is cached.
        if (!string.IsNullOrEmpty(AccessToken))
        {
            req.AddHeader(ACCESS_TOKEN_HEADER_KEY, AccessToken);
        }

        if (!string.IsNullOrEmpty(jsonBody))
        {
            req.SetHeader("Content-Type", "application/json");
            req.Text = jsonBody;
        }

        //Sending Settings Database Hash as part of the header in the request to server
        req.AddHeader("X-Bribetia-Settings-Cell", this.SettingsCellKey);

        if (SimulateCrappyCellularNetwork)
        {
            req.AddHeader("X-Bribetia-Debug-Sleep", Random.Range(DebugMinRequestTime, DebugMaxRequestTime).ToString());
        }

        // The signed text is method, path, date, nonce, token and body joined with no separators;
        // a null token or body adds nothing. Date uses server-corrected time in RFC 1123 form, and
        // the exact same string is sent in the Date header so the server can recompute the
        // signature.
        string nonce = Guid.NewGuid().ToString();
        string date = BribetiaHTTP.Current.CorrectedTime.ToString("r"); // Note: must sign with the same exact Date value as the one in the header
        string text = method + path + date + nonce + AccessToken + jsonBody;
        string signature = this.sign(text);

        req.AddHeader("X-Bribetia-Nonce", nonce);
        req.AddHeader("Date", date);
        req.AddHeader("X-Bribetia-Signature", signature);

        // The reply goes through handleResponse, so signed calls get the same error mapping and
        // credential caching as login.
        BribetiaHTTP.Current.Request(req, delegate(BribetiaHTTPError error, HTTP.Response response)
        {
            handleResponse(error, response, callback);
        });
    }
}
