/*
 * Manages a two-tab panel. Selecting a tab disables and raises its button, leaves only its content
 * parent active, and runs that tab's optional callback. Initialize stores the callbacks.
 * SetTabActive can also be called from outside, and Start selects tab 1 once the original button
 * height is recorded.
 */
using UnityEngine;

public class PanelTabs : MonoBehaviour
{
    public UIActionBtn tab1Button;
    public UIActionBtn tab2Button;

    public GameObject tab1ContentParent;
    public GameObject tab2ContentParent;
    
    bool _isTab1Selected = true;
    /// <summary>
    /// The rest height shared by both tab buttons, taken from tab 1 in Start.
    /// </summary>
    float _originalTabLocalY;

    System.Action _tab1SelectedCallback;
    System.Action _tab2SelectedCallback;
    
    public bool IsTab1Selected
    {
        get { return _isTab1Selected; }
    }
    
    void Start()
    {
        // This is recorded before the first SetTabActive so that the raise is measured from the
        // unshifted height.
        _originalTabLocalY = tab1Button.transform.localPosition.y;
        tab1Button.actionToInvoke = OnTab1ButtonPressed;
        tab2Button.actionToInvoke = OnTab2ButtonPressed;
        
        SetTabActive(1);
    }
    
    public void Initialize(System.Action tab1SelectedCallback, System.Action tab2SelectedCallback)
    {
        _tab1SelectedCallback = tab1SelectedCallback;
        _tab2SelectedCallback = tab2SelectedCallback;
    }
    
    void OnTab1ButtonPressed()
    {
        SetTabActive(1);
    }
    
    void OnTab2ButtonPressed()
    {
        SetTabActive(2);
    }
    
    /// <summary>
    /// Values other than 1 and 2 do nothing. Disabling the selected button keeps it from being
    /// pressed again. Content is switched before the callback runs, so the callback sees its own
    /// tab active.
    /// </summary>
    public void SetTabActive(int tabPage)
    {
        if (tabPage == 1)
        {
            tab1Button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            tab2Button.SetControlState(UIButton.CONTROL_STATE.NORMAL);

            // Raises the selected tab 0.1 above the rest height.
            tab1Button.transform.localPosition = new Vector3(tab1Button.transform.localPosition.x, 
                _originalTabLocalY + 0.1f, 
                tab1Button.transform.localPosition.z);
            tab2Button.transform.localPosition = new Vector3(tab2Button.transform.localPosition.x, 
                _originalTabLocalY, 
                tab2Button.transform.localPosition.z);
                
            _isTab1Selected = true;
            
            UpdateActiveTabContent();
            
            // A callback is null until Initialize supplies it. If Initialize ran before Start,
            // Start's own selection fires the tab-1 callback.
            if (_tab1SelectedCallback != null)
            {
                _tab1SelectedCallback();
            }
        }
        else if (tabPage == 2)
        {
            tab1Button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            tab2Button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
 
            tab1Button.transform.localPosition = new Vector3(tab1Button.transform.localPosition.x, 
                _originalTabLocalY, 
                tab1Button.transform.localPosition.z);
            tab2Button.transform.localPosition = new Vector3(tab2Button.transform.localPosition.x, 
                _originalTabLocalY + 0.1f, 
                tab2Button.transform.localPosition.z);
   
            _isTab1Selected = false;
            
            UpdateActiveTabContent();
            
            if (_tab2SelectedCallback != null)
            {
                _tab2SelectedCallback();
            }
        }
    }
    
    void UpdateActiveTabContent()
    {
        // Exactly one of the two content parents is active at any time.
        tab1ContentParent.SetActive(_isTab1Selected);
        tab2ContentParent.SetActive(!_isTab1Selected);
    }
}
