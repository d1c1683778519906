/*
 * Wraps an enumerator so it can be paused, resumed and stopped. CallWrapper runs as a coroutine on
 * the owner, steps the enumerator itself and forwards each yielded value. Only one enumerator runs
 * at a time.
 */
using UnityEngine;
using System.Collections;

public class ExtCoroutine
{
    #region Properties
    
    private IEnumerator _currentMethodToCall;
    
    private MonoBehaviour _owner;
    private bool _running;
    private bool _paused;
    private bool _stopped;
    
    #endregion
    #region Constructors
    
    public ExtCoroutine(MonoBehaviour owner)
    {
        _owner = owner;
    }
    
    #endregion
  
    #region Methods
    
    public bool Running { get { return _running; } }
    public bool Paused { get { return _paused; } }
    
    public void Pause()
    {
        _paused = true;
    }
    
    /// <summary>
    /// Pauses and returns a one-frame coroutine, so a caller can yield on it.
    /// </summary>
    public Coroutine YieldPause()
    {
        Pause();
        return _owner.StartCoroutine(YieldNull());   
    }
    
    private IEnumerator YieldNull()
    {
        yield return null;
    }
    
    public void Unpause()
    {
        _paused = false;
    }

    /// <summary>
    /// Ignored while another enumerator is running; call Stop first to replace it.
    /// </summary>
    public void StartIfNotRunning(IEnumerator methodToCall)
    {
        if (!_running)
        {
            _running = true;
            _stopped = false;
            _currentMethodToCall = methodToCall;
            _owner.StartCoroutine(CallWrapper(methodToCall));
        }
    }

    /// <summary>
    /// Takes effect the next time the wrapper resumes, not immediately.
    /// </summary>
    public void Stop()
    {
        _stopped = true;
        _running = false;
    }

    IEnumerator CallWrapper(IEnumerator methodToCall)
    {
        // The identity check ends an old wrapper that is still suspended after a Stop and restart,
        // so two wrappers never step the current enumerator.
        while (_running && methodToCall == _currentMethodToCall)
        {
            if (_paused)
            {
                yield return null;
            }
            else
            {
                if (methodToCall != null && methodToCall.MoveNext())
                {
                    yield return methodToCall.Current;
                }
                else
                {
                    _running = false;
                }
            }
        }
    }
    #endregion
}
