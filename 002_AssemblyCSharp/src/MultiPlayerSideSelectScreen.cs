/*
 * Runs the multiplayer side-select screen. It shows the chosen level's name and preview and lets
 * the players swap sides with the VS button. From here it either moves on to unit selection or
 * starts a battle with random rosters. Initialize is called with a level each time the screen
 * opens; it stores the level on AppManager, wires the buttons once, and resets portraits and icons
 * to the unswapped layout. The shared state is _hasFlipped: the swap coroutine toggles it,
 * UpdateFlagIconsFlipped places the icons from it, and SetPlayerColors turns it into left and
 * right colors before either exit path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiPlayerSideSelectScreen : MenuScreen
{
	public AnimateItIn leftAnimateIn;
	public AnimateItIn rightAnimateIn;
	public AnimateItIn bottomAnimateIn;
	
	public Transform levelPreviewParent;
	public LevelPreviewer levelPreviewer;
	public SpriteText mapNameLabel;
	
	public Transform leftTextAndPortrait;
	public Transform rightTextAndPortrait;
	
	public PackedSprite orcSprite;
	public PackedSprite humanSprite;
	public PackedSprite levelPreview;
	
	public UIButton vsButton;
	public UIButton randomButton;
	public UIButton nextButton;
	public UIButton closeButton;
	
	public PanelTabs panelTabs;
	public MultiPlayerOptionsTab multiplayerOptionTab;
	
	public SpriteText nextLabel;
	
	public Transform orcIconFlippedPosition;
	public Transform humanIconFlippedPosition;
	
	/// <summary>
	/// False is the original layout, with the left player red and the right player blue.
	/// </summary>
	bool _hasFlipped = false;
	/// <summary>
	/// These local positions are captured in Start. The swap animation moves the portraits between
	/// the two stored spots, and Initialize restores them.
	/// </summary>
	Vector3 _leftTextAndPortraitOriginalPosition;
	Vector3 _rightTextAndPortraitOriginalPosition;
	Vector3 _humanIconStartLocalPos;
	Vector3 _orcIconStartLocalPos;
	
	/// <summary>
	/// Guards the one-time wiring of buttons and tab callbacks in Initialize.
	/// </summary>
	bool _initialized = false;
	bool _isSelectSidesTabActive = true;
	
	Quaternion _flippedRotation = new Quaternion(0f, 0f, 180f, 0f);
	Quaternion _normalRotation = Quaternion.identity;
	
	/// <summary>
	/// Stays set while a swap is animating, so VS presses are ignored until the coroutine ends.
	/// </summary>
	bool _animatingSideChange = false;
		
	void OnDestroy()
	{
	}
	
	void CloseButtonClicked()
	{
		GoBackAndClose();
	}
	
	void NextButtonClicked()
	{
		GoToUnitSelect();
	}
	
	public override void OnBringIn()
	{
		leftAnimateIn.BringIn();
		rightAnimateIn.BringIn();
		bottomAnimateIn.BringIn();
		
		MenuScreenManager.Current.CloseMoneyBar();
		
		base.OnBringIn();
	}
	
	public override void OnBringOut(System.Action doneCallback)
	{
		leftAnimateIn.BringOut();
		rightAnimateIn.BringOut();
		bottomAnimateIn.BringOut();

		// Waits for the bottom panel's out-animation before the base class completes the bring-out
		// and invokes doneCallback.
		InvokeUtility.RunActionDelayed(()=>
		{
			base.OnBringOut(doneCallback);
		}, bottomAnimateIn.animateOutDuration, this);
	}
	
	/// <summary>
	/// Records the layout as placed in the scene; Initialize and the swap coroutine return items to
	/// these values.
	/// </summary>
	void Start()
	{
		_humanIconStartLocalPos = humanSprite.transform.localPosition;
		_orcIconStartLocalPos = orcSprite.transform.localPosition;
		
		_leftTextAndPortraitOriginalPosition = leftTextAndPortrait.transform.localPosition;
		_rightTextAndPortraitOriginalPosition = rightTextAndPortrait.transform.localPosition;
	}
		
	public void Initialize(Level level)
	{
		AppManager.Current.currentLevel = level;
		
		if (!_initialized)
		{
			vsButton.actionToInvoke = OnVSButtonPressed;
			randomButton.actionToInvoke = OnChallengeModeButtonPressed;
			nextButton.actionToInvoke = NextButtonClicked;
			closeButton.actionToInvoke = GoBackAndClose;
			
			// Tab 1 has an empty callback. Selecting tab 2 rebuilds the options tab, so its locks
			// reflect the level that was just stored.
			panelTabs.Initialize(
			()=>
			{
			}, ()=>
			{
				multiplayerOptionTab.Initialize();
			});
		}
		
		mapNameLabel.Text = Levels.GetLevelFormattedName(level);
		
		levelPreviewer.ShowForLevel(AppManager.Current.currentLevel, levelPreviewParent);
		
		leftTextAndPortrait.transform.localPosition = _leftTextAndPortraitOriginalPosition;
		rightTextAndPortrait.transform.localPosition = _rightTextAndPortraitOriginalPosition;
		
		_hasFlipped = false;
		UpdateFlagIconsFlipped();
		
		// The screen always reopens on the first tab.
		panelTabs.SetTabActive(1);
		_initialized = true;
	}
	
	void OnVSButtonPressed()
	{
		if (!_animatingSideChange)
		{
			_animatingSideChange = true;
			StartCoroutine(ChangeSidesCR());
		}
	}
	
	void OnChallengeModeButtonPressed()
	{
		StartRandomBattle();
	}
	
	void StartRandomBattle()
	{
		Dictionary<string,string> dict = new Dictionary<string,string>();
		dict["level"] = AppManager.Current.currentLevel.ToString();
		AppManager.Current.Track(TrackEvents.StartRandomBattle, dict);
		
		SetPlayerColors();
		// Each side gets its own random roster from the available units. Colors are set first so
		// they match the current swap state.
		AppManager.Current.LeftPlayerSelectedUnits = AppManager.Current.GetRandomRosterFromAvailableUnits();
		AppManager.Current.RightPlayerSelectedUnits = AppManager.Current.GetRandomRosterFromAvailableUnits();
		MenuScreenManager.Current.StartGame();
	}
			
	void UpdateFlagIconsFlipped()
	{
		// When swapped, the orc icon returns to its start and the human icon moves to its anchor;
		// when unswapped, the reverse. Anchors are used in world space, start positions in local
		// space.
		if (_hasFlipped)
		{
			orcSprite.transform.localPosition = _orcIconStartLocalPos;
			humanSprite.transform.position = humanIconFlippedPosition.position;
		}
		else
		{
			orcSprite.transform.position = orcIconFlippedPosition.position;
			humanSprite.transform.localPosition = _humanIconStartLocalPos;
		}
	}
	
	void GoBackAndClose()
	{
		Dictionary<string,string> dict = new Dictionary<string,string>();
		dict["fromScreen"] = "MultiPlayerSideSelectScreen";
		AppManager.Current.Track (TrackEvents.CloseButton, dict);
		// Goes back one screen.
		MenuScreenManager.Current.GoBackToPreviousMenuScreen(1);
	}
	
	/// <summary>
	/// The portraits slide to each other's original spots, or back, over 0.3 s. After 0.1 s the
	/// icons fade out over 0.1 s. After another 0.1 s they fade to half visibility over 0.2 s and
	/// jump to their new places. The flag flips only at the end, so a color read during the
	/// animation still sees the old sides.
	/// </summary>
	IEnumerator ChangeSidesCR()
	{
		if (!_hasFlipped)
		{
			AnimatePosition.Do(leftTextAndPortrait.gameObject, EZAnimation.ANIM_MODE.To, _rightTextAndPortraitOriginalPosition, EZAnimation.quarticIn, 0.3f, 0f, null, null);
			AnimatePosition.Do(rightTextAndPortrait.gameObject, EZAnimation.ANIM_MODE.To, _leftTextAndPortraitOriginalPosition, EZAnimation.quarticIn, 0.3f, 0f, null, null);
		}
		else
		{
			AnimatePosition.Do(leftTextAndPortrait.gameObject, EZAnimation.ANIM_MODE.To, _leftTextAndPortraitOriginalPosition, EZAnimation.quarticIn, 0.3f, 0f, null, null);
			AnimatePosition.Do(rightTextAndPortrait.gameObject, EZAnimation.ANIM_MODE.To, _rightTextAndPortraitOriginalPosition, EZAnimation.quarticIn, 0.3f, 0f, null, null);
		}
		
		SoundManager.Current.Play(GameSounds.MenuChangeColor);
		yield return new WaitForSeconds(0.1f);
		FadeSprite.Do(humanSprite, EZAnimation.ANIM_MODE.To, Colors.invisible, EZAnimation.linear, 0.1f);
		FadeSprite.Do(orcSprite, EZAnimation.ANIM_MODE.To, Colors.invisible, EZAnimation.linear, 0.1f);
		
		yield return new WaitForSeconds(0.1f);
		FadeSprite.Do(humanSprite, EZAnimation.ANIM_MODE.To, Colors.visibleHalf, EZAnimation.linear, 0.2f);
		FadeSprite.Do(orcSprite, EZAnimation.ANIM_MODE.To, Colors.visibleHalf, EZAnimation.linear, 0.2f);
		
		_animatingSideChange = false;
		_hasFlipped = !_hasFlipped;
		UpdateFlagIconsFlipped();
	}
	
	void GoToUnitSelect()
	{
		Dictionary<string,string> dict = new Dictionary<string,string>();
		dict["level"] = AppManager.Current.currentLevel.ToString();
		AppManager.Current.Track(TrackEvents.MultiplayerSwitchSides, dict);
		
		SetPlayerColors();
		
		// Unit selection begins with the left player.
		MenuScreenManager.Current.GoToSelectUnitsScreen(PlayerSide.Left, true);
	}
	
	void SetPlayerColors()
	{
		// For example, after one swap the left player becomes blue and the right player red.
		if (!_hasFlipped)
		{
			AppManager.Current.leftPlayerColor = PlayerColor.Red;
			AppManager.Current.rightPlayerColor = PlayerColor.Blue;
		}
		else
		{
			AppManager.Current.leftPlayerColor = PlayerColor.Blue;
			AppManager.Current.rightPlayerColor = PlayerColor.Red;
		}
	}
}
