/// <summary>
/// Describes a failed request with a message, a string type and optionally the request. Type values
/// come from the nested Type class or from BribetiaAuthManager.ErrorType, and handleResponse may
/// rewrite both fields. CreateFromRequest uses the exception text when a transport exception
/// occurred, otherwise the raw response body with type Unknown, so the server's JSON can be decoded
/// later.
/// </summary>
public class BribetiaHTTPError
{
    public static class Type
    {
        public const string HTTPRequestException = "HTTPRequestException";
        public const string InternetNotReachable = "InternetNotReachable";
        public const string Unknown = "Unknown";
    }

    public string message;
    public string type;
    public HTTP.Request request;

    public BribetiaHTTPError(string message) : this(message, Type.Unknown) { }

    public BribetiaHTTPError(string message, string type) : this(null, message, type) { }

    public BribetiaHTTPError(HTTP.Request request, string message, string type)
    {
        this.request = request;
        this.message = message;
        this.type = type;
    }

    public static BribetiaHTTPError CreateFromRequest(HTTP.Request request)
    {
        if (request.exception != null)
        {
            return new BribetiaHTTPError(request, request.exception.Message, Type.HTTPRequestException);
        }
        else
        {
            return new BribetiaHTTPError(request, request.response.Text, Type.Unknown);
        }
    }
}
