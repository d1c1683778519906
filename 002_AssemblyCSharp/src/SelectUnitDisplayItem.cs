/*
 * Drives one row of the unit selection list. SelectUnitsScreen calls Initialize with a unit type,
 * selection state, lock state and player colour. The row reads the unit's settings and the
 * player's profile and fills in the name, description and upgrade stars. It then gives its shared
 * sprites and buttons one of four looks: buy, upgrade, info or locked. Each look comes from one
 * private method, so the last one run decides how the row appears. Taps call back into the stored
 * screen with the stored unit type, and SetSelected only swaps the frame animation.
 */
using System;
using UnityEngine;

public class SelectUnitDisplayItem : MonoBehaviour
{
    public PackedSprite backgroundRowSprite;
    public SpriteText unitName;
    public SpriteText unitNameLocked;
    public SpriteText unitDescription;
    public SpriteText upgradeLevelLabel;

    public UIActionBtn selectUnitButton;
    public PackedSprite selectUnitButtonFrame;
    public UIButton buyUpgradeInfoButtonBlue;
    public UIButton buyUpgradeInfoButtonRed;
    public PackedSprite buyGem;
    public UIButton moreButtonGray;
    public PackedSprite moreText;
    public SpriteText buyUpgradeLabel;
    public SpriteText buyUpgradeCostLabel;
    public PackedSprite unitIcon;

    public UnitLevelStarBar unitLevelStarBar;

    public PackedSprite unitLock;
    public PackedSprite unitLockChain;
    public PackedSprite unitSelectionLocked;

    public const string multiplayerUpgradeLabelText = "Upgrades aren't available in multiplayer";
    public const string singleplayerUnitLockedUpgradeLabelText = "UNIT LOCKED";
    public const string singleplayerUnitNotPurchasedUpgradeLabelText = "Unit available for purchase";
    public const string singleplayerUpgradeLabelText = "UPGRADE LEVEL:";

    private SelectUnitsScreen _selectUnitsScreen;

    private bool _selected;
    private bool _multiPlayer;
    private string _upgradeLabelText;
    private PlayerColor _playerColor;
    private UnitType _unitType;

    /// <summary>
    /// The dimmed tint is used by the locked look and the highlighted tint by the buy look. Unity
    /// serializes these public fields, so inspector values replace the defaults.
    /// </summary>
    public Color dimmedColor = new Color(0.4f, 0.4f, 0.4f, 1f);
    public Color highlightedColor = new Color(0.7f, 0.7f, 0.7f, 1f);

    public bool Selected
    {
        get;set;
    }

    public UnitType UnitType
    {
        get { return _unitType; }
    }

    /// <summary>
    /// SelectUnitsScreen.UpdateRowsSelectedStatus calls this whenever the bar changes, so the frame
    /// follows the selection without a full Initialize.
    /// </summary>
    public void SetSelected(bool selected)
    {
        if (selected)
        {
            selectUnitButtonFrame.PlayAnim("Selected");
        } else
        {
            selectUnitButtonFrame.RevertToStatic();
        }
       
        _selected = selected;
    }

