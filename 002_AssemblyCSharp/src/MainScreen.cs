/*
 * Main menu screen that plays its intro the first time it is brought in and wires its three
 * buttons to menu navigation. On first show it removes the leaderboard and achievement buttons on
 * platforms other than iPhone and Android, and disables the Everyplay button when AppManager
 * reports it off. A fresh launch, with no level to return from, runs a timed intro; returning from
 * a level shows everything at once. Later calls go straight to the base positioning.
 */
using System;
using UnityEngine;

public class MainScreen : MenuScreen
{
    public UIActionBtn singlePlayerButton;

    public UIActionBtn multiPlayerButton;

    public UIActionBtn optionsButton;

    public AnimateItIn logoAnimate;

    public AnimateItIn mainMenuBarAnimate;

    public LogoAnimation logoTowerAnimation;

    public FadeItIn facebookButtonFade;

    public FadeItIn twitterButtonFade;

    public FadeItIn gameCenterButtonFade;

    public FadeItIn leaderboardButtonFade;

    public FadeItIn achievementButtonFade;

    public FadeItIn everyplayButtonFade;

    public StackPanel miscButtonsStackPanel;

    /// <summary>
    /// Limits the intro and button setup to the first OnBringIn.
    /// </summary>
    private bool _firstShow = true;

    private bool _initialized;

    private void OnDestroy()
    {
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    public override void OnBringOut(Action doneCallback)
    {
       base.OnBringOut(doneCallback);
    }

    public override void OnBringIn()
    {
        if (this._firstShow)
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
            {
                this.miscButtonsStackPanel.Initialize();
                this.miscButtonsStackPanel.RemoveItem(this.leaderboardButtonFade.transform);
                this.miscButtonsStackPanel.RemoveItem(this.achievementButtonFade.transform);
                this.leaderboardButtonFade.gameObject.SetActive(false);
                this.achievementButtonFade.gameObject.SetActive(false);
            }
            if (!AppManager.Current.EveryplayEnabled && this.everyplayButtonFade != null)
            {
                this.everyplayButtonFade.gameObject.SetActive(false);
            }
            // Timing example: with logoAnimate.animateInDuration 0.5, the logo and bar start at 1
            // second and the towers at 1.5 seconds, just as the logo finishes.
            if (AppManager.Current.menuLoadedFromLevel == Level.None)
            {
                this.facebookButtonFade.BringIn();
                this.twitterButtonFade.BringIn();
                this.gameCenterButtonFade.BringIn();
                this.everyplayButtonFade.BringIn();
                this.achievementButtonFade.BringIn();
                this.leaderboardButtonFade.BringIn();
                InvokeUtility.RunActionDelayed(delegate
                {
                    this.logoAnimate.BringIn();
                    this.mainMenuBarAnimate.BringIn();
                }, 1f, this);
                InvokeUtility.RunActionDelayed(delegate
                {
                    this.logoTowerAnimation.InitializeAndShow(false);
                }, this.logoAnimate.animateInDuration + 1f, this);
            }
            else
            {
                // Zero durations show every part at once when coming back from a level.
                this.facebookButtonFade.BringIn(0f);
                this.twitterButtonFade.BringIn(0f);
                this.gameCenterButtonFade.BringIn(0f);
                this.achievementButtonFade.BringIn(0f);
                this.leaderboardButtonFade.BringIn(0f);
                this.everyplayButtonFade.BringIn(0f);
                this.logoAnimate.BringIn(0f, 0f);
                this.mainMenuBarAnimate.BringIn(0f, 0f);
                this.logoTowerAnimation.InitializeAndShow(true);
            }
            this._firstShow = false;
        }
        base.OnBringIn();
    }

    /// <summary>
    /// Button actions are assigned only on the first call, guarded by _initialized, so repeated
    /// calls do not wire them again.
    /// </summary>
    public void Initialize(bool showInstant)
    {
        if (!this._initialized)
        {
            this.logoAnimate.Initialize();
            this.mainMenuBarAnimate.Initialize();
            this.singlePlayerButton.actionToInvoke = delegate
            {
                MenuScreenManager.Current.OpenSinglePlayerWorldMap();
            };
            this.multiPlayerButton.actionToInvoke = delegate
            {
                MenuScreenManager.Current.OpenMultiPlayerWorldMap();
            };
            this.optionsButton.actionToInvoke = delegate
            {
                MenuScreenManager.Current.OpenOptions();
            };
        }
        this._initialized = true;
    }
}
