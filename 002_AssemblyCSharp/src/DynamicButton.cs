using System;
using UnityEngine;

public class DynamicButton : MonoBehaviour {
    public string text = "Button";
    public SpriteText buttonLabel;
    public UIButton uIButton;
    
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke;

    public NineGrid button3Grid;
    
    /// <summary>
    /// Binding in Awake means Initialize overwrites the inspector method and target, including with
    /// null.
    /// </summary>
    void Awake() {
        Initialize(text, null);
    }

    // Optionally, pass in a delegate/action to invoke when this button is clicked.
    public void Initialize(string text, Action actionToInvoke) {
        SetText(text);

        // Unlike GameButton, a null script replaces the button's existing target.
        uIButton.scriptWithMethodToInvoke = scriptWithMethodToInvoke;
        uIButton.methodToInvoke = methodToInvoke;
        uIButton.actionToInvoke = actionToInvoke;
    }
    
    public void Hide(bool hide) {
        uIButton.Hide(hide);
        buttonLabel.Hide(hide);
        
        // All three parts are hidden together so the label and background never show without the
        // button.
        button3Grid.Hide(hide);
    }
    
    // The objects that this action points to might not exist anymore when this object gets disabled. When it gets enabled it would try to refer to an object that is now null.
    void OnDisable() {
        uIButton.actionToInvoke = null;
    }

    public void SetActionToInvoke(Action actionToInvoke) {
        uIButton.actionToInvoke = actionToInvoke;
    }

    public void SetText(string text) {
        buttonLabel.Text = text;
    }
}