    public void Initialize(UnitType unitType, bool selected, bool isUnitLockedSelection, PlayerColor playerColor, SelectUnitsScreen selectUnitsScreen)
    {
        _selectUnitsScreen = selectUnitsScreen;
        SetSelected(selected);

        _unitType = unitType;
        _playerColor = playerColor;

        _multiPlayer = (AppManager.Current.activeGameSessionMode == GameSessionMode.MultiPlayer);
        _upgradeLabelText = upgradeLevelLabel.text;

        // If unitInfo is null, the text and button setup below is skipped and only the icon and
        // lock overlay are set. unitProfile supplies the locked, purchased and upgrade state.
        UnitTypeInfo unitInfo = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(_unitType);
        UnitProfile unitProfile = AppManager.Current.currentPlayerProfile.GetUnitProfileByUnitType(_unitType);
       
        unitLevelStarBar.SetStars(unitProfile.upgradeLevel, false);
        // Row taps select by default, and the two buy cases below swap in BuyUnitButtonClicked.
        // Setting the default here gives a row that was a buy row the select action back when it
        // is initialized again.
        selectUnitButton.actionToInvoke = SelectUnitButtonClicked;

        if (unitInfo != null)
        {
            unitName.Text = unitInfo.GetUnitFormatedName(playerColor);
            unitNameLocked.Text = unitInfo.GetUnitFormatedName(playerColor);
       
            // Locked is checked first, then unlocked but not purchased, then purchased. Stars stay
            // hidden in the first two states, and for purchased units in multiplayer the label
            // says upgrades are unavailable.
            if (unitProfile.locked)
            {
                unitDescription.Text = GetUnlockDescription(unitInfo);
                unitLevelStarBar.Hide(true);
                upgradeLevelLabel.Text = singleplayerUnitLockedUpgradeLabelText;
            }
            else if (!unitProfile.locked && !unitProfile.purchased){
                unitLevelStarBar.Hide(true);
                unitDescription.Text = unitInfo.GetUnitShortDescription();
                upgradeLevelLabel.Text = singleplayerUnitNotPurchasedUpgradeLabelText;
           
            } else
            {
                unitDescription.Text = unitInfo.GetUnitShortDescription();
                upgradeLevelLabel.Hide(false);
                
                if (!_multiPlayer)
                {
                    unitLevelStarBar.Hide(false);
                    upgradeLevelLabel.Text = singleplayerUpgradeLabelText;
                }
                else
                {
                    upgradeLevelLabel.Text = multiplayerUpgradeLabelText;
                    unitLevelStarBar.Hide(true);
                }


            }

            // In multiplayer, a purchased or multiplayer-unlocked unit gets the info button. An
            // unlocked, unpurchased unit gets the buy button and a row tap that buys. Every other
            // unit gets the locked look.
            if (_multiPlayer)
            {
                if (unitProfile.purchased || unitProfile.unlockedMultiplayer)
                {
                    this.SetupBuyUpgradeButtonAsInfo(unitInfo, unitProfile);    
                }
                else if (!unitProfile.locked && !unitProfile.purchased)
                {
                    this.SetupBuyUpgradeButtonAsBuy(unitInfo, unitProfile);
                    selectUnitButton.actionToInvoke = BuyUnitButtonClicked;
                }
                else
                {
                    // the unit is locked so we need to hide the buy upgrade button. 
                    this.HideBuyUpgradeButton();
                }
            }
            else
            {
                // the unit is not locked and has been purhcased so show upgrade button 
                if (!unitProfile.locked && unitProfile.purchased) 
                {
                    // True once the upgrade level has reached the maximum for this unit type.
                    // Example: with a maximum of 3, level 3 shows the info button, while level 2
                    // shows the upgrade button priced for level 3.
                    bool notYetUpgradeable = unitProfile.upgradeLevel >= CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitUpgradesMaxSettings(unitType); 
                    if (notYetUpgradeable) 
                    {
                        // show info button
                        this.SetupBuyUpgradeButtonAsInfo(unitInfo, unitProfile);
                    }
                    else 
                    {
                        this.SetupBuyUpgradeButtonAsUpgrade(unitInfo, unitProfile);
                    }
                    
                } 
                else if (!unitProfile.locked && !unitProfile.purchased) 
                {
                    // not locked but not purchased yet. set to purchase 
                    this.SetupBuyUpgradeButtonAsBuy(unitInfo, unitProfile);
                    selectUnitButton.actionToInvoke = BuyUnitButtonClicked;
                }
                else
                {
                    // the unit is locked so we need to hide the buy upgrade button. 
                    this.HideBuyUpgradeButton();
                }
            }
        }

        // The animation name is the unit type name followed by the colour name, so a blue Archer
        // plays ArcherBlue.
        unitIcon.PlayAnim(unitType + _playerColor.ToString());
        // The lock overlay shows only for a unit that is both selected and locked in the bar, such
        // as the Peasant that SelectUnitsScreen adds locked.
        if (selected && isUnitLockedSelection)
        {
            unitSelectionLocked.Hide(false);
        }
        else
        {
            unitSelectionLocked.Hide(true);
        }
    }

