/// <summary>
/// Builds a status for a named operation, setting success to true only for Success and composing
/// the description from operationName; for example, "Login" with Failed gives "Login failed" and
/// with Success gives "Login was successful!". Any status value the switch doesn't handle leaves
/// success false and statusDescription null.
/// </summary>
public class GenericGameServiceStatus : GameServiceStatus<GenericGameServiceStatusType> 
{
	public GenericGameServiceStatus(string operationName, GenericGameServiceStatusType statusType, string serverResponseMessage = "", string serverResponseCode = ""
		) : base(statusType, serverResponseMessage, serverResponseCode)
	{
		switch(statusType)
		{
			case GenericGameServiceStatusType.Success:
				success = true;
				statusDescription = operationName + " was successful!";
				break;
			case GenericGameServiceStatusType.Failed:
				success = false;
				statusDescription = operationName + " failed";
				break;
			case GenericGameServiceStatusType.AlreadyInProgress:
				success = false;
				statusDescription = operationName + " is already in progress";
				break;
			case GenericGameServiceStatusType.InvalidId:
				success = false;
				statusDescription = operationName + " failed because of an invalid id";
				break;
			case GenericGameServiceStatusType.AuthenticationDisabled:
				success = false;
				statusDescription = operationName + " failed because authentication was banned";
				break;
			case GenericGameServiceStatusType.Unknown:
				success = false;
				statusDescription = "An unknown error occured during " + operationName;
				break;
		}
	}
}
