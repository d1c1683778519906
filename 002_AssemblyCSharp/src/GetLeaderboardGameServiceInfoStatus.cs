/*
 * Holds the result of asking a game service for leaderboard info: the status type, the returned
 * info list, and the server's message and code, which go to the base status. The constructor keeps
 * the given list, or an empty one when none is passed, so the field starts non-null. It then sets
 * success and a text description from the status type, and only Success sets success to true.
 */
using System.Collections.Generic;

public class GetLeaderboardGameServiceInfoStatus : GameServiceStatus<GetLeaderboardGameServiceInfoStatusType> {
	
	public List<LeaderboardGameServiceInfo> leaderboardGameServiceInfo = new List<LeaderboardGameServiceInfo>();
	
	public GetLeaderboardGameServiceInfoStatus (GetLeaderboardGameServiceInfoStatusType statusType, List<LeaderboardGameServiceInfo> leaderboardGameServiceInfo = null, string serverResponseMessage = "", string serverResponseCode = "")
		: base(statusType, serverResponseMessage, serverResponseCode)
	{
		
		if (leaderboardGameServiceInfo != null) {
			this.leaderboardGameServiceInfo = leaderboardGameServiceInfo;	
		}
		
		// A status type with no case here keeps whatever success and description the base
		// constructor left.
		switch(statusType)
		{
		case GetLeaderboardGameServiceInfoStatusType.Success:
			this.success = true;
			this.statusDescription = "Get achievement gameService info was successful!";
			break;
			
		case GetLeaderboardGameServiceInfoStatusType.Failed:
			this.success = false;
			this.statusDescription = "Get achievement gameService info failed";
			break;
			
		case GetLeaderboardGameServiceInfoStatusType.AlreadyInProgress:
			this.success = false;
			this.statusDescription = "Get achievement gameService info already in progress";
			break;
			
		case GetLeaderboardGameServiceInfoStatusType.Unknown:
			this.success = false;
			this.statusDescription = "Unknown authentication error occurred";
			break;
		}
	}
}
