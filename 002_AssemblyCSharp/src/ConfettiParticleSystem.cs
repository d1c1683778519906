/*
 * Bursts confetti through a scene-wide instance. Each SpawnConfetti call creates a particle
 * system, emits a fixed count of particles at a point and tracks it until a delayed action stops
 * it after its duration. StopAndClearAllParticleSystems ends every tracked system at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfettiParticleSystem : MonoBehaviour
{
    private static ConfettiParticleSystem _current = null;
    public static ConfettiParticleSystem Current
    {
        get
        {
            return _current;
        }
    }

    public GameObject confettiParticlesPrefab;
    private readonly List<ParticleSystem> _particleSystems = new List<ParticleSystem>();

    private void Awake()
    {
        _current = this;
    }

    public void SpawnConfetti( Vector3 pos, int amount )
    {
        var ps = InstantiateUtility.Instantiate<ParticleSystem>(confettiParticlesPrefab, true);
        // Stopped and cleared first so only the explicit Emit burst below shows.
        ps.Stop();
        ps.Clear();
        ps.transform.position = pos;
        ps.Emit(amount);

        _particleSystems.Add(ps);

        // After one duration the system is stopped, dropped from tracking and returned to the pool.
        InvokeUtility.RunActionDelayed(() => {
            if( ps != null ) {
                ps.Stop();
                ps.Clear();
                _particleSystems.Remove(ps);
                InstantiateUtility.Destroy(ps.gameObject);
            }
        }, ps.duration, this);
    }

    public void StopAndClearAllParticleSystems()
    {
        foreach( var ps in _particleSystems ) {
            ps.Stop();
            ps.Clear();
            InstantiateUtility.Destroy(ps.gameObject);
        }

        // Emptied after the loop, since removing entries inside the foreach would break the
        // enumeration.
        _particleSystems.Clear();
    }

    private void OnDestroy()
    {
        _current = null;
    }    
}
