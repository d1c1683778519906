/*
 * Adds up the damage it is given. The first Damage call records the start time and schedules
 * CalculateDps every half second, which divides the total damage by the elapsed time.
 */
using UnityEngine;

public class DpsCounter : MonoBehaviour
{
    private bool _started;
    private float _startTime;
    private float totalDamage;
    private float _lastDamageAmount;

    public void Damage(float amount)
    {
        if (!_started)
        {
            StartCounter();
        }
        _lastDamageAmount = amount;
        totalDamage += amount;
    }

    void CalculateDps()
    {
        var dps = totalDamage / (Time.time - _startTime);
    }

    void StartCounter()
    {
        _started = true;
        _startTime = Time.time;
        InvokeRepeating("CalculateDps", 0, 0.5f);
    }

}
