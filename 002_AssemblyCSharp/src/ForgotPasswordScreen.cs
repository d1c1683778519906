/*
 * Forgot-password menu screen whose send button only shows a message box and whose back action
 * steps the menu back.
 */
using UnityEngine;

public class ForgotPasswordScreen : MenuScreen {

    public UITextField emailInput;

    public UIButton sendPasswordButton;

    public void Initialize()
    {
    }

    void OnSendPasswordButtonPressed()
    {
        MsgBox.Show("Send password button pressed");
    }

    void GoBack()
    {
        MenuScreenManager.Current.GoBackToPreviousMenuScreen(2);

    }
}
