/*
 * Offers a single in-app purchase that unlocks all maps, shows its store price when one is
 * available, and goes back two screens on success. While a purchase is in flight, the _purchasing
 * flag blocks a second purchase and the close button. The purchase callback then hides the
 * progress dialog, clears the flag and re-enables the button before it handles the result.
 */
using UnityEngine;
using System;

public class UnlockLevelsScreen : MenuScreen
{
    public AnimateItIn topAnimateIn;
    public Material unlockScreenMaterial;
    public UIActionBtn purchaseButton;
    public SpriteText purchaseLabel;
    public UIActionBtn closeButton;
    
    /**********************
     * The MenuScreenManager is expected to call this Initialize when it pushes this screen onto the stack
     */
    public void Initialize()
    {
        purchaseButton.actionToInvoke = OnPurchaseButtonPressed;
        closeButton.actionToInvoke = OnCloseButtonPressed;
        IAP unlockIAP = IAPManager.Current.GetIAPFromProductIdentifier("castleraid2.unlockmultiplayer");
        // The price label keeps its existing text unless the store returned a non-empty formatted
        // price.
        if(unlockIAP != null && unlockIAP.ServerData != null && unlockIAP.ServerData.formattedPrice != null && unlockIAP.ServerData.formattedPrice != string.Empty){
            purchaseLabel.Text = unlockIAP.ServerData.formattedPrice;  
        }
		// A fresh Initialize starts with no progress dialog showing, purchases allowed and the
		// button enabled.
		HideLoading();
		_purchasing = false;
        purchaseButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
    }
    
    bool _purchasing;
    
    /* UI Event Handlers */
    public void OnPurchaseButtonPressed()
    {
        if(!_purchasing)
        {
            _purchasing = true;
            purchaseButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            EtceteraAndroid.showProgressDialog("Unlock", "Processing your request");
            IAPManager.Current.PurchaseIAP("castleraid2.unlockmultiplayer", (PurchaseStatus ps)=>
            {
                HideLoading();
                _purchasing = false;
                purchaseButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                if (ps.success)
                {
                    AppManager.Current.currentPlayerProfile.UnlockAllMaps();
                    MenuScreenManager.Current.GoBackToPreviousMenuScreen(2);
                }
                else if (ps.statusType != PurchaseStatusType.Cancelled)
                {
                    MenuScreenManager.Current.ShowMsgBox("Whoops!", "We're sorry but something went *cough* wrong.\nWe could not unlock the content for you.\nError: " + ps.statusType, 2, () => { }, "Gotya!");
                }
            });
        }
    }
    
    private void HideLoading()
    {
        EtceteraAndroid.hideProgressDialog();       
    }
    
    public void OnCloseButtonPressed()
    {
        if(!_purchasing)
        {
            MenuScreenManager.Current.GoBackToPreviousMenuScreen(2);
        }
    }

    /* Animations */    
    public override void OnBringIn()
    {
        topAnimateIn.BringIn();
        base.OnBringIn();
    }

    public override void OnBringOut(Action doneCallback)
    {
        topAnimateIn.BringOut();

        // Delays the base bring-out by the animation's out duration, so the caller's callback runs
        // after the animation.
        InvokeUtility.RunActionDelayed(
            ()=> {
                    base.OnBringOut(doneCallback);
                }
            , topAnimateIn.animateOutDuration, this);
    }
}
