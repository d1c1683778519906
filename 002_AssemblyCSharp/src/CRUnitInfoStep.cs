/*
 * Celebrates a newly unlocked unit. Initialize reads the UnitType from the chapter arguments,
 * builds a unit info card from the chapter's prefab at zero scale under cardContainer, and creates
 * a tap-to-continue prompt. OnShow fades the screen toward black. A coroutine then plays sounds,
 * emits confetti and springs the card to full size before starting the prompt. A left mouse press
 * finishes the step. Hiding either waits and animates out, or on cancel cleans up at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CRUnitInfoStep : TutorialStep {

    public Transform cardContainer;
    public RotateSprite[] spriteRotations;
    public PulsateSprite[] spritePulsations;
    public ParticleSystem confettiParticleSystem;
    public AnimateItIn titleAnimateIn;

    private UnitType _unitType;
    private TapToContinue _tapToContinue;
    private UnitInfoCard _card;

    public override void Initialize(TutorialChapter tutorialChapter)
    {
        // The argument's type must be exactly UnitType, not merely castable to it. Otherwise
        // _unitType keeps its current value, which is the enum default on a fresh instance.
        if (tutorialChapter.ChapterArguments != null && tutorialChapter.ChapterArguments.GetType() == typeof(UnitType))
        {
            _unitType = (UnitType)tutorialChapter.ChapterArguments;
        }

        var unitTypeInfo = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(_unitType);

        // This cast throws InvalidCastException if the step is placed in any other chapter type.
        var crTutorialUnitUnlockedChapter = (CRUnitUnlockedTutorialChapter)tutorialChapter;
        _card = crTutorialUnitUnlockedChapter.unitInfoCardPrefab.Instantiate<UnitInfoCard>(true);
        _card.Initialize(unitTypeInfo, 0, PlayerColor.Blue, true);
        _card.transform.parent = cardContainer;
        _card.transform.localPosition = Vector3.zero;
        _card.transform.localRotation = Quaternion.identity;
        // Scale starts at zero so the card stays invisible until ShowCardCR springs it to
        // Vector3.one.
        _card.transform.localScale = Vector3.zero;

        CreateToContinue(crTutorialUnitUnlockedChapter.tapToContinuePrefab, crTutorialUnitUnlockedChapter.tapToContinueParent);
        crTutorialUnitUnlockedChapter.tapToContinueAnchor.AnchorTransform();

        base.Initialize(tutorialChapter);
    }

	private void Update () {
        // Nothing here checks the reveal state, so a click at any time while enabled ends the
        // step, even before the card appears.
        if (Input.GetMouseButtonDown(0))
        {
            NotifyStepFinished();
        }
	}

    public override void OnShow(TutorialStep previousStep)
    {
        base.OnShow(previousStep);
        FadeToBlack.Current.FadeIn(0.5f, null, 0.5f);
        _card.transform.localScale = Vector3.zero;
        StartCoroutine(ShowCardCR());
    }

    private IEnumerator ShowCardCR()
    {
        // Lets the 0.5-second fade finish before the reveal. Confetti then comes in two bursts of
        // 100 particles, 0.15 seconds apart.
        yield return new WaitForSeconds(0.5f);
        SoundManager.Current.Play(GameSounds.UnitUnlocked);
        SoundManager.Current.Play(GameSounds.LevelUnlocked);
        titleAnimateIn.BringIn();
        confettiParticleSystem.Emit(100);
        yield return new WaitForSeconds(0.15f);
        confettiParticleSystem.Emit(100);
        AnimateScale.Do(_card.gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.spring, 0.5f, 0f, null, null);
        for (var i = 0; i < spriteRotations.Length; i++)
        {
            spriteRotations[i].Hide(false);
        }
        for (var i = 0; i < spritePulsations.Length; i++)
        {
            spritePulsations[i].StartScaleSprite();
        }
        StartTapToContinue();
    }

    public override void OnHide(TutorialStep nextStep, bool cancelled)
    {
        StartCoroutine(OnHideCR(nextStep, cancelled));
    }

    private IEnumerator OnHideCR(TutorialStep nextStep, bool cancelled)
    {
        // A normal finish waits 0.5 seconds, animates the title out and removes the fade. A cancel
        // only cleans up.
        if (!cancelled)
        {
            yield return new WaitForSeconds(0.5f);
            CleanUp();
            titleAnimateIn.BringOut();
            FadeToBlack.Current.FadeOut(0f, null);
        } else {
            CleanUp();
        }
        base.OnHide(nextStep, cancelled);
    }

    public void CleanUp()
    {
        // The card and the prompt are set to null after being destroyed, so a repeated CleanUp
        // call skips them.
        if (_card != null)
        {
            _card.gameObject.Destroy();
            _card = null;
        }
        for (var i = 0; i < spriteRotations.Length; i++)
        {
            spriteRotations[i].Hide(true);
        }
        for (var i = 0; i < spritePulsations.Length; i++)
        {
            spritePulsations[i].StopScalSprite();
        }
        confettiParticleSystem.Stop();
        confettiParticleSystem.Clear();
        StopAndCleanupTapToContinue();
    }

    private void CreateToContinue(GameObject tapToContinuePrefab, Transform tapToContinueParent)
    {
        // At most one prompt is created per instance, and later calls keep the existing one.
        if (_tapToContinue == null)
        {
            _tapToContinue = tapToContinuePrefab.Instantiate<TapToContinue>(false);
            _tapToContinue.transform.parent = tapToContinueParent;
            _tapToContinue.transform.localPosition = Vector3.zero;
        }
    }

    private void StopTapToContinue()
    {
        if (_tapToContinue != null)
        {
            _tapToContinue.StopTapToContinue();
        }
    }

    private void StopAndCleanupTapToContinue()
    {
        if (_tapToContinue != null)
        {
            StopTapToContinue();
            _tapToContinue.gameObject.Destroy();
            _tapToContinue = null;
        }
    }

    private void StartTapToContinue()
    {
        if (_tapToContinue != null)
        {
            _tapToContinue.StartTapToContinue();
        }
    }

}
