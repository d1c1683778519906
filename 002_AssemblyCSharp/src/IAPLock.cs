/*
 * Switches a set of UI elements between a locked and an unlocked look, and fills labels with a
 * product's display name and price taken from IAPManager. Start subscribes to the IAP server-data
 * message, applies the starting state from unlockedFromStart and fills the labels; OnDestroy
 * removes that same subscription. Lock and Unlock set _isLocked and call the six Hide methods in
 * opposite pairs, so each element group is visible in only one of the two states. Buttons are
 * hidden by moving and disabling them, while sprites and texts only change alpha.
 */
using UnityEngine;

public class IAPLock : MonoBehaviour
{
    public bool unlockedFromStart;

    public PackedSprite[] visibleSpritesWhenLocked;

    public PackedSprite[] visibleSpritesWhenUnlocked;

    public UIActionBtn[] visibleButtonsWhenLocked;

    public UIActionBtn[] visibleButtonsWhenUnlocked;

    public SpriteText[] visibleSpriteTextsWhenLocked;

    public SpriteText[] visibleSpriteTextsWhenUnlocked;

    public SpriteText[] iapLabelsToUpdate;

    public string iapProductId;

    /// <summary>
    /// Starts true, but Start always overwrites it; IsLocked reports whichever of Lock or Unlock
    /// ran last.
    /// </summary>
    private bool _isLocked = true;

    /// <summary>
    /// Both colors share RGB 0.5 and differ only in alpha, so hiding or showing a sprite or text
    /// changes only its transparency.
    /// </summary>
    private Color _invisible = new Color(0.5f, 0.5f, 0.5f, 0f);

    private Color _visible = new Color(0.5f, 0.5f, 0.5f, 1f);

    public bool IsLocked
    {
        get
        {
            return this._isLocked;
        }
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener("NotifyIAPsUpdatedWithServerData", new Callback(this.OnNotifyIAPProductListReceived));
    }

    private void Start()
    {
        // The listener is added before the first label fill so server data that arrives later also
        // refreshes the labels; OnDestroy removes it by the same message name and method.
        Messenger.AddListener("NotifyIAPsUpdatedWithServerData", new Callback(this.OnNotifyIAPProductListReceived));
        if (this.unlockedFromStart)
        {
            this.Unlock();
        }
        else
        {
            this.Lock();
        }
        this.UpdateIAPLabel();
    }

    /// <summary>
    /// Reapplies the current _isLocked state to every element group and refreshes the labels; it
    /// never changes the state itself.
    /// </summary>
    public void UpdateLocks()
    {
        if (this._isLocked)
        {
            this.Lock();
        }
        else
        {
            this.Unlock();
        }
        this.UpdateIAPLabel();
    }

    private void OnNotifyIAPProductListReceived()
    {
        this.UpdateIAPLabel();
    }

    /// <summary>
    /// Looks up the IAP by iapProductId; when none is found the labels keep their text. Slot 0 gets
    /// the display name and slot 1 the formatted server price; with slot 0 empty only the price is
    /// written, and with slot 1 empty nothing is written. Indexes 0 and 1 are both read, so the
    /// array needs at least two entries.
    /// </summary>
    private void UpdateIAPLabel()
    {
        IAP iAPFromProductIdentifier = IAPManager.Current.GetIAPFromProductIdentifier(this.iapProductId);
        if (iAPFromProductIdentifier != null)
        {
            if (this.iapLabelsToUpdate[0] != null && this.iapLabelsToUpdate[1] != null)
            {
                this.iapLabelsToUpdate[0].Text = iAPFromProductIdentifier.displayName;
                this.iapLabelsToUpdate[1].Text = iAPFromProductIdentifier.ServerData.formattedPrice;
            }
            else if (this.iapLabelsToUpdate[0] == null && this.iapLabelsToUpdate[1] != null)
            {
                this.iapLabelsToUpdate[1].Text = iAPFromProductIdentifier.ServerData.formattedPrice;
            }
        }
    }

    public void PerformIAP()
    {
    }

