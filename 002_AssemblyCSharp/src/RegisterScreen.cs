/*
 * Menu screen with username, password and email fields and a register button. Pressing register
 * only shows a message box; GoBack tracks the event and returns two screens back.
 */
using UnityEngine;
using System.Collections.Generic;

public class RegisterScreen : MenuScreen
{
    public UITextField usernameInput;
    public UITextField passwordInput;
    public UITextField emailInput;
    public UIButton registerButton;

    public void Initialize()
    {
        
    }

    void OnRegisterPasswordButtonPressed()
    {
        MsgBox.Show("Register button pressed");
    }

    void GoBack()
    {
        Dictionary<string,string> dict = new Dictionary<string,string>();
        dict["fromScreen"] = "RegisterScreen";
        AppManager.Current.Track (TrackEvents.BackButton, dict);
        
        MenuScreenManager.Current.GoBackToPreviousMenuScreen(2);
    }
}