    private string GetUnlockDescription(UnitTypeInfo unitTypeInfo)
    {
        return "Beat " + Levels.GetLevelFormattedName(unitTypeInfo.lockedByLevel)  + " to unlock unit";
    }
    
    /// <summary>
    /// Buy look: the lock and chain show in the highlighted tint over a half-visible icon and gold
    /// background. The player-coloured button buys the unit for purchaseUnlockCost.
    /// </summary>
    private void SetupBuyUpgradeButtonAsBuy(UnitTypeInfo unitTypeInfo, UnitProfile unitProfile) {

        unitLock.Hide(false);
        unitLockChain.Hide(false);
        unitLock.SetColor(highlightedColor);
        unitLockChain.SetColor(highlightedColor);
        unitIcon.SetColor(Colors.visibleHalf);
        backgroundRowSprite.SetColor(Colors.visibleHalf);
        backgroundRowSprite.PlayAnim("Gold");
        unitName.Hide(false);
        unitNameLocked.Hide(true);
        this.SetBuyUpgradeUnitActionAndColor(_playerColor, BuyUnitButtonClicked);

        buyGem.Hide(false);
        this.buyUpgradeLabel.Text = "Purchase";
        this.buyUpgradeLabel.Hide(false);
        this.buyUpgradeCostLabel.Text = unitTypeInfo.purchaseUnlockCost.ToString();
        this.buyUpgradeCostLabel.Hide(false);
        moreText.Hide(true);
    }

    private void SetupBuyUpgradeButtonAsUpgrade(UnitTypeInfo unitTypeInfo, UnitProfile unitProfile) {
        unitLock.Hide(true);
        unitLockChain.Hide(true);
        unitIcon.SetColor(Colors.visibleHalf);
        backgroundRowSprite.SetColor(Colors.visibleHalf);
        backgroundRowSprite.RevertToStatic();
        unitName.Hide(false);
        unitNameLocked.Hide(true);
        this.SetBuyUpgradeUnitActionAndColor(_playerColor, UpgradeUnitButtonClicked);
        
		int nextUpgradeLevel = unitProfile.upgradeLevel + 1;
		int nextUpgradeCost = 10000;
		// Uses the cost of the first entry whose upgradeLevel equals nextUpgradeLevel, for example
		// the level 2 entry for a unit at level 1. If no entry matches, nextUpgradeCost keeps the
		// value assigned above.
		foreach (UnitUpgradeSettings thisUpgradeSettings in unitTypeInfo.unitUpgradeSettings) {
			if (thisUpgradeSettings.upgradeLevel == nextUpgradeLevel) {
				nextUpgradeCost = thisUpgradeSettings.upgradeCost;
				break;
			}
		}
		
        buyGem.Hide(false);
        this.buyUpgradeLabel.Text = "Upgrade";
        this.buyUpgradeLabel.Hide(false);
        this.buyUpgradeCostLabel.Text = nextUpgradeCost.ToString();
        this.buyUpgradeCostLabel.Hide(false);
        moreText.Hide(true);
    }

    /// <summary>
    /// Info look: both coloured buttons lose their actions and hide, the gray more button opens
    /// unit info, and the more text replaces the gem and cost.
    /// </summary>
    private void SetupBuyUpgradeButtonAsInfo(UnitTypeInfo unitTypeInfo, UnitProfile unitProfile)
    {
        unitLock.Hide(true);
        unitLockChain.Hide(true);
        unitIcon.SetColor(Colors.visibleHalf);
        backgroundRowSprite.SetColor(Colors.visibleHalf);
        backgroundRowSprite.RevertToStatic();
        unitName.Hide(false);
        unitNameLocked.Hide(true);
        buyUpgradeInfoButtonBlue.actionToInvoke = null;
        buyUpgradeInfoButtonBlue.Hide(true);
        buyUpgradeInfoButtonRed.actionToInvoke = null;
        buyUpgradeInfoButtonRed.Hide(true);
        moreButtonGray.actionToInvoke = InfoButtonClicked;
        moreButtonGray.Hide(false);
        
        buyGem.Hide(true);
        this.buyUpgradeLabel.Hide(true);
        this.buyUpgradeCostLabel.Hide(true);
        moreText.Hide(false);
        
    }

