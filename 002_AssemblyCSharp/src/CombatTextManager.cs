/*
 * Pops up combat words above the battlefield through a scene-wide instance set in Awake and
 * cleared in OnDestroy. The three ShowCombatText overloads chain. A type alone picks a random word
 * from that type's list. A type and message picks the colour, whether to tilt, and how long the
 * text stays. The full overload spawns the text near the position and schedules its removal.
 * Damage stays 0.5 s, crit and heroic 1 s, and harvest return 0.4 s without tilt.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Collections;

public class CombatTextManager : MonoBehaviour
{
    public GameObject combatTextPrefab;
    
    public Color damageColor;
    public Color critColor;
    public Color heroicColor;
    public Color harvestReturnColor;

    public List<String> damageWords;
    public List<String> critWords;
    public List<String> heroicWords;
    public List<String> harvestReturnWords;

    public float yPosition = 2f;

    private static CombatTextManager _current = null;
    public static CombatTextManager Current
    {
        get
        {
            return _current;
        }
    }

    private void Awake()
    {
        _current = this;
    }

    public void ShowCombatText(Vector3 position, CombatTextType combatTextType, string combatTextMessage)
    {
        // Type values without a case show nothing.
        switch( combatTextType ) {
        case CombatTextType.Damage:
            ShowCombatText( position, damageColor, combatTextMessage, true, 0.5f );
            break;

        case CombatTextType.Crit:
            ShowCombatText( position, critColor, combatTextMessage, true, 1f );
            break;

        case CombatTextType.Heroic:
            ShowCombatText( position, heroicColor, combatTextMessage, true, 1f );
            break;

        case CombatTextType.HarvestReturn:
            ShowCombatText( position, harvestReturnColor, combatTextMessage, false, 0.4f );
            break;
        }
    }

    public void ShowCombatText(Vector3 position, CombatTextType combatTextType)
    {
        switch( combatTextType ) {
        case CombatTextType.Damage:
            ShowCombatText( position, combatTextType, GetRandomWordFromWordList(damageWords));
            break;

        case CombatTextType.Crit:
            ShowCombatText( position, combatTextType, GetRandomWordFromWordList(critWords));
            break;

        case CombatTextType.Heroic:
            ShowCombatText( position, combatTextType, GetRandomWordFromWordList(heroicWords));
            break;

        case CombatTextType.HarvestReturn:
            ShowCombatText( position, combatTextType, GetRandomWordFromWordList(harvestReturnWords));
            break;
        }
    }

    public void ShowCombatText(Vector3 position, Color color, string combatTextMessage, bool randomRotation, float visibleTime)
    {
        CombatText instance = InstantiateUtility.Instantiate<CombatText>(combatTextPrefab, true);

        // Offsets of up to ±0.1 on x and z keep texts at one spot from stacking exactly; y is
        // replaced by yPosition so all texts sit at one height.
        float randomXOffset = UnityEngine.Random.Range(-0.1f, 0.1f);
        float randomZOffset = UnityEngine.Random.Range(-0.1f, 0.1f);
        float randomRotationOffset = randomRotation ? UnityEngine.Random.Range(-10f, 10f) : 0;

        Vector3 newPosition = position;
        newPosition.x += randomXOffset;
        newPosition.y = yPosition;
        newPosition.z += randomZOffset;

        instance.ShowText(combatTextMessage, newPosition, randomRotationOffset, color);
        // The removal timer runs on this manager, not on the text.
        StartCoroutine(DestroyCombatText(instance, visibleTime));
    }

    private IEnumerator DestroyCombatText(CombatText combatText, float delay)
    {
        yield return new WaitForSeconds(delay);
        combatText.DestroyText();
    }

    private string GetRandomWordFromWordList(List<String> wordList)
    {
        // The int Range excludes its upper bound, so a list of 3 gives index 0 to 2. An empty list
        // yields 0 and the index is out of range, so every word list needs at least one entry.
        int randomNumber = UnityEngine.Random.Range(0, wordList.Count);
        return wordList[randomNumber];
    }

    private void OnDestroy()
    {
        _current = null;
    }
}
