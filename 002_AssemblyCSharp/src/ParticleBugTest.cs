using UnityEngine;

/// <summary>
/// Class to test bug in Unity.
/// 
/// Repro:
/// - Play the scene
/// - Press 'S' to stop the particle system
/// - Press 'D' to stop, play again and align the timer at zero.'
/// - Press 'A' to only clear the particle system.
/// </summary>
public class ParticleBugTest : MonoBehaviour
{
    private ParticleSystem particleSystem;

    // Use this for initialization
    void Start()
    {
        particleSystem = GetComponentInChildren<ParticleSystem>();
        // Starts stopped, so particles appear only after D is pressed.
        particleSystem.Stop();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            particleSystem.Stop();
        }

        if (Input.GetKeyDown(KeyCode.A))
        {
            particleSystem.Clear();
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            // Time is set to zero both before and after Play, as the repro step for D describes.
            particleSystem.time = 0;
            particleSystem.Play();
            particleSystem.time = 0;
        }
    }
}
