/*
 * Runs the unit selection menu for one player side at a time. Initialize builds the scrollable
 * unit list once; on every call it recolours the screen for the side, locks a Peasant into the
 * selection bar and refreshes the rows. Each row is configured through OnUpdateDisplayItem and
 * reports taps back through TryToSelectUnit, UpgradeUnit, PurchaseUnit and ShowInfoForUnit. The
 * SelectedUnitsBar holds the actual choice, and UpdateRowsSelectedStatus keeps the row frames in
 * step with it. Next stores the bar's units and either opens this screen for the other side or, on
 * the right side, starts the game.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class SelectUnitsScreen : MenuScreen
{
    public AnimateItIn topAnimateIn;
    public AnimateItIn bottomAnimateIn;
    /// <summary>
    /// Next refuses to continue while fewer units than this are in the bar.
    /// </summary>
    public int minSelectedUnitsAllowed;

    public SpriteText screenCaption;
    public UIButton nextButton;
    public UIButton backButton;
    public UIButton closeButton;
    public SpriteText nextButtonLabel;

    public VirtualizedScrollList unitScrollList;
    public GameObject unitScrollListItemPrefab;

    public PackedSprite selectUnitsBarBg;
    public PackedSprite selectUnitBannerBg;
    public SelectedUnitsBar selectedUnitsBar;

    /// <summary>
    /// Set in Initialize. It gives the player colour, where Next stores the selection and whether
    /// Next starts the game.
    /// </summary>
    private PlayerSide _selectForPlayerSide;
    /// <summary>
    /// Set by the randomize button and cleared when a unit is picked by hand; Next reports it.
    /// </summary>
    private bool _randomlySelected = false;

    public PackedSprite randomizeSpriteIcon;
    public UIButton randomizeUnitsButton;

    public CurvedText curvedCaption;

    /// <summary>
    /// Set from Initialize's argument and passed on when Next opens the screen for the other side.
    /// It also changes slot counting and what tapping an invalid unit does.
    /// </summary>
    private bool _multiplayer;
    private List<UnitType> _availableUnitTypes;

    /// <summary>
    /// Guards the one-time setup in Initialize, so list items and button actions are added once
    /// however many times the screen is initialized.
    /// </summary>
    private bool _initialized = false;
    private string _orgNextButtonLabelText;

    public List<UnitType> AvailableUnitTypes
    {
        get { return _availableUnitTypes; }
    }

    void OnDestroy()
    {
    }

    #region NAV BUTTONS

    /// <summary>
    /// Back and close both log a tracking event naming this screen before navigating. Close jumps
    /// straight to the world map and clears the other screens.
    /// </summary>
    private void OnBackButtonClicked()
    {
        Dictionary<string, string> trackingInfo = new Dictionary<string, string>();
        trackingInfo["fromScreen"] = "SelectUnitsScreen";
        AppManager.Current.Track(TrackEvents.BackButton, trackingInfo);

        MenuScreenManager.Current.GoBackToPreviousMenuScreen(1);
    }

    private void OnCloseButtonClicked()
    {
        Dictionary<string, string> trackingInfo = new Dictionary<string, string>();
        trackingInfo["fromScreen"] = "SelectUnitsScreen";
        AppManager.Current.Track(TrackEvents.CloseButton, trackingInfo);

        MenuScreenManager.Current.JumpToMenuScreenAndClearOthers(MenuScreenManager.Current.worldMapScreen, 1);
    }

    #endregion

    /// <summary>
    /// True only when the unit is not already in the bar and AppManager reports it as valid.
    /// TryToSelectUnit uses this to choose between adding, removing and the unlock screen.
    /// </summary>
    private bool AllowAddingUnit(UnitType unitType)
    {
        UnitProfile unitProfile = AppManager.Current.currentPlayerProfile.GetUnitProfileByUnitType(unitType);
        if (!selectedUnitsBar.IsUnitSelectedAlready(unitType) && AppManager.Current.IsUnitValidForSelection(unitType))
        {
            return true;
        }

        return false;
    }

    private void OnRandomizeUnitsClicked()
    {
        // The event lists the units chosen before randomizing, so it is built before ClearAll.
        Dictionary<string, string> trackingInfo = new Dictionary<string, string>();

        foreach (UnitType unitType in selectedUnitsBar.GetSelectedUnits())
        {
            trackingInfo.Add(unitType.ToString(), "true");
        }
        AppManager.Current.Track(TrackEvents.UnitSelectRandomize, trackingInfo);

        selectedUnitsBar.ClearAll();
        SoundManager.Current.Play(GameSounds.RandomizeUnits);

        List<SelectedUnit> randomUnits = AppManager.Current.GetRandomRosterFromAvailableUnits();
        // Each random unit goes through TryToSelectUnit without sound, and every successful add
        // clears _randomlySelected, so the flag must be set after this loop.
        foreach (SelectedUnit selectedUnit in randomUnits)
        {
            this.TryToSelectUnit(selectedUnit.unitType, false, false);
        }
        _randomlySelected = true;
    }

    private void OnNextButtonClicked()
    {
        Dictionary<string, string> trackingInfo = new Dictionary<string, string>();

        foreach (UnitType unitType in selectedUnitsBar.GetSelectedUnits())
        {
            trackingInfo.Add(unitType.ToString(), "true");
        }

        // trackingInfo has one key per selected unit, so its count is the bar's unit count.
        // Example: with a minimum of 3 and only the Peasant selected, the message box appears and
        // nothing is stored.
        if (trackingInfo.Count  < minSelectedUnitsAllowed)
        {
            MenuScreenManager.Current.ShowMsgBox("Select soliders", "Slow down there trooper.\nWe understand your eagerness but nobody can win a battle with just peasants.", 2, "Right...");
        } else
        {
            if (_randomlySelected)
            {
                AppManager.Current.Track(TrackEvents.UnitsSelectedRandomly, trackingInfo);
            } else
            {
                AppManager.Current.Track(TrackEvents.UnitsSelected, trackingInfo);
            }
            
            

            // The opposite side, used when Next moves on from the left side.
            PlayerSide nextSide = (_selectForPlayerSide == PlayerSide.Left ? PlayerSide.Right : PlayerSide.Left);

            // Left in multiplayer writes the left player's list; every other case, including the
            // left side outside multiplayer, writes the right player's list. A multiplayer match
            // therefore runs left, then right, then battle.
            if (_selectForPlayerSide == PlayerSide.Left && AppManager.Current.activeGameSessionMode == GameSessionMode.MultiPlayer)
            {
                AppManager.Current.LeftPlayerSelectedUnits = AppManager.Current.GetSelectedUnitsListWithPlayerUpgradesBasedOnUnitTypes(selectedUnitsBar.GetSelectedUnits());
            }
            else
            {
                AppManager.Current.RightPlayerSelectedUnits = AppManager.Current.GetSelectedUnitsListWithPlayerUpgradesBasedOnUnitTypes(selectedUnitsBar.GetSelectedUnits());
            }


            if (_selectForPlayerSide == PlayerSide.Right)
            {
                this.StartGame();
            }
            else
            {
                MenuScreenManager.Current.GoToSelectUnitsScreen(nextSide, _multiplayer);
            }
        }
    }

    private void OnEnable()
    {
        // Each of these notifications changes profile state that row looks depend on, so each one
        // redraws every row. OnDisable removes the same handlers.
        Messenger.AddListener("NotifyAllLevelsUnlocked", this.OnNotifyAllLevelsUnlocked);
        Messenger<UnitType>.AddListener("NotifyUnitUpgraded", this.OnNotifyUnitUpgraded);
        Messenger<UnitType>.AddListener("NotifyUnitPurchased", this.OnNotifyUnitPurchased);


    }

    private void OnDisable()
    {
        Messenger.RemoveListener("NotifyAllLevelsUnlocked", this.OnNotifyAllLevelsUnlocked);
        Messenger<UnitType>.RemoveListener("NotifyUnitUpgraded", this.OnNotifyUnitUpgraded);
        Messenger<UnitType>.RemoveListener("NotifyUnitPurchased", this.OnNotifyUnitPurchased);
    }


    private void OnNotifyAllLevelsUnlocked()
    {
        unitScrollList.UpdateAllDisplayItems();
    }

    private void OnNotifyUnitUpgraded(UnitType unitType)
    {
        unitScrollList.UpdateAllDisplayItems();

    }

    private void OnNotifyUnitPurchased(UnitType unitType)
    {
        unitScrollList.UpdateAllDisplayItems();
        // A purchase can raise the count of purchased units, so slot availability and the
        // randomize button are recounted as well.
        UpdateSelectUnitBarSlotAvailablility();
        
    }



    public override void OnBringIn()
    {
        topAnimateIn.BringIn();
        bottomAnimateIn.BringIn();
        this.UpdateRowsSelectedStatus();
        base.OnBringIn();
    }

    public override void OnBringOut(Action doneCallback)
    {
        topAnimateIn.BringOut();
        bottomAnimateIn.BringOut();
        // The base bring-out, and with it doneCallback, waits for the bottom panel's animate-out
        // duration, so the slide-out animations play first.
        InvokeUtility.RunActionDelayed(() => base.OnBringOut(doneCallback), bottomAnimateIn.animateOutDuration, this);
        
    }

    public void Initialize(PlayerSide playerSide, bool multiplayer)
    {
        this._multiplayer = multiplayer;
        
        // only do this on first Initialization
        if (!_initialized)
        {
            // The first call sorts these nine types by the offline settings' sort index, adds them
            // to the list, wires the buttons and keeps the Next label's original text.
            UnitType[] unitTypes = new UnitType[]
            {
                UnitType.Peasant,
                UnitType.Footman,
                UnitType.Archer,
                UnitType.Knight,
                UnitType.Rogue,
                UnitType.Wizard,
                UnitType.Tank,
                UnitType.Warlock,
                UnitType.Demolition
            };

            randomizeUnitsButton.actionToInvoke = OnRandomizeUnitsClicked;
            unitScrollList.Initialize(2f, OnUpdateDisplayItem);
            _availableUnitTypes = new List<UnitType>(unitTypes);
            _availableUnitTypes.Sort(delegate(UnitType u1, UnitType u2)
                {
                    int u1Index = CRGameSettingsManager.Current.offlineGameSettings.GetUnitSortIndex(u1);
                    int u2Index = CRGameSettingsManager.Current.offlineGameSettings.GetUnitSortIndex(u2);
                    return u1Index.CompareTo(u2Index);
                });

            foreach (UnitType unitType in _availableUnitTypes)
            {
                unitScrollList.AddItem(unitType);
            }

            closeButton.actionToInvoke = () => {this.OnCloseButtonClicked(); };
            backButton.actionToInvoke = () => { this.OnBackButtonClicked(); };
            nextButton.actionToInvoke = () => { this.OnNextButtonClicked(); };
            _orgNextButtonLabelText = nextButtonLabel.Text;
        }
        _initialized = true;
        
        // init every time

        selectedUnitsBar.selectUnitsScreen = this;
        selectedUnitsBar.Initialize(AppManager.Current.GetPlayerColorForSide(playerSide));
        selectedUnitsBar.TryToAddUnit(UnitType.Peasant, true, false);
        this.UpdateSelectUnitBarSlotAvailablility();

        _selectForPlayerSide = playerSide;
        selectUnitsBarBg.PlayAnim(AppManager.Current.GetPlayerColorForSide(_selectForPlayerSide).ToString());
        selectUnitBannerBg.PlayAnim(AppManager.Current.GetPlayerColorForSide(_selectForPlayerSide).ToString());
        
        if(AppManager.Current.GetPlayerColorForSide(_selectForPlayerSide) == PlayerColor.Red) {
            foreach (SpriteText text in this.curvedCaption.GetAllCharacters())
            {
                text.SetColor(AutoSetTextColor.OutlineRed);
            }
        } else {
            foreach (SpriteText text in this.curvedCaption.GetAllCharacters())
            {
                text.SetColor(AutoSetTextColor.OutlineBlue);
            }
        }
        // Rows are refreshed only after _selectForPlayerSide is set, because OnUpdateDisplayItem
        // reads the side's colour for each row.
        unitScrollList.UpdateAllDisplayItems();

        // The Blue and Red instances swap sides when the colours switch, so the label is set both ways.
        if (_selectForPlayerSide == PlayerSide.Right)
        {
            nextButtonLabel.Text = "Battle";
        }
        else
        {
            nextButtonLabel.Text = _orgNextButtonLabelText;
        }

    }

    private void UpdateSelectUnitBarSlotAvailablility() 
    {
        
        // unitCount counts units that are unlocked, or unlocked for multiplayer in a multiplayer
        // session, and sets how many bar slots are usable. allowedCount counts those that are also
        // purchased or multiplayer-unlocked.
        int unitCount = 0;
        int allowedCount = 0;
        foreach (UnitProfile unitProfile in AppManager.Current.currentPlayerProfile.unitProfiles)
        {
            if (!unitProfile.locked || (_multiplayer && unitProfile.unlockedMultiplayer))
            {
                unitCount ++;
                if (unitProfile.purchased || (_multiplayer && unitProfile.unlockedMultiplayer)) 
                {
                    allowedCount ++;
                }                
            }
        }
        selectedUnitsBar.SetUnavailableSlotsBasedOnAvailableUnitCount(unitCount);

        // Randomize shows only when allowedCount exceeds the slot count. Example: with 5 slot
        // positions, 5 allowed units hide it and 6 show it.
        if (allowedCount <= selectedUnitsBar.buttonPositions.Count)
        {
            randomizeUnitsButton.Hide(true);
            randomizeSpriteIcon.Hide(true);
        }
        else
        {
            randomizeUnitsButton.Hide(false);
            randomizeSpriteIcon.Hide(false);
        }
    }

    /// <summary>
    /// Called by the virtualized list for each shown row. data is the UnitType that Initialize
    /// added with AddItem, and the row's selected and locked states come from the bar.
    /// </summary>
    private void OnUpdateDisplayItem(GameObject displayItem, object data, string key)
    {
        SelectUnitDisplayItem item = displayItem.GetComponent<SelectUnitDisplayItem>();
        PlayerColor playerColor = AppManager.Current.GetPlayerColorForSide(_selectForPlayerSide);
        UnitType unitType = (UnitType)data;
        item.Initialize(unitType, selectedUnitsBar.IsUnitSelectedAlready(unitType), selectedUnitsBar.IsUnitSelectionLocked(unitType), playerColor,this );
       
    }

    public void UpdateRowsSelectedStatus()
    {
        // Updates only the selected frame of each row; items without a SelectUnitDisplayItem are
        // skipped.
        List<VirtualizedListItem> allItems = unitScrollList.GetAllDisplayItems();
        foreach (VirtualizedListItem listItem in allItems)
        {
            SelectUnitDisplayItem unitDisplayItem = listItem.GetComponentInChildren<SelectUnitDisplayItem>();
            if (unitDisplayItem != null)
            {
                unitDisplayItem.SetSelected(selectedUnitsBar.IsUnitSelectedAlready(unitDisplayItem.UnitType));
            }
        }
    }

    private void GoBack()
    {
        // Like OnBackButtonClicked, but it first stops and clears every confetti particle system.
        ConfettiParticleSystem.Current.StopAndClearAllParticleSystems();
        Dictionary<string, string> trackingInfo = new Dictionary<string, string>();
        trackingInfo["fromScreen"] = "SelectUnitsScreen";
        AppManager.Current.Track(TrackEvents.BackButton, trackingInfo);

        MenuScreenManager.Current.GoBackToPreviousMenuScreen(1);
    }

    /// <summary>
    /// A tap adds the unit when AllowAddingUnit permits, removes it when it is in the bar and not
    /// locked, or, in multiplayer, opens the unlock levels screen for a unit that is neither
    /// selected nor valid. Any other case, such as a locked selection, does nothing. lockDown is
    /// passed through as the bar's locked flag.
    /// </summary>
    public void TryToSelectUnit(UnitType unitType, bool lockDown, bool playSelectSound)
    {
        UnitProfile unitProfile = AppManager.Current.currentPlayerProfile.GetUnitProfileByUnitType(unitType);
        if (this.AllowAddingUnit(unitType))
        {
            if (selectedUnitsBar.TryToAddUnit(unitType, lockDown, false))
            {
                // Only a successful add clears the flag, so a hand-picked unit makes Next report a
                // manual selection.
                _randomlySelected = false; 
                if (playSelectSound)
                {
                    SoundManager.Current.Play(GameSounds.UnitSelectedInMenu);
                }
            }

        }
        else if (selectedUnitsBar.IsUnitSelectedAlready(unitType) && !selectedUnitsBar.IsUnitSelectionLocked(unitType))
        {
            selectedUnitsBar.TryToRemoveUnitIfNotLocked(unitType);

        }
        else if (!selectedUnitsBar.IsUnitSelectedAlready(unitType) && !AppManager.Current.IsUnitValidForSelection(unitType) && _multiplayer)
        {
            MenuScreenManager.Current.GoToUnlockLevelsScreen();

        }
        
    }

    public void UpgradeUnit(UnitType unitType)
    {
        // Upgrade, purchase and info requests all open the same unit info screen, coloured for the
        // side being chosen.
        MenuScreenManager.Current.OpenUnitInfoScreen(unitType, AppManager.Current.GetPlayerColorForSide(_selectForPlayerSide));
    }

    public void PurchaseUnit(UnitType unitType)
    {
        MenuScreenManager.Current.OpenUnitInfoScreen(unitType, AppManager.Current.GetPlayerColorForSide(_selectForPlayerSide));
    }

    public void ShowInfoForUnit(UnitType unitType)
    {
        MenuScreenManager.Current.OpenUnitInfoScreen(unitType, AppManager.Current.GetPlayerColorForSide(_selectForPlayerSide));
    }

    private void StartGame()
    {
       MenuScreenManager.Current.StartGame();
    }

}
