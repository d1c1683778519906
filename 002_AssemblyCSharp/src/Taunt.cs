/*
 * Makes a unit taunt nearby enemies on a random cooldown. Enabling subscribes to the unit's
 * Initialized and state-change events. Initialize reads threat, cooldown range and radius from the
 * unit's settings and primes the cooldown. With tauntOnlyOnAttack, the taunt loop runs only while
 * the unit is in the AttackingEnemy state; otherwise it runs from initialization on. Each taunt
 * adds threat toward this unit to every alive enemy in range and flashes the taunt symbol and
 * text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Taunt : MonoBehaviour
{
    public LivingUnit unit;
    private CooldownTracker _tauntCooldownTracker;
    private bool _initialized;
    
    public SpriteFader tauntSymbolFader;
    private ExtCoroutine _tauntCR;

    private float _threatPerTaunt = 500;
    private float _tauntMinCooldown = 4;
    private float _tauntMaxCooldown = 8;
    private float _tauntRadius = 3;
    public bool tauntOnlyOnAttack = true;
    public bool showTauntCombatText = true;

    private void Initialize()
    {
        // The tracker is made once and kept across reinitializations, while the coroutine wrapper
        // is recreated each time.
        if( !_initialized ) {
            _tauntCooldownTracker = new CooldownTracker();
            _initialized = true;
        }

        _tauntCR = new ExtCoroutine( this );
        if( tauntSymbolFader != null ) {
            tauntSymbolFader.Hide();
        }

        // These settings overwrite the field defaults.
        _threatPerTaunt = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit( unit.unitType ).tauntThreatPerTaunt;
        _tauntMinCooldown = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit( unit.unitType ).tauntMinCooldown;
        _tauntMaxCooldown = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit( unit.unitType ).tauntMaxCooldown;
        _tauntRadius = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit( unit.unitType ).tauntRadius;
        _tauntCooldownTracker.InitializeAndReset( UnityEngine.Random.Range( _tauntMinCooldown, _tauntMaxCooldown ) );
        _tauntCooldownTracker.ConsumeCooldown();

        if(!tauntOnlyOnAttack) {
            _tauntCR.StartIfNotRunning( TauntCR() );
        }
    }

    private void OnEnable()
    {
        unit.Initialized += OnUnitInitialized;
        unit.stateManager.StateChanged += OnUnitstateManagerStateChanged;
    }

    private void OnDisable()
    {
        // _tauntCR stays null until the first Initialize.
        if( _tauntCR != null ) _tauntCR.Stop();
        
        unit.Initialized -= OnUnitInitialized;
        unit.stateManager.StateChanged -= OnUnitstateManagerStateChanged;
    }

    private void OnUnitInitialized()
    {
        Initialize();
    }

    private void OnUnitstateManagerStateChanged( State newState )
    {
        // Ignored before initialization, and when taunting is not tied to attacking.
        if( _initialized && tauntOnlyOnAttack ) {
            if( ( newState as AttackingEnemy ) != null ) {
                // Stopping before starting makes each entry into attacking restart the loop from
                // the top.
                _tauntCR.Stop();
                _tauntCR.StartIfNotRunning( TauntCR() );
            
            } else {
                _tauntCR.Stop();
                HideTauntSymbol();
            }
        }
    }

    private void HideTauntSymbol(float delay = 0)
    {
        // Runs as its own coroutine so the delay does not hold up the taunt loop.
        StartCoroutine( HideTauntSymbolCR( delay ) );
    }

    private void ShowTauntSymbol()
    {
        if( tauntSymbolFader != null ) {
            tauntSymbolFader.FadeIn( 0.5f );
        }
    }

    private IEnumerator HideTauntSymbolCR(float delay)
    {
        if( delay > 0 ) {
            yield return new WaitForSeconds( delay );
        }
        if( tauntSymbolFader != null ) {
            tauntSymbolFader.FadeOut( 0.33f );
        }
    }

    private IEnumerator TauntCR()
    {
        while( !unit.IsKilled ) {
            // Only a true result taunts; the next cooldown is then rerolled between min and max,
            // for example 4 to 8 s.
            if( _tauntCooldownTracker.ConsumeCooldown() ) {
                _tauntCooldownTracker.SetCooldown( UnityEngine.Random.Range( _tauntMinCooldown, _tauntMaxCooldown ) );

                var foundUnits = FindPOIUtility.FindAliveEnemyUnitsInArea(unit.ownedByPlayer, unit.GetCenterPosition(), _tauntRadius);

                // Show fader
                ShowTauntSymbol();
                if( tauntSymbolFader != null ) {
                    AnimateScale.Do( tauntSymbolFader.fadeObject.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one, new EZAnimation.Interpolator( EZAnimation.spring ), 0.5f, 0f, null, null );
                }

                if( showTauntCombatText ) {
                    CombatTextManager.Current.ShowCombatText( unit.GetCenterPosition(), CombatTextType.Heroic, "TAUNT!!" );
                }                
                // foreach casts each found unit to LivingUnit.
                foreach( LivingUnit foundUnit in foundUnits ) {
                    foundUnit.AddNonDamageThreat( _threatPerTaunt, unit );
                }

                // Hide fader
                HideTauntSymbol( 0.5f );
            }

            // Waking 0.01 s after the remaining time lands just past the cooldown's end: 3.2 s
            // left waits 3.21 s.
            yield return new WaitForSeconds( _tauntCooldownTracker.GetTimeRemaining() + 0.01f );
        }
    }
}
