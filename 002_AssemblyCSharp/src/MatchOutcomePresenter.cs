/*
 * Runs the end-of-match outcome display: a victory banner, sigil and glow plus one faction's
 * sprites and animators, union or reaver. InitializeAndShow records the winner, colors and session
 * mode and starts ShowCR. After half a second ShowCR picks the text, art and sounds, then waits
 * showTime and calls the stored callback. CleanupHideAndRunCallback later animates everything out,
 * hides it and resets state; HideAllInstant does the reset at once. _showingOutcome blocks a
 * second show until a reset, and AllAI1337Mode serves as the idle session mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchOutcomePresenter : MonoBehaviour
{
    public PackedSprite victoryBanner;

    public PackedSprite sigil;
    public PackedSprite glow;
    public AnimateItIn sigilAndGlowAnimate;

	public CurvedText victoryLabel;

	public PackedSprite[] unionSprites;
	public PackedSprite[] reaverSprites;

	public AnimateItIn[] unionAnimates;
	public AnimateItIn[] reaverAnimates;

    private bool _showingOutcome = false;

    private System.Action _doneCallback = null;

    private PlayerSide _winningSide = PlayerSide.None;
	private PlayerColor _leftColor;
	private PlayerColor _rightColor;
	private GameSessionMode _activeForGameSessionMode = GameSessionMode.AllAI1337Mode;

	private const string WIN_TEXT = "Victory";
	private const string LOST_TEXT = "Defeated";

    // Use this for initialization
    void Start()
    {
		HideAllInstant();
    }

	/// <summary>
	/// Resets state and hides every part; Start calls it so the presenter begins hidden.
	/// </summary>
	public void HideAllInstant()
	{
		_showingOutcome = false;

		_winningSide = PlayerSide.None;
		_activeForGameSessionMode = GameSessionMode.AllAI1337Mode;
		
		victoryBanner.Hide(true);
		sigil.Hide(true);
		glow.Hide(true);

		sigilAndGlowAnimate.BringOut(0, 0);
		
		foreach(PackedSprite packedSprite in unionSprites)
		{
			packedSprite.Hide(true);
		}
		
		foreach(PackedSprite packedSprite in reaverSprites)
		{
			packedSprite.Hide(true);
		}
		
		foreach(AnimateItIn animateIn in unionAnimates)
		{
			animateIn.BringOut(0, 0);
		}
		
		foreach(AnimateItIn animateIn in reaverAnimates)
		{
			animateIn.BringOut(0, 0);
		}
	}

	public void InitializeAndShow(PlayerSide winningSide, PlayerColor leftColor, PlayerColor rightColor, GameSessionMode gameMode, float showTime, System.Action doneCallback)
    {
        // A call while an outcome is showing is logged and dropped without running doneCallback.
        if (_showingOutcome)
        {
            Debug.LogError("Already showing outcome");
            return;
        }

        _winningSide = winningSide;
		_leftColor = leftColor;
		_rightColor = rightColor;
		_activeForGameSessionMode = gameMode;

        // With no winner or in AllAI1337Mode there is nothing to present: doneCallback runs at
        // once and _showingOutcome stays false, though the fields above already hold the new
        // values.
        if (_winningSide == PlayerSide.None || _activeForGameSessionMode == GameSessionMode.AllAI1337Mode)
        {
            if (doneCallback != null)
            {
                doneCallback();
            }
            return;
        }

        _showingOutcome = true;

        _doneCallback = doneCallback;

        StartCoroutine(ShowCR(showTime));
    }

    private IEnumerator ShowCR(float showTime)
    {
        yield return new WaitForSeconds(.5f);

        victoryBanner.Hide(false);
        
		sigil.Hide(false);
		glow.Hide(false);
        sigilAndGlowAnimate.BringIn();

        // In single player a Left win shows "Defeated" with the reaver art and losing fanfare, and
        // a Right win shows "Victory" with the union art; any other winner leaves the label and
        // faction art unchanged.
        if (_activeForGameSessionMode == GameSessionMode.SinglePlayer)
        {
        
            if (_winningSide == PlayerSide.Left)
            {
				victoryLabel.Initialize(LOST_TEXT, false);

				ShowForReaver();
				
				victoryLabel.SetColor(AutoSetTextColor.OutlineRed);
				SoundManager.Current.Play(GameSounds.LosingFanfare);
            }
            else if (_winningSide == PlayerSide.Right)
            {
				victoryLabel.Initialize(WIN_TEXT, false);

				ShowForUnion();
				
				victoryLabel.SetColor(AutoSetTextColor.OutlineBrown);
				SoundManager.Current.Play(GameSounds.WinningFanfare);
            }

        }
		else if (_activeForGameSessionMode == GameSessionMode.MultiPlayer)
		{
			// In multiplayer the label always reads "Victory" and the winning side's color picks
			// the art: Red gives reaver, Blue gives union, e.g. Right winning as Blue plays the
			// winning fanfare with union art.
			victoryLabel.Initialize(WIN_TEXT, false);

			if (_winningSide == PlayerSide.Left && _leftColor == PlayerColor.Red)
			{
				SoundManager.Current.Play(GameSounds.ReaverFanfare);
				ShowForReaver();
				victoryLabel.SetColor(AutoSetTextColor.OutlineRed);
			}
			else if (_winningSide == PlayerSide.Left && _leftColor == PlayerColor.Blue)
			{
				SoundManager.Current.Play(GameSounds.WinningFanfare);
				ShowForUnion();
				victoryLabel.SetColor(AutoSetTextColor.OutlineBrown);
			}
			else if (_winningSide == PlayerSide.Right && _rightColor == PlayerColor.Red)
			{
				SoundManager.Current.Play(GameSounds.ReaverFanfare);
				ShowForReaver();
				victoryLabel.SetColor(AutoSetTextColor.OutlineRed);
			}
			else if (_winningSide == PlayerSide.Right && _rightColor == PlayerColor.Blue)
			{
				SoundManager.Current.Play(GameSounds.WinningFanfare);
				ShowForUnion();	
				victoryLabel.SetColor(AutoSetTextColor.OutlineBrown);
			}

		}
		
        // Hiding is left to CleanupHideAndRunCallback; this only hands control back after
        // showTime.
        yield return new WaitForSeconds(showTime);

        _doneCallback(); 
        
    }
	
	/// <summary>
	/// Switches sigil and banner to the Red animation, shows only the reaver sprites and animators,
	/// and plays the reaver sound 0.3 seconds later.
	/// </summary>
	private void ShowForReaver()
	{
		sigil.PlayAnim(PlayerColor.Red.ToString());
		victoryBanner.PlayAnim(PlayerColor.Red.ToString());
		
		foreach(PackedSprite packedSprite in unionSprites)
		{
			packedSprite.Hide(true);
		}
		
		foreach(PackedSprite packedSprite in reaverSprites)
		{
			packedSprite.Hide(false);
		}
		
		foreach(AnimateItIn animateIn in reaverAnimates)
		{
			animateIn.BringIn();
		}

		InvokeUtility.RunActionDelayed(
		 () =>
		{
			SoundManager.Current.Play(GameSounds.ReaverBringInSound);
		}, 0.3f, this);
	}
	
	/// <summary>
	/// Union counterpart using the Blue animation, with two sounds at 0.2 and 0.5 seconds.
	/// </summary>
	private void ShowForUnion()
	{
		sigil.PlayAnim(PlayerColor.Blue.ToString());
		victoryBanner.PlayAnim(PlayerColor.Blue.ToString());
		
		foreach(PackedSprite packedSprite in unionSprites)
		{
			packedSprite.Hide(false);
		}
		
		foreach(PackedSprite packedSprite in reaverSprites)
		{
			packedSprite.Hide(true);
		}
		
		foreach(AnimateItIn animateIn in unionAnimates)
		{
			animateIn.BringIn();
		}

		InvokeUtility.RunActionDelayed(
		 () =>
		 {
			SoundManager.Current.Play(GameSounds.UnionBringInSound1);
		 }, 
		 0.2f, this);
		InvokeUtility.RunActionDelayed(
		 () =>
		 {
			SoundManager.Current.Play(GameSounds.UnionBringInSound2);
		 }, 0.5f, this);
	}

    public void CleanupHideAndRunCallback(System.Action hideCallback)
    {
        // The wait is the longest animateOutDuration among all animators, e.g. 0.4 and 0.6 for the
        // sets and 0.5 for the sigil gives 0.6, even when that set is snapped out instantly.
        float maxAnimateOutTime = 0;

        foreach(AnimateItIn animateIn in unionAnimates)
        {
            if (maxAnimateOutTime < animateIn.animateOutDuration)
            {
                maxAnimateOutTime = animateIn.animateOutDuration;
            }
        }
        foreach (AnimateItIn animateIn in reaverAnimates)
        {
            if (maxAnimateOutTime < animateIn.animateOutDuration)
            {
                maxAnimateOutTime = animateIn.animateOutDuration;
            }
        }
        if (maxAnimateOutTime < sigilAndGlowAnimate.animateOutDuration)
        {
            maxAnimateOutTime = sigilAndGlowAnimate.animateOutDuration;
        }

        // A Left winner animates the reaver set out and snaps the union set away; a Right winner
        // does the reverse, and with no winner neither set is touched here.
        if (_winningSide == PlayerSide.Left)
        {
            foreach (AnimateItIn animateIn in reaverAnimates)
            {
                animateIn.BringOut();
            }
            foreach (AnimateItIn animateIn in unionAnimates)
            {
                animateIn.BringOut(0, 0);
            }
        }
        else if (_winningSide == PlayerSide.Right)
        {
            foreach (AnimateItIn animateIn in reaverAnimates)
            {
                animateIn.BringOut(0, 0);
            }
            foreach (AnimateItIn animateIn in unionAnimates)
            {
                animateIn.BringOut();
            }
        }
        
        sigilAndGlowAnimate.BringOut();

        // Once the longest out-animation has had time, every sprite is hidden and the state reset
        // so a new outcome can be shown, then hideCallback runs.
        InvokeUtility.RunActionDelayed(
		 () =>
		 {
            foreach (PackedSprite packedSprite in unionSprites)
            {
                packedSprite.Hide(true);
            }

            foreach (PackedSprite packedSprite in reaverSprites)
            {
                packedSprite.Hide(true);
            }

            victoryBanner.Hide(true);
            sigil.Hide(true);
            glow.Hide(true);

            _showingOutcome = false;
            _winningSide = PlayerSide.None;
			_activeForGameSessionMode = GameSessionMode.AllAI1337Mode;
            if (hideCallback != null)
            {
                hideCallback();
            }
		 }, 
         maxAnimateOutTime, this);
    }

    private void OnDestroy()
    {

        // Stopping coroutines keeps a pending ShowCR from calling the callback after this object
        // is gone.
        StopAllCoroutines();
    }
}
