/// <summary>
/// The result of a game service operation: a status value of type T, a success flag that stays
/// false until a subclass sets it, a description, and the server's message and code; ToString
/// gives, for example, "Failed [Msg: timeout, Code: 408]".
/// </summary>
public abstract class GameServiceStatus<T>
{
	public bool success;
	public T statusType;
	public string statusDescription;
	public string serverResponseMessage = string.Empty;
	public string serverResponseCode = string.Empty;

	public GameServiceStatus(T statusType, string serverResponseMessage = "", string serverResponseCode = "")
	{
		this.statusType = statusType;
		this.success = false; // need the setter call explicitly in child classes
		this.serverResponseMessage = serverResponseMessage;
		this.serverResponseCode = serverResponseCode;
	}

	public override string ToString ()
	{
		return statusType + " [Msg: " + serverResponseMessage + ", Code: " + serverResponseCode + "]";
	}
}
