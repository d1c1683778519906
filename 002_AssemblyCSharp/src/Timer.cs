/*
 * Raises Tick with the seconds elapsed since the last start, once per update interval, from a
 * coroutine hosted on a given MonoBehaviour. InitializeResetAndStart must run before Stop can do
 * anything. Calling it again resets the start time and interval and reuses the same coroutine
 * holder.
 */
using UnityEngine;
using System.Collections;
using System;

public class Timer {
	public event Action<float> Tick;
	
	public void InitializeResetAndStart(MonoBehaviour owner, float updateInterval = 1f) {
		_updateInterval = updateInterval;
		_startTime = Time.time;
		
		// The holder is created once, so an owner passed on a later call is ignored.
		if (_tickCR == null) {
			_tickCR = new ExtCoroutine(owner);
		}
		
		_tickCR.StartIfNotRunning(TickCR());
	}
	
	public void Stop()
	{
		if (_tickCR != null) {
			_tickCR.Stop();	
		}
	}
	
	IEnumerator TickCR() {
		while (true) {
			// The interval is read on every pass, so a new interval takes effect at the next wait,
			// and the first Tick comes one full interval after start.
			yield return new WaitForSeconds(_updateInterval);
			
			if (Tick != null) {
				Tick(GetElapsedTime());
			}
		}
	}
	
	public float GetElapsedTime() {
		return Time.time - _startTime;
	}
	
	private float _startTime;
	private ExtCoroutine _tickCR;
	private float _updateInterval = 1f;
}
