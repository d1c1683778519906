/*
 * Guides the player through firing a super weapon at three spawned enemy footmen, as a small state
 * machine over UseMagicTowerSubSteps. OnShow makes the player's base and towers indestructible,
 * overrides weapon cooldowns, spawns the enemies, locks buttons and starts at
 * SelectSuperWeaponBar. Messenger events registered in OnEnable move the sub-step forward or back,
 * and each PlaySubStep call fades the matching hint box in and the others out. After firing, a
 * third death finishes the step. If the 4-second timeout ends first, the player returns to
 * selecting the weapon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialIntroChapterMagicWeapon : CRIntroChapterTutorialStep {

    public GameObject tapHereMagicBox;
    public GameObject tapHereMenuBox;
    public GameObject tapAtEnemyBox;
    public Vector3 tapAtEnemyOffset;

    public float tapHereBoxDelay = 0.5f;
    public float tapHereBoxdistance = 0.5f;
    private int dir = 1;

    private Vector3 _tapHereMagicBoxStartPos;
    private Vector3 _tapHereMenuBoxStartPos;

    /// <summary>
    /// Every event handler compares against this value, so an event only has an effect in the
    /// sub-step it belongs to.
    /// </summary>
    private UseMagicTowerSubSteps _currentSubStep;
    /// <summary>
    /// Reset only in OnShow, so deaths counted before a timeout retry still count toward the three.
    /// </summary>
    private int _enemiesKilled;
    /// <summary>
    /// Created in OnShow. It runs UnitsDefeatedTimeOutCR after a shot and is stopped on defeat and
    /// in OnDestroy.
    /// </summary>
    private ExtCoroutine _unitsDefeatedTimeOut;
    private List<LivingUnit> _spawnedUnits = new List<LivingUnit>();

    void OnEnable() {
        // Each listener is removed in OnDisable with a matching callback, so these handlers only
        // react while the component is enabled.
        Messenger<Player>.AddListener("NotifyPlayerSwitchedToSuperWeaponsBar", new Callback<Player>(this.OnNotifyPlayerSwitchedToSuperWeaponsBar));
        Messenger<Player>.AddListener("NotifyPlayerSwitchedToUnitBar", new Callback<Player>(this.OnNotifyPlayerSwitchedToUnitBar));
        Messenger<Player, SuperWeaponType>.AddListener("NotifyPlayerSelectedSpecialWeapon", new Callback<Player, SuperWeaponType>(this.OnNotifyPlayerSelectedSpecialWeapon));
        Messenger<Player>.AddListener("NotifyPlayerAbortedSpecialWeapon", new Callback<Player>(this.OnNotifyPlayerAbortedSpecialWeapon));
        Messenger<UnitBase, UnitBase>.AddListener("NotifyUnitDied", new Callback<UnitBase, UnitBase>(this.OnNotifyUnitDied));
        Messenger<Player>.AddListener("NotifyPlayerFiredMagic", new Callback<Player>(this.OnNotifyPlayerFiredMagic));
    }

    void OnDisable() {
        Messenger<Player>.RemoveListener("NotifyPlayerSwitchedToSuperWeaponsBar", new Callback<Player>(this.OnNotifyPlayerSwitchedToSuperWeaponsBar));
        Messenger<Player>.RemoveListener("NotifyPlayerSwitchedToUnitBar", new Callback<Player>(this.OnNotifyPlayerSwitchedToUnitBar));
        Messenger<Player, SuperWeaponType>.RemoveListener("NotifyPlayerSelectedSpecialWeapon", new Callback<Player, SuperWeaponType>(this.OnNotifyPlayerSelectedSpecialWeapon));
        Messenger<Player>.RemoveListener("NotifyPlayerAbortedSpecialWeapon", new Callback<Player>(this.OnNotifyPlayerAbortedSpecialWeapon));
        Messenger<UnitBase, UnitBase>.RemoveListener("NotifyUnitDied", new Callback<UnitBase, UnitBase>(this.OnNotifyUnitDied));
        Messenger<Player>.RemoveListener("NotifyPlayerFiredMagic", new Callback<Player>(this.OnNotifyPlayerFiredMagic));
    }

    /// <summary>
    /// Any unit death counts here, not only the spawned footmen, but only while waiting after a
    /// shot. The third death triggers DefeatedEnemySoldiers.
    /// </summary>
    private void OnNotifyUnitDied(UnitBase unit, UnitBase killedBy)
    {
        if (_currentSubStep == UseMagicTowerSubSteps.FiredSuperWeapon)
        {
            _enemiesKilled++;
            if (_enemiesKilled >= 3)
            {
                this.PlaySubStep(UseMagicTowerSubSteps.DefeatedEnemySoldiers, null);
            }
        }
    }

    private void OnNotifyPlayerSelectedSpecialWeapon(Player player, SuperWeaponType superWeaponType)
    {
        if (_currentSubStep == UseMagicTowerSubSteps.SelectSuperWeapon)
        {
            this.PlaySubStep(UseMagicTowerSubSteps.FireSuperWeapon, null);
        }
    }

    private void OnNotifyPlayerFiredMagic(Player player)
    {
        if (_currentSubStep == UseMagicTowerSubSteps.FireSuperWeapon)
        {
            this.PlaySubStep(UseMagicTowerSubSteps.FiredSuperWeapon, null);
        }
    }

    /// <summary>
    /// Switching back to the unit bar while choosing the weapon sends the hint back to the menu
    /// button.
    /// </summary>
    private void OnNotifyPlayerSwitchedToUnitBar(Player player)
    {
        if (_currentSubStep == UseMagicTowerSubSteps.SelectSuperWeapon)
        {
            this.PlaySubStep(UseMagicTowerSubSteps.SelectSuperWeaponBar, null);
        }
    }

    /// <summary>
    /// Aborting the aimed weapon steps back one sub-step, to choosing it again.
    /// </summary>
    private void OnNotifyPlayerAbortedSpecialWeapon(Player player)
    {
        if (_currentSubStep == UseMagicTowerSubSteps.FireSuperWeapon)
        {
            this.PlaySubStep(UseMagicTowerSubSteps.SelectSuperWeapon, null);
        }
    }

    private void OnNotifyPlayerSwitchedToSuperWeaponsBar(Player player)
    {
        if (_currentSubStep == UseMagicTowerSubSteps.SelectSuperWeaponBar)
        {
            this.PlaySubStep(UseMagicTowerSubSteps.SelectSuperWeapon, null);
        }
    }
    
    public override void Initialize(TutorialChapter tutorialChapter)
    {
        base.Initialize(tutorialChapter);
    }

    /// <summary>
    /// StartCoroutine runs the coroutine up to its first yield at once, so the new sub-step is
    /// already set when this returns.
    /// </summary>
    private void PlaySubStep(UseMagicTowerSubSteps newStep, object args = null)
    {
        StartCoroutine(PlaySubStepCR(newStep, args));
    }

    private IEnumerator PlaySubStepCR(UseMagicTowerSubSteps newStep, object args = null)
    {
        // The sub-step is set before the switch and before any yield, so handlers firing during
        // the fades already see it.
        _currentSubStep = newStep;

        switch (newStep)
        {
            case UseMagicTowerSubSteps.SelectSuperWeaponBar:
                tapAtEnemyBox.GetComponent<SpriteFader>().FadeOut(0.5f, null);
                tapHereMagicBox.GetComponent<SpriteFader>().FadeOut(0.5f, null);
                tapHereMenuBox.GetComponent<SpriteFader>().FadeIn(0.5f, null, 1f);
                break;
            case UseMagicTowerSubSteps.SelectSuperWeapon:
                tapAtEnemyBox.GetComponent<SpriteFader>().FadeOut(0.5f, null);
                tapHereMenuBox.GetComponent<SpriteFader>().FadeOut(0.5f, null);
                tapHereMagicBox.GetComponent<SpriteFader>().FadeIn(0.5f, null, 1f);
                // Unlocks the weapon menu button again, because FiredSuperWeapon locks it. This
                // lets a retry after the timeout select the weapon again.
                _specialWeaponsMenuBarBottomButton.SetUnlocked(HudBottomButtonStates.Normal);
                EnableFrostboltRainSuperWeapon(true);
                break;
            case UseMagicTowerSubSteps.FireSuperWeapon:
                tapHereMenuBox.GetComponent<SpriteFader>().FadeOut(0.5f, null);
                tapHereMagicBox.GetComponent<SpriteFader>().FadeOut(0.5f, null);
                tapAtEnemyBox.GetComponent<SpriteFader>().FadeIn(0.5f, null, 1f);
                break;
            case UseMagicTowerSubSteps.FiredSuperWeapon:
                tapHereMenuBox.GetComponent<SpriteFader>().FadeOut(0.5f, null);
                tapHereMagicBox.GetComponent<SpriteFader>().FadeOut(0.5f, null);
                tapAtEnemyBox.GetComponent<SpriteFader>().FadeOut(0.5f, null);
                // Opens the 4-second window in which the deaths must happen. DefeatedEnemySoldiers
                // stops it.
                _unitsDefeatedTimeOut.StartIfNotRunning(UnitsDefeatedTimeOutCR());
                _specialWeaponsMenuBarBottomButton.SetLocked(HudBottomButtonStates.Disabled);
                EnableFrostboltRainSuperWeapon(false);
                break;
            case UseMagicTowerSubSteps.DefeatedEnemySoldiers:
                // Undoes the OnShow setup: clears the cooldown override and the indestructible
                // flags, then clears notices, buttons and menu bars. After 1 more second it
                // finishes the step.
                _unitsDefeatedTimeOut.Stop();
                SuperWeaponManager.Current.ResetSuperWeaponsCooldownOverride();
                _activePlayer.homeBase.Indestructible = false;
                _activePlayer.magicTower.Indestructible = false;
                _activePlayer.missileTower.Indestructible = false;
                GameManager.Current.HidePauseButton(true, true);
                GameNoticeManager.Current.RemoveAllMessagesAndAnimateOut(0.5f);
                ResetButtons();
                _activePlayer.PlayerHudManager.HideMenuBars();
                _activePlayer.PlayerHudManager.superWeaponMenuBar.AbortSuperWeaponAction();
                yield return new WaitForSeconds(1f);
                NotifyStepFinished();
            break;
        }

        yield return null;
    }

    IEnumerator UnitsDefeatedTimeOutCR()
    {
        yield return new WaitForSeconds(4f);
        // This check skips the retry if the player moved on during the 4 seconds, for example to
        // DefeatedEnemySoldiers.
        if (_currentSubStep == UseMagicTowerSubSteps.FiredSuperWeapon)
        {
            PlaySubStep(UseMagicTowerSubSteps.SelectSuperWeapon, null);
        }
    }

    private void OnDestroy()
    {
        _unitsDefeatedTimeOut.Stop();
    }

    public override void OnShow(TutorialStep previousStep)
    {
        base.OnShow(previousStep);

        // A fresh ExtCoroutine is created each time the step is shown, bound to this component.
        _unitsDefeatedTimeOut = new ExtCoroutine(this);
        _tapHereMagicBoxStartPos = tapHereMagicBox.transform.position;
        _tapHereMenuBoxStartPos = tapHereMenuBox.transform.position;

        _activePlayer.homeBase.Indestructible = true;
        _activePlayer.magicTower.Indestructible = true;
        _activePlayer.missileTower.Indestructible = true;
        _enemiesKilled = 0;

        // ResetSuperWeaponsCooldownOverride in DefeatedEnemySoldiers reverts this override.
        SuperWeaponManager.Current.OverrideSuperWeaponCooldowns(1f);
        SuperWeaponManager.Current.PutAllOnCooldown();
        tapHereMenuBox.GetComponent<SpriteFader>().FadeIn(0.5f, null, 1f);
        _activePlayer.PlayerHudManager.GoToUnitMenuBar();

        GameManager.Current.HidePauseButton(false, true);

        // Only the menu hint is visible at first. The magic and enemy boxes start hidden.
        tapHereMagicBox.GetComponent<SpriteFader>().Hide();
        tapAtEnemyBox.GetComponent<SpriteFader>().Hide();

        // Each hint box keeps its x and y but takes the z of the right-side player's HUD button
        // that it points at.
        tapHereMagicBox.transform.position = new Vector3(tapHereMagicBox.transform.position.x, tapHereMagicBox.transform.position.y, PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right).PlayerHudManager.superWeaponMenuBar.magicTowerButton.gameObject.transform.position.z);
        tapHereMenuBox.transform.position = new Vector3(tapHereMenuBox.transform.position.x, tapHereMenuBox.transform.position.y, PlayerManager.Current.GetPlayerOnSide(PlayerSide.Right).PlayerHudManager.unitMenuBar.hudBottomButton.gameObject.transform.position.z);

        GameNoticeManager.Current.AddMessage("Let's try fighting off the enemy attackers  using the Ice Blast tower.", -1f, GameNoticeManager.GameNoticePosition.Tutorial);
        this.SpawnUnits();
        this.DisableAllButtons();
        EnableFrostboltRainSuperWeapon(true);
        _unitsMenuBarBottomButton.SetUnlocked(HudBottomButtonStates.Normal);
        // Entering the first sub-step fades the menu box in and the other two boxes out.
        this.PlaySubStep(UseMagicTowerSubSteps.SelectSuperWeaponBar, null);
    }

    private void SpawnUnits()
    {
        // Spawns three footmen for _enemyPlayer, spaced 0.1 apart along z at -2.0, -2.1 and -2.2.
        // Each one gets half its max health and a 3x move-speed multiplier.
        for (int i = 0; i < 3; i++)
        {
            LivingUnit item = UnitManager.Current.SpawnUnit(UnitType.Footman, _enemyPlayer, _activePlayer, new Vector3(2.5f, 0.05f, -2f - i * 0.1f), false, -1);
            _spawnedUnits.Add(item);
            _spawnedUnits[i].SetMaxHealth(_spawnedUnits[i].MaxHealth * 0.5f, true);
            _spawnedUnits[i].AddMoveSpeedMultiplier("MULTIPLIER_MOVE_SPEED_TUTORIAL_SPEED_UP", 3.0f, true);
        }
    }

    /// <summary>
    /// Sub-steps in forward order. Handlers can also step back from FireSuperWeapon to
    /// SelectSuperWeapon and from SelectSuperWeapon to SelectSuperWeaponBar.
    /// </summary>
    private enum UseMagicTowerSubSteps
    {
        SelectSuperWeaponBar = 0,
        SelectSuperWeapon = 1,
        FireSuperWeapon = 2,
        FiredSuperWeapon = 3,
        DefeatedEnemySoldiers = 4,
        Unknown = 5,
    }
}
