/*
 * Plain record of one finished match. Its helpers turn matchDuration, in seconds, into a TimeSpan
 * and an "mm:ss" string.
 */
using UnityEngine;

public class GameSessionResult {
	public Level level;
	public DifficultyMode difficultyMode;
	public GameSessionMode gameSessionMode;
	public ChallengeMode challengeMode;
	public PlayerSide winningPlayerSide;
	public PlayerColor leftPlayerColor;
	public PlayerColor rightPlayerColor;
	public float matchDuration;
	public int matchScore;
	public int gemsEarned;
	public bool challengeModeCompleted;

	public System.TimeSpan GetMatchDurationTimeSpan() {
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(matchDuration);
		return timeSpan;
	}

	public string GetMatchDurationFormatted()
	{
		// Only the minutes and seconds components are shown, so 3725 seconds gives "02:05" with
		// the hour dropped.
		return string.Format("{0:D2}:{1:D2}", GetMatchDurationTimeSpan().Minutes, GetMatchDurationTimeSpan().Seconds);
	}
}
