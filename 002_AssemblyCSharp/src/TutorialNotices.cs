/// <summary>
/// Holds the English hint texts for tutorial steps about the towers, peasants and soldier training.
/// TRAIN_THREE_SOLDIERS_2 continues TRAIN_THREE_SOLDIERS, adding that one of the three same-type
/// units levels up.
/// </summary>
public static class TutorialNotices
{
	public const string FIGHT_OFF_ENEMY_ATTACKERS = "Let's try fighting off the enemy attackers  using the Ice Blast tower.";
	public const string TAKE_OUT_WITH_MISSILE = "Look! Enemy troops are hiding. Take them out using your missile tower.";
	
	public const string BUILD_PEASANT = "Try building a peasant. They gather resources for you!";
    public const string BUILD_MORE_PEASANTS = "Your peasants gather resources only once, so keep training them!";
    public const string TRAIN_A_SOLDIER = "Let's try training a soldier.";
    public const string TRAIN_THREE_SOLDIERS = "Train three units of the same type!";
    public const string TRAIN_THREE_SOLDIERS_2 = "One of them will level up and become stronger.";
}
