/// <summary>
/// Represent the category for different person transactions inside the game.
/// </summary>
public class TransactionType {

	/// <summary>
	/// The Unknown key.
	/// </summary>
	public const string UNKNOWN_KEY = "unknown"; 

	/// <summary>
	/// The Score key.
	/// </summary>
	public const string SCORE_KEY = "results";
}