    /// <summary>
    /// Locked look: the lock, chain, icon and background are dimmed and the locked name label
    /// replaces the normal one. Every button action is cleared and hidden, so the row offers no
    /// buy, upgrade or info tap.
    /// </summary>
    private void HideBuyUpgradeButton()
    {
        unitLock.Hide(false);
        unitLockChain.Hide(false);
        unitLock.SetColor(dimmedColor);
        unitLockChain.SetColor(dimmedColor);
        unitIcon.SetColor(dimmedColor);
        backgroundRowSprite.SetColor(dimmedColor);
        backgroundRowSprite.RevertToStatic();
        unitName.Hide(true);
        unitNameLocked.Hide(false);
        buyUpgradeInfoButtonBlue.actionToInvoke = null;
        buyUpgradeInfoButtonBlue.Hide(true);
        buyUpgradeInfoButtonRed.actionToInvoke = null;
        buyUpgradeInfoButtonRed.Hide(true);
        moreButtonGray.actionToInvoke = null;
        moreButtonGray.Hide(true);

        buyGem.Hide(true);
        this.buyUpgradeLabel.Hide(true);
        this.buyUpgradeCostLabel.Hide(true);
        moreText.Hide(true);
    }

    /// <summary>
    /// Only the button for the player colour gets act and shows, both buy labels take that colour's
    /// outline, and the gray button is hidden. For a colour other than Blue or Red neither branch
    /// runs, so the coloured buttons and label tints keep their earlier state.
    /// </summary>
    private void SetBuyUpgradeUnitActionAndColor(PlayerColor playerColor, Action act)
    {
        
        if (playerColor == PlayerColor.Blue)
        {
            buyUpgradeInfoButtonBlue.actionToInvoke = act;
            buyUpgradeInfoButtonBlue.Hide(false);
            buyUpgradeInfoButtonRed.actionToInvoke = null;
            buyUpgradeInfoButtonRed.Hide(true);
            this.buyUpgradeCostLabel.SetColor(AutoSetTextColor.OutlineBlue);
            this.buyUpgradeLabel.SetColor(AutoSetTextColor.OutlineBlue);
        }

        if (playerColor == PlayerColor.Red)
        {
            buyUpgradeInfoButtonBlue.actionToInvoke = null;
            buyUpgradeInfoButtonBlue.Hide(true);
            buyUpgradeInfoButtonRed.actionToInvoke = act;
            buyUpgradeInfoButtonRed.Hide(false);
            this.buyUpgradeCostLabel.SetColor(AutoSetTextColor.OutlineRed);
            this.buyUpgradeLabel.SetColor(AutoSetTextColor.OutlineRed);
        }
        moreButtonGray.actionToInvoke = null;
        moreButtonGray.Hide(true);
        
    }

    /// <summary>
    /// With lockDown false and the select sound on, TryToSelectUnit adds the unit or, if it is
    /// selected and not locked, removes it.
    /// </summary>
    private void SelectUnitButtonClicked()
    {
        _selectUnitsScreen.TryToSelectUnit(_unitType, false, true);
    }

    /// <summary>
    /// The upgrade, buy and info handlers each pass the stored unit type to the screen, which opens
    /// its unit info screen in every case.
    /// </summary>
    private void UpgradeUnitButtonClicked()
    {
        _selectUnitsScreen.UpgradeUnit(_unitType);
    }

    private void BuyUnitButtonClicked()
    {
        _selectUnitsScreen.PurchaseUnit(_unitType);
    }

    private void InfoButtonClicked()
    {
        _selectUnitsScreen.ShowInfoForUnit(_unitType);
    }
}
