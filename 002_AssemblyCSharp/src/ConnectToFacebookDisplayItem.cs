/*
 * Display row that sets a player's name and score labels; its login handler only shows a message
 * box.
 */
using UnityEngine;

public class ConnectToFacebookDisplayItem : MonoBehaviour {

	public SpriteText playerNameLabel;
	public SpriteText playerScoreLabel;

    public void Initialize(string playerName, string playerScore)
    {
        playerNameLabel.Text = playerName;
        playerScoreLabel.Text = playerScore;

    }

    void OnLoginButtonPressed()
    {
        MsgBox.Show("Login to gamecenter");

    }

}
