/*
 * Shows one unit type's name, description, a 3D card and an action button that buys or upgrades
 * the unit for the current player profile, or hides the button when only information applies.
 * Initialize reads the unit settings and profile, computes the next upgrade level, then picks a
 * mode. UpdateScreenType chooses among SetAsInfo, SetAsUpgrade and SetAsBuy, and each of these
 * rewires the action button, the cost label and the next-upgrade bar. The button handlers change
 * the profile and send tracking events; after an upgrade they refresh the mode in place, after a
 * purchase they leave the screen. The card is created in Initialize and destroyed only after the
 * bring-out animation has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitInfoScreen : MenuScreen
{
    public AnimateItIn topAnimateIn;
    public GameObject unitInfoCardPrefab;
    public Transform unitInfoCardPosition;
	
	public SpriteText unitNameLabel;
	public SpriteText unitDescription;
    public SpriteText nextUpgradeLabel;
    public UnitLevelStarBar nextUpgradeStarBar;
    public SpriteText nextUpgradeDescription;
	public UIActionBtn closeButton;
    public UIActionBtn actionButton;
	public PackedSprite costIcon;
	public SpriteText costLabel;
	
    /// <summary>
    /// Captured once in Initialize from the active session mode. In multiplayer the upgrade mode is
    /// never chosen and the card is shown at level 0.
    /// </summary>
    private bool _multiPlayer;
	
	// the one we are showing info about
	private UnitType _shownForUnitType;
	
	// 3d Model Card
	private UnitInfoCard _unitInfoCard;
	
	// Unit info
	private UnitTypeInfo _unitTypeInfo;
	
	// Unit profile
	private UnitProfile _unitProfile;
	
    //Unit upgrade settings
    private UnitUpgradeSettings _nextLevelUnitUpgradeSettings;

    /// <summary>
    /// Set by UpdateScreenType only for a single-player unit that is unlocked but not bought;
    /// Initialize reads it afterwards to choose the card's last argument.
    /// </summary>
    private bool _isWaitingToBePurchased;

    /// <summary>
    /// Must run before the screen is used, because every other method reads the profile, settings
    /// and card set here. The unit settings and profile for unitType are read without null checks,
    /// so both must exist.
    /// </summary>
    public void Initialize(UnitType unitType, PlayerColor color)
    {
        _isWaitingToBePurchased = false;
		_shownForUnitType = unitType;
		_multiPlayer = AppManager.Current.activeGameSessionMode == GameSessionMode.MultiPlayer;
		
		// Get Unit Info
		_unitTypeInfo = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(_shownForUnitType);
		
		// Get Unit Profile
		_unitProfile = AppManager.Current.currentPlayerProfile.GetUnitProfileByUnitType(_shownForUnitType);

        // Must come before UpdateScreenType, which uses the next-level settings computed here to
        // choose between upgrade and info.
        UpdateNextUpgradeLevel();
		
		// Setup text
		unitNameLabel.Text = _unitTypeInfo.GetUnitFormatedName(color);
        unitDescription.Text = _unitTypeInfo.unitDescription;
		
		// set up card
		UpdateScreenType();
		
		// Instantiate a unit card
     	_unitInfoCard = InstantiateUtility.Instantiate<UnitInfoCard>(unitInfoCardPrefab, false);
			
        // Runs after UpdateScreenType so _isWaitingToBePurchased is already set. In multiplayer
        // the card always gets level 0 and true, whatever the profile's level.
        if (_multiPlayer)
        {
            _unitInfoCard.Initialize(_unitTypeInfo, 0, color, true);
        }
        else
        {
            if(_isWaitingToBePurchased){
                _unitInfoCard.Initialize(_unitTypeInfo, _unitProfile.upgradeLevel, color, true);
            }else{
                _unitInfoCard.Initialize(_unitTypeInfo, _unitProfile.upgradeLevel, color, false);
            }
        }

        // set parent
        _unitInfoCard.transform.parent = unitInfoCardPosition;
		_unitInfoCard.transform.localPosition = Vector3.zero;
		_unitInfoCard.transform.localRotation = Quaternion.identity;
		// Replaces the identity rotation just set with a fixed world-space yaw. Because
		// eulerAngles is in world space, the result does not depend on the parent's rotation.
		_unitInfoCard.transform.eulerAngles = new Vector3(0,355,0);
		
		// connect close button action to invoke
		closeButton.actionToInvoke = GoBack;
    }
	
	/// <summary>
	/// Case table: in multiplayer, an unlocked and unbought unit gets Buy and every other unit gets
	/// Info. In single player, an unlocked and bought unit gets Upgrade if a next level exists and
	/// Info at the maximum level; an unlocked but unbought unit gets Buy and raises the waiting
	/// flag; a locked unit gets Info.
	/// </summary>
	private void UpdateScreenType()
	{
		// Cleared first so that only the single-player Buy branch below leaves the flag true.
		_isWaitingToBePurchased = false;
		
	    if (_multiPlayer)
		{
            if (!_unitProfile.locked  && !_unitProfile.purchased)
            {
     			SetAsBuy();
            }
            else
            {
    			SetAsInfo();
            }
		}
		else
		{
            if (!_unitProfile.locked  && _unitProfile.purchased)
			{
			    if(_nextLevelUnitUpgradeSettings==null){			
                    SetAsInfo();
                }else{
                    SetAsUpgrade();
                }
			}
            else if (!_unitProfile.locked  && !_unitProfile.purchased)
            {
                _isWaitingToBePurchased = true;
     			SetAsBuy();
            }
			else
			{
				SetAsInfo();
			}	
		}
	}

    /// <summary>
    /// Leaves the settings null at or above the maximum level. Example: with a maximum of 3, level
    /// 2 loads the settings for level 3, while level 3 yields null. A null value turns a bought
    /// single-player unit's mode into Info and hides the next-upgrade bar.
    /// </summary>
    private void UpdateNextUpgradeLevel()
    {
        _nextLevelUnitUpgradeSettings = null;
        if (_unitProfile.upgradeLevel < CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitUpgradesMaxSettings(_shownForUnitType))
        {
            int nextLevel = _unitProfile.upgradeLevel + 1;
            _nextLevelUnitUpgradeSettings = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitUpgradeSettingsForUpgradeLevel(_unitTypeInfo.unitType, nextLevel);
        }
    }

	/// <summary>
	/// Clears the handler as well as hiding the button, so no earlier Buy or Upgrade action stays
	/// attached.
	/// </summary>
	private void SetAsInfo()
	{
        UpdateNextUpgradebar(false);
		actionButton.actionToInvoke = null;
		
		actionButton.Hide(true);
		costLabel.Hide(true);
		costIcon.Hide(true);
	}
	
	private void SetAsUpgrade()
	{
        UpdateNextUpgradebar(true);
		actionButton.Hide(false);
		actionButton.actionToInvoke = UpgradeUnit;

        // When there is no next level, the cost label keeps whatever text it already had.
        if(_nextLevelUnitUpgradeSettings != null){
            costLabel.Text = _nextLevelUnitUpgradeSettings.upgradeCost.ToString();
        }
		
		costLabel.Hide(false);
		costIcon.Hide(false);
	}

	/// <summary>
	/// Shows the purchase cost instead of an upgrade cost, and keeps the next-upgrade bar hidden
	/// because the unit is not purchased yet.
	/// </summary>
	private void SetAsBuy()
	{
        UpdateNextUpgradebar(false);
        actionButton.Hide(false);
		actionButton.actionToInvoke = PurchaseUnit;
		
		if (_unitTypeInfo != null)
		{
			costLabel.Text = _unitTypeInfo.purchaseUnlockCost.ToString();
		}
		
		costLabel.Hide(false);
		costIcon.Hide(false);
	}

    /// <summary>
    /// Even with show set to true, the bar hides itself when no next level exists. Otherwise its
    /// stars are set to the next level's number, with the remaining stars left visible.
    /// </summary>
    private void UpdateNextUpgradebar(bool show)
    {
        if (show)
        {
            if (_nextLevelUnitUpgradeSettings == null)
            {
                nextUpgradeStarBar.Hide(true);
                nextUpgradeLabel.Hide(true);
                nextUpgradeDescription.Hide(true);
            }
            else
            {
                nextUpgradeStarBar.Hide(false);
                nextUpgradeStarBar.SetStars(_nextLevelUnitUpgradeSettings.upgradeLevel, false);
                nextUpgradeLabel.Hide(false);
                nextUpgradeDescription.Hide(false);
                nextUpgradeDescription.Text = _nextLevelUnitUpgradeSettings.upgradeDescription;
            }
        }
        else
        {
            nextUpgradeStarBar.Hide(true);
            nextUpgradeLabel.Hide(true);
            nextUpgradeDescription.Hide(true);
        }
    }

    public override void OnBringIn()
    {
        topAnimateIn.BringIn();
        base.OnBringIn();
    }

    /// <summary>
    /// Waits for the top animation's out duration before destroying the card and calling the base,
    /// so doneCallback is reached only after the card is gone.
    /// </summary>
    public override void OnBringOut(Action doneCallback)
    {
        topAnimateIn.BringOut();

        InvokeUtility.RunActionDelayed( () =>
                {
                    if(_unitInfoCard!=null){
                        InstantiateUtility.Destroy(_unitInfoCard.gameObject);
                        _unitInfoCard=null;
                    }

                    base.OnBringOut(doneCallback);
                }, topAnimateIn.animateOutDuration, this);
    }

    /// <summary>
    /// Always sends a close event. It also sends an upgrade-cancelled event whenever settings exist
    /// for the level after the unit's current one, whatever mode the screen was in.
    /// </summary>
    void CloseScreen(){
        // close event for tracking
        Dictionary<string, string> closeInfo = new Dictionary<string, string>
        {
            { "fromScreen", "UnitInfoScreen" }
        };

        AppManager.Current.Track(TrackEvents.CloseButton, closeInfo);

        UnitProfile unitProfile = AppManager.Current.currentPlayerProfile.GetUnitProfileByUnitType(_shownForUnitType);
        
        if( unitProfile != null ){
            UnitUpgradeSettings nextLevelSetting = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitUpgradeSettingsForUpgradeLevel(_shownForUnitType, unitProfile.upgradeLevel+1);
            
            if( nextLevelSetting != null ){
                // track cancelled after upgrade is possible
                Dictionary<string, string> upgradeStatus = new Dictionary<string, string>
                {
                    { "unit", _shownForUnitType.ToString() },
                    { "unitUpgradeLevel", unitProfile.upgradeLevel.ToString() },
                    { "cost", nextLevelSetting.upgradeCost.ToString() },
                    { "balance", AppManager.Current.currentPlayerProfile.GoldBars.ToString() },
                    { "level", AppManager.Current.currentLevel.ToString() }
                };
                
                // Adds one key per unit profile holding its upgrade level. The indexer overwrites
                // instead of throwing if a name repeats or matches a key already present.
                foreach(UnitProfile up in AppManager.Current.currentPlayerProfile.unitProfiles){
                    upgradeStatus[up.unitType.ToString()] = up.upgradeLevel.ToString();
                }
                
                AppManager.Current.Track(TrackEvents.UnitUpgradeCancelled, upgradeStatus);
            }
        }
    }

    /// <summary>
    /// Shared by the close button and by a successful purchase.
    /// </summary>
    void GoBack()
    {
        CloseScreen();
        
        // clean up any confetti before we change screens
        ConfettiParticleSystem.Current.StopAndClearAllParticleSystems();
        
        // close out money bar
        MenuScreenManager.Current.CloseMoneyBar();
        
        // go back to previous menu screen
        MenuScreenManager.Current.GoBackToPreviousMenuScreen(2); // make sure we go back two when goind back from this screen, otherwise new upgrade won't show up when we open it
    }

    /// <summary>
    /// TryToUpgradeUnit returns -1 on failure, which is answered with the message box at the end.
    /// Any other value is taken as the unit's new level.
    /// </summary>
    void UpgradeUnit()
    {
        // save current upgrade level
        int currentLevel = AppManager.Current.currentPlayerProfile.GetUnitProfileByUnitType(_shownForUnitType).upgradeLevel;
        
        // try to upgrade the unit
        int newUpgradeLevel = AppManager.Current.currentPlayerProfile.TryToUpgradeUnit(_shownForUnitType);
		
        // Read before the branch; it is compared with the new level below to decide whether the
        // button stays in upgrade mode.
        int maxUpgradeLevel = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitUpgradesMaxSettings(_shownForUnitType);

        if (newUpgradeLevel != -1)
		{
			//UI needs to update
			Messenger<UnitType>.Invoke("NotifyUnitUpgraded", _shownForUnitType);
			
			// track upgrade succesful
            UnitProfile unitProfile = AppManager.Current.currentPlayerProfile.GetUnitProfileByUnitType(_shownForUnitType);
            
            if( unitProfile != null ){
                
                UnitUpgradeSettings upgradeSetting = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitUpgradeSettingsForUpgradeLevel(_shownForUnitType, newUpgradeLevel);
                
                // The upgrade event is sent only when settings exist for the new level.
                if( upgradeSetting != null ){
                    Dictionary<string, string> upgradeStatus = new Dictionary<string, string>
                    {
                        { "unit", unitProfile.unitType.ToString() },
                        { "unitUpgradeLevel", unitProfile.upgradeLevel.ToString() },
                        { "balance", AppManager.Current.currentPlayerProfile.GoldBars.ToString() },
                        { "level", AppManager.Current.currentLevel.ToString() }
                    };
                                        
                    foreach(UnitProfile up in AppManager.Current.currentPlayerProfile.unitProfiles){
                        upgradeStatus[up.unitType.ToString()] = up.upgradeLevel.ToString();
                    }
                    
                    AppManager.Current.Track(TrackEvents.UnitUpgraded, upgradeStatus);
                }
            }

            // show level up fx
            if (currentLevel < newUpgradeLevel)
            {
                // new level
                // spawn confetti
                for (int i=1; i<=_unitInfoCard.unitLevelStarBar.stars.Count; i++)
                {
                    // Stars are counted from 1, so star i sits at index i-1. Example: going from
                    // level 1 to level 2 with five stars spawns confetti only at i = 2, which is
                    // the second star.
                    if (i > currentLevel && i <= newUpgradeLevel)
                    {
                        ConfettiParticleSystem.Current.SpawnConfetti(_unitInfoCard.unitLevelStarBar.stars[i-1].transform.position, 100);
                    }
                }
                
                // play sound
                SoundManager.Current.Play(GameSounds.LevelUnlocked);
                
                // update next upgrade level
                _unitInfoCard.unitLevelStarBar.SetStars(newUpgradeLevel, false);
                // Recomputed before the button is refreshed, so SetAsUpgrade shows the cost and
                // bar of the level after the new one.
                UpdateNextUpgradeLevel();
                
                // update action button based on if upgrade level is the same as max or not
                if (newUpgradeLevel < maxUpgradeLevel)
                {
                    SetAsUpgrade();
                }
                else
                {
                    // At the maximum level the bar is hidden, and UpdateScreenType works out the
                    // mode again from the profile and the recomputed next-level settings.
                    UpdateNextUpgradebar(false);
                    UpdateScreenType();
                }
            }
		}
		else
		{
			MenuScreenManager.Current.ShowMsgBox("UPGRADE UNIT", "You don't have enough rubies to upgrade this unit. Fight some battles to earn more!", 3, "Gotya!");
		}
    }

    /// <summary>
    /// Sends a start event before trying. On success it tracks the purchase, broadcasts
    /// NotifyUnitPurchased for other UI and leaves through GoBack; on failure it tracks an error
    /// and shows a message box. Both outcome events carry the balance after the attempt and each
    /// profile's upgrade level.
    /// </summary>
    void PurchaseUnit()
    {
        UnitProfile unitProfile = AppManager.Current.currentPlayerProfile.GetUnitProfileByUnitType(_shownForUnitType);
        
        // track start
        Dictionary<string, string> purchaseStatus = new Dictionary<string, string>
        {
            { "balance", AppManager.Current.currentPlayerProfile.GoldBars.ToString() },
            { "level", AppManager.Current.currentLevel.ToString() },
            { "unit", _shownForUnitType.ToString() }
        };
        
        AppManager.Current.Track(TrackEvents.UnitPurchaseStarted, purchaseStatus);
        
        // try to purchase the unit
        if (AppManager.Current.currentPlayerProfile.TryToPurchaseUnit(_shownForUnitType))
        {
			unitProfile = AppManager.Current.currentPlayerProfile.GetUnitProfileByUnitType(_shownForUnitType);
			
			// track purchase succesful
            Dictionary<string, string> statusArguments = new Dictionary<string, string>
            {
                { "balance", AppManager.Current.currentPlayerProfile.GoldBars.ToString() },
                { "level", AppManager.Current.currentLevel.ToString() },
                { "unit", _shownForUnitType.ToString() }
            };
			
            foreach(UnitProfile up in AppManager.Current.currentPlayerProfile.unitProfiles){
                statusArguments[up.unitType.ToString()] = up.upgradeLevel.ToString();
            }
            
            AppManager.Current.Track(TrackEvents.UnitPurchaseSuccessful, statusArguments);
			
            //UI needs to update
            Messenger<UnitType>.Invoke("NotifyUnitPurchased", _shownForUnitType);
			
			// Leaving at once means this screen never switches to upgrade mode after a purchase.
			GoBack();
        }
		else
		{
			// track error
            Dictionary<string, string> statusArguments = new Dictionary<string, string>
            {
                { "balance", AppManager.Current.currentPlayerProfile.GoldBars.ToString() },
                { "level", AppManager.Current.currentLevel.ToString() },
                { "unit", _shownForUnitType.ToString() }
            };
			
            foreach(UnitProfile up in AppManager.Current.currentPlayerProfile.unitProfiles){
                statusArguments[up.unitType.ToString()] = up.upgradeLevel.ToString();
            }
            
            AppManager.Current.Track(TrackEvents.UnitPurchaseError, statusArguments);
			
			MenuScreenManager.Current.ShowMsgBox("PURCHASE UNIT", "You don't have enough rubies to purchase this unit. Fight some battles to earn more!", 3, "Gotya!");
		}
    }
}
