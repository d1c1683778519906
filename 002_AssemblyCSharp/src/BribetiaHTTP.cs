/*
 * Runs HTTP requests as coroutines on one scene object. Get and Post build a request, and Request
 * starts a coroutine that adds a User-Agent, sends, polls each frame until done and then calls
 * back once. Every response with a parseable Date header updates ClockSkew, and CorrectedTime
 * applies it to the device clock for timestamps that must match the server. Non-2xx statuses and
 * transport exceptions become BribetiaHTTPError through CreateFromRequest. When the device reports
 * no connectivity, nothing is sent.
 */
using System;
using System.Collections;
using UnityEngine;

// Client library that provides an HTTP abstraction.
public class BribetiaHTTP : MonoBehaviour
{
    private string _gameNameIdentifier = string.Empty;
    private string _gameVersionNumber = string.Empty;

    public static string DateFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

    /// <summary>
    /// Server time minus device time, in whole seconds.
    /// </summary>
    public long ClockSkew { get; private set; }

    public DateTime CorrectedTime
    {
        get
        {
            return DateTime.UtcNow.AddSeconds(ClockSkew);
        }
    }

    public static BribetiaHTTP Current { get; private set; }

    /// <summary>
    /// These values form the User-Agent, for example "Game/1.0 (model; os; language)". They are
    /// empty until this runs.
    /// </summary>
    public void Initialize(string gameNameIdentifier, string gameVersionNumber)
    {
        this._gameNameIdentifier = gameNameIdentifier;
        this._gameVersionNumber = gameVersionNumber;
    }

    private void Awake()
    {
        Current = this;
    }

    private void OnDestroy()
    {
        StopAllRequests();

        Current = null;
    }

    /// <summary>
    /// Stopping the coroutines also means the callbacks of pending requests never fire.
    /// </summary>
    public void StopAllRequests()
    {
        if (Current != null)
        {
            StopAllCoroutines();
        }
    }

    public void Get(string url, Action<BribetiaHTTPError, HTTP.Response> callback)
    {
        request("GET", url, null, callback);
    }

    public void Post(string url, string body, Action<BribetiaHTTPError, HTTP.Response> callback)
    {
        request("POST", url, body, callback);
    }

    private void request(string method, string url, string body, Action<BribetiaHTTPError, HTTP.Response> callback)
    {
        var req = new HTTP.Request(method, url);
        if (!string.IsNullOrEmpty(body))
        {
            req.SetHeader("Content-Type", "application/json");
            req.Text = body;
        }

        Request(req, callback);
    }

    public void Request(HTTP.Request req, Action<BribetiaHTTPError, HTTP.Response> callback)
    {
        StartCoroutine(request(req, callback));
    }

    private IEnumerator request(HTTP.Request request, Action<BribetiaHTTPError, HTTP.Response> callback)
    {
        // The callback runs within the coroutine's first step with InternetNotReachable and a null
        // response.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            callback(new BribetiaHTTPError(request, "Internet not reachable", BribetiaHTTPError.Type.InternetNotReachable), null);

            yield return new WaitForEndOfFrame();
        }
        else
        {
            request.AddHeader("User-Agent", this._gameNameIdentifier + "/" + this._gameVersionNumber + " (" + GetDeviceString() + ")");
            request.acceptGzip = false;
            request.Send();

            // Polls once per frame until the library marks the request done.
            while (!request.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            if (request.response != null)
            {
                var serverTime = DateTime.UtcNow; //Lets default it to the same as the device Time

                //Try to fetch the server time, from the request...
                string dateHeader = request.response.GetHeader("Date");
                if (!string.IsNullOrEmpty(dateHeader))
                {
                    if (TryParseUTC(dateHeader, out serverTime))
                    {
                        // For example, with the device at 12:00:10 and the server at 12:00:00, the
                        // difference is 10 s, so ClockSkew becomes -10. The int cast drops
                        // fractional seconds.
                        ClockSkew = -(int)(DateTime.UtcNow - serverTime).TotalSeconds;
                    }
                }
            }

            // A status outside 200–299 or an exception counts as a failure, and the response is
            // still handed to the callback.
            if ((request.exception != null) || (request.response.status < 200 || request.response.status >= 300))
            {
                callback(BribetiaHTTPError.CreateFromRequest(request), request.response);
            }
            else
            {
                callback(null, request.response);
            }
        }
    }

    public static string GetDeviceString()
    {
        string result = SystemInfo.deviceModel + "; " + SystemInfo.operatingSystem + "; " + Application.systemLanguage.ToString();
        return result;
    }

    /// <summary>
    /// On success the parsed value is converted with ToUniversalTime. On failure it returns false
    /// with DateTime.MinValue.
    /// </summary>
    public static bool TryParseUTC(string utcDateString, out DateTime utcDate)
    {
        DateTime outDate = DateTime.MinValue;
        bool couldConvert = DateTime.TryParse(utcDateString, out outDate);

        if (couldConvert)
        {
            outDate = outDate.ToUniversalTime();
            utcDate = outDate;
            return true;
        }
        else
        {
            utcDate = outDate;
            return false;
        }
    }

    /// <summary>
    /// Writes two uppercase hex digits per byte. For example, {0x0A, 0xFF} gives "0AFF".
    /// </summary>
    public static string ByteToString(byte[] buff)
    {
        string sbinary = string.Empty;

        for (int i = 0; i < buff.Length; i++)
        {
            sbinary += buff[i].ToString("X2"); // hex format
        }
        return sbinary;
    }
}
