/// <summary>
/// Maps each challenge mode to its display name, falling back to an invalid label with the raw
/// value, and lists the playable modes, which leave out None.
/// </summary>
public static class Challenges
{

	public static string GetChallengeFormattedName(ChallengeMode challengeMode)
	{
		switch(challengeMode)
		{
        case ChallengeMode.None:
            return "None";
		case ChallengeMode.TimeChallenge:
			return "Time";
        case ChallengeMode.UnitChallenge:
            return "Gladiator";
		default:
			return "Invalid challenge (" + challengeMode.ToString() + ")";
		}
	}

	public static ChallengeMode[] GetAllChallengeModes()
	{
		return new ChallengeMode[] { ChallengeMode.TimeChallenge, ChallengeMode.UnitChallenge };
	}	
}
