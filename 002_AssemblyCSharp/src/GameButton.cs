using System;
using UnityEngine;

public class GameButton : MonoBehaviour {
  public string text = "Button";
  public SpriteText buttonLabel;
  public UIButton uIButton;

  public MonoBehaviour scriptWithMethodToInvoke;
  public string methodToInvoke;

  private bool initialized;
  
  void Start() {
    // Start binds the inspector text and no action, unless Initialize has already run.
    if (!initialized) {
      Initialize(text, null);
    }
  }

  // Optionally, pass in a delegate/action to invoke when this button is clicked.
  public void Initialize(string text, Action actionToInvoke) {
    initialized = true;
    SetText(text);
    
    // A null script keeps whatever target the UIButton already had. methodToInvoke is always
    // overwritten.
    if (scriptWithMethodToInvoke != null) {
      uIButton.scriptWithMethodToInvoke = scriptWithMethodToInvoke;
    }
    uIButton.methodToInvoke = methodToInvoke;
    uIButton.actionToInvoke = actionToInvoke;
  }

  // The objects that this action points to might not exist anymore when this object gets disabled. When it gets enabled it would try to refer to an object that is now null.
  void OnDisable() {
    uIButton.actionToInvoke = null;
  }

  public void SetText(string text) {
    buttonLabel.Text = text;
  }
  
  public void Hide(bool hide) {
    buttonLabel.Hide(hide);
    uIButton.Hide(hide);
  }
}