    private void Unlock()
    {
        this._isLocked = false;
        this.HideLockedButtons(true);
        this.HideLockedSprites(true);
        this.HideLockedSpriteTexts(true);
        this.HideUnlockedButtons(false);
        this.HideUnlockedSprites(false);
        this.HideUnlockedSpriteTexts(false);
    }

    private void Lock()
    {
        this._isLocked = true;
        this.HideLockedButtons(false);
        this.HideLockedSprites(false);
        this.HideLockedSpriteTexts(false);
        this.HideUnlockedButtons(true);
        this.HideUnlockedSprites(true);
        this.HideUnlockedSpriteTexts(true);
    }

    /// <summary>
    /// Hidden buttons drop to local y -10 and are disabled; shown buttons return to y 0 and are
    /// enabled again. x and z are kept, so a button placed at any other y ends at 0 once shown.
    /// </summary>
    public void HideLockedButtons(bool hide)
    {
        UIActionBtn[] array = this.visibleButtonsWhenLocked;
        for (int i = 0; i < array.Length; i++)
        {
            UIActionBtn uIActionBtn = array[i];
            if (hide)
            {
                uIActionBtn.transform.localPosition = new Vector3(uIActionBtn.transform.localPosition.x, -10f, uIActionBtn.transform.localPosition.z);
            }
            else
            {
                uIActionBtn.transform.localPosition = new Vector3(uIActionBtn.transform.localPosition.x, 0f, uIActionBtn.transform.localPosition.z);
            }
            uIActionBtn.controlIsEnabled = !hide;
        }
    }

    public void HideUnlockedButtons(bool hide)
    {
        UIActionBtn[] array = this.visibleButtonsWhenUnlocked;
        for (int i = 0; i < array.Length; i++)
        {
            UIActionBtn uIActionBtn = array[i];
            if (hide)
            {
                uIActionBtn.transform.localPosition = new Vector3(uIActionBtn.transform.localPosition.x, -10f, uIActionBtn.transform.localPosition.z);
            }
            else
            {
                uIActionBtn.transform.localPosition = new Vector3(uIActionBtn.transform.localPosition.x, 0f, uIActionBtn.transform.localPosition.z);
            }
            uIActionBtn.controlIsEnabled = !hide;
        }
    }

    /// <summary>
    /// Sprite and text hiders only swap between _invisible and _visible; these elements stay in
    /// place and stay enabled.
    /// </summary>
    public void HideLockedSprites(bool hide)
    {
        PackedSprite[] array = this.visibleSpritesWhenLocked;
        for (int i = 0; i < array.Length; i++)
        {
            PackedSprite packedSprite = array[i];
            if (hide)
            {
                packedSprite.SetColor(this._invisible);
            }
            else
            {
                packedSprite.SetColor(this._visible);
            }
        }
    }

    public void HideUnlockedSprites(bool hide)
    {
        PackedSprite[] array = this.visibleSpritesWhenUnlocked;
        for (int i = 0; i < array.Length; i++)
        {
            PackedSprite packedSprite = array[i];
            if (hide)
            {
                packedSprite.SetColor(this._invisible);
            }
            else
            {
                packedSprite.SetColor(this._visible);
            }
        }
    }

    public void HideUnlockedSpriteTexts(bool hide)
    {
        SpriteText[] array = this.visibleSpriteTextsWhenUnlocked;
        for (int i = 0; i < array.Length; i++)
        {
            SpriteText spriteText = array[i];
            if (hide)
            {
                spriteText.SetColor(this._invisible);
            }
            else
            {
                spriteText.SetColor(this._visible);
            }
        }
    }

    public void HideLockedSpriteTexts(bool hide)
    {
        SpriteText[] array = this.visibleSpriteTextsWhenLocked;
        for (int i = 0; i < array.Length; i++)
        {
            SpriteText spriteText = array[i];
            if (hide)
            {
                spriteText.SetColor(this._invisible);
            }
            else
            {
                spriteText.SetColor(this._visible);
            }
        }
    }
}
