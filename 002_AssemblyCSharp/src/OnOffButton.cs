using UnityEngine;

/// <summary>
/// Two stacked buttons show the two states. Only the button for the current state is visible.
/// </summary>
public class OnOffButton : MonoBehaviour {
  public SpriteText onOffLabel;
  public UIButton onButton;
  public string onText;
  public UIButton offButton;
  public string offText;
  public bool turnedOn;

  public string methodToInvokeWhenOn = string.Empty; // Optionally, call this method when this button is turned on.
  public string methodToInvokeWhenOff = string.Empty; // Optionally, call this method when this button is turned off.
  public MonoBehaviour scriptWithMethodToInvoke; // Script on which the methods above get invoked when the button is turned on or off.

  // This button can only be clicked once, after it has been clicked it will lose the ability to turn off.
  public bool oneWay;

  private bool _isHidden;
  
  
  void Start() {
    onButton.scriptWithMethodToInvoke = this;
    offButton.scriptWithMethodToInvoke = this;

    // The visible on button turns the toggle off when clicked, and the off button turns it on.
    onButton.methodToInvoke = "TurnOff";
    offButton.methodToInvoke = "TurnOn";

    // This delegate also flips the state on release. TurnOn and TurnOff then set it explicitly, so
    // the final state follows the clicked method.
    onButton.SetInputDelegate(InputDelegate);
    offButton.SetInputDelegate(InputDelegate);

    UpdateVisibleButton();
  }

  public void Hide(bool tf) {
    onButton.Hide(tf);
    offButton.Hide(tf);
    onOffLabel.Hide(tf);
    _isHidden = tf;
    // While hidden, UpdateVisibleButton does nothing, so the state is applied once the control is
    // shown again.
    if (!_isHidden) {
      UpdateVisibleButton();
    }
  }

  void InputDelegate(ref POINTER_INFO ptr) {
    // Check for input release, on or off the button.
    if ((ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) && !(oneWay && turnedOn)) {
      SetButtonState(!turnedOn);
    }
  }

  public void SetButtonState(bool onState) {
    turnedOn = onState;
    UpdateVisibleButton();
  }

  public void TurnOn() {
    SetButtonState(true);
    if (scriptWithMethodToInvoke != null) {
      // Invoke is called even when methodToInvokeWhenOn is empty.
      scriptWithMethodToInvoke.Invoke(methodToInvokeWhenOn, 0f);
    }
  }

  public void TurnOff() {
    // Once a one-way button is on, TurnOff does nothing. The input delegate leaves it on as
    // well.
    if (!oneWay) {
      SetButtonState(false);
      if (scriptWithMethodToInvoke != null) {
        scriptWithMethodToInvoke.Invoke(methodToInvokeWhenOff, 0f);
      }
    }
  }

  // This should be called whenever the state is changed.
  private void UpdateVisibleButton() {
    if (!_isHidden) {
      if (turnedOn) {
        onButton.Hide(false);
        offButton.Hide(true);
        if (onOffLabel != null)
          onOffLabel.Text = onText;
      } else {
        onButton.Hide(true);
        offButton.Hide(false);
        if (onOffLabel != null)
          onOffLabel.Text = offText;
      }
    }
  }
}
