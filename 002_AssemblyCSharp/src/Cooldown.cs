using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Keeps track of a cooldown timer, specified in seconds.
// An example of a cooldown would be: cooldown is set to 100 seconds and when the cooldown is used it would take 100 seconds before you could use it again.
public class Cooldown : MonoBehaviour {
  private CooldownTracker _cooldownTracker;

  public event Action<Cooldown> CooldownUpdated;
  public event Action<Cooldown> CooldownReady;

  /// <summary>
  /// Resetting stops the update loop, so no Ready event fires for the old timer.
  /// </summary>
  public void InitializeAndReset(float cooldown) {
    if (_cooldownTracker == null) {
      _cooldownTracker = new CooldownTracker();
    }
    _cooldownTracker.InitializeAndReset(cooldown);
    StopAllCoroutines();
  }

  /// <summary>
  /// Throws if called before InitializeAndReset creates the tracker.
  /// </summary>
  public float MaxCooldown {
    get { return _cooldownTracker.Cooldown; }
  }

  /// <summary>
  /// Raises Updated every frame while time remains. When time runs out it raises Updated once more,
  /// then Ready, and stops.
  /// </summary>
  private IEnumerator UpdateCooldown() {
    while (true) {
      if (GetTimeRemaining() > 0) {
        if (CooldownUpdated != null) {
          CooldownUpdated(this);
        }
      } else {
        if (CooldownUpdated != null) {
          CooldownUpdated(this);
        }
        if (CooldownReady != null) {
          CooldownReady(this);
        }
        break;
      }
      yield return null;
    }
  }

  public void SetCooldown(float newCooldown) {
    _cooldownTracker.SetCooldown(newCooldown);
  }
  
  public bool IsReady() {
    return _cooldownTracker.IsReady();
  }

  public float GetPercentRemaining(bool singleDigitPercent) {
    return _cooldownTracker.GetPercentRemaining(singleDigitPercent);
  }

  public float GetTimeRemaining() {
    return _cooldownTracker.GetTimeRemaining();
  }
  
  // Checks if the timer is already done and restarts it if it is (and returns true), otherwise returns false.
  public bool ConsumeCooldown() {
    bool stoppedCooldown = _cooldownTracker.ConsumeCooldown();
    if (stoppedCooldown) {
      // Stops any running loop first so only one update loop runs at a time.
      StopCoroutine("UpdateCooldown");
      StartCoroutine("UpdateCooldown");
    }
    return stoppedCooldown;
  }
}
