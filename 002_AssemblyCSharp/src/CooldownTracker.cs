using UnityEngine;

public class CooldownTracker {
  private float _cooldown;
  private float _startTime;
  private bool _cooldownStartedOnce;

	/// <summary>
	/// A cooldown that has never started counts as ready.
	/// </summary>
	public void InitializeAndReset(float cooldown) {
    _cooldown = cooldown;
    _cooldownStartedOnce = false;
    _startTime = 0f;
  }

  public float Cooldown {
    get { return _cooldown; }
  }

  private void StartCooldown() {
    _startTime = Time.time;
    _cooldownStartedOnce = true;
 	}

  public void SetCooldown(float newCooldown) {
    _cooldown = newCooldown;
  }
  
  public bool IsReady() {
    if (!_cooldownStartedOnce || Time.time - _startTime >= _cooldown) {
      // Ability is ready, or timer is already done.
      return true;
    }
    return false;
  }

	public float GetTimeRemaining() {
    if (IsReady()) {
      return 0;
    }
    // Time.time is scaled game time, so pausing or changing timeScale changes the countdown.
    return _cooldown - (Time.time - _startTime);
  }

  public float GetPercentRemaining(bool singleDigitPercent = false) {
    float time = GetTimeRemaining();
    if (time > 0) {
      // The fraction is remaining time over the full cooldown: 25 of 100 seconds gives 0.25, or 25
      // when singleDigitPercent is false.
      float factor = time / _cooldown;
      if (singleDigitPercent) {
        return factor;
      } else {
        return factor * 100;
      }
    }
    return 0;
  }
  
  // Checks if the timer is already done and restarts it if it is (and returns true), otherwise returns false.
  public bool ConsumeCooldown() {
    if (IsReady()) {
      StartCooldown();
      return true;
    }
    return false;
  }
}
