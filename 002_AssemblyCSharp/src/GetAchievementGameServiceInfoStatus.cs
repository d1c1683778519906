/*
 * Holds the result of asking a game service for achievement info: the status type, the returned
 * info list, and the server's message and code, which go to the base status. The constructor keeps
 * the given list, or an empty one when none is passed, so the field starts non-null. It then sets
 * success and a text description from the status type, and only Success sets success to true.
 */
using System.Collections.Generic;

public class GetAchievementGameServiceInfoStatus : GameServiceStatus<GetAchievementGameServiceInfoStatusType> {
	
	public List<AchievementGameServiceInfo> achievementGameServiceInfo = new List<AchievementGameServiceInfo>();
	
	public GetAchievementGameServiceInfoStatus (GetAchievementGameServiceInfoStatusType statusType, List<AchievementGameServiceInfo> achievementGameServiceInfo = null, string serverResponseMessage = "", string serverResponseCode = "")
		: base(statusType, serverResponseMessage, serverResponseCode)
	{
		
		if (achievementGameServiceInfo != null) {
			this.achievementGameServiceInfo = achievementGameServiceInfo;	
		}
		
		// A status type with no case here keeps whatever success and description the base
		// constructor left.
		switch(statusType)
		{
		case GetAchievementGameServiceInfoStatusType.Success:
			this.success = true;
			this.statusDescription = "Get achievement gameService info was successful!";
			break;
			
		case GetAchievementGameServiceInfoStatusType.Failed:
			this.success = false;
			this.statusDescription = "Get achievement gameService info failed";
			break;
			
		case GetAchievementGameServiceInfoStatusType.AlreadyInProgress:
			this.success = false;
			this.statusDescription = "Get achievement gameService info already in progress";
			break;
			
		case GetAchievementGameServiceInfoStatusType.Unknown:
			this.success = false;
			this.statusDescription = "Unknown authentication error occurred";
			break;
		}
	}
}
