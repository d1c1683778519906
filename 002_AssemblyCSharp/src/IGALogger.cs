/// <summary>
/// Logging contract for free text and each URL request's start, success or failure.
/// </summary>
interface IGALogger
{
	void log(string data);
	void logStartRequest(string url);
	void logSuccessfulRequest(string url);
	void logFailedRequest(string url,string error);
}
