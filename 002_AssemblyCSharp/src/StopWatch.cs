/*
 * Measures real-time intervals with Time.realtimeSinceStartup, which keeps running when the time
 * scale is 0, and subtracts time spent paused. Start resets everything, so the call order is
 * Start, optional Pause/Resume pairs, then Stop.
 */
using UnityEngine;
using System.Diagnostics;

public class Stopwatch
{

		private float _startTime = 0;
		private float _stopTime = 0;
		private	float _lastPauseTime = 0;
		private	float	_totalPausedTime = 0;
		private bool _isPaused = false;

		public float LastClockedTime {
				get {
						// Start at 10, pause at 12, resume at 15 and stop at 20 gives 20 − 10 − 3
						// = 7 seconds.
						float lastTime = _stopTime - _startTime - _totalPausedTime;
						return lastTime;
				}
		}

		public float GetElapsedTimeSinceStart ()
		{
				// A pause that is still open is not subtracted until Resume adds it.
				float elapsedClockTicks = Time.realtimeSinceStartup - _startTime - _totalPausedTime;
				return elapsedClockTicks;
		}

		public void Start ()
		{	
				Reset ();
				_startTime = Time.realtimeSinceStartup;
		}

		public void Stop ()
		{
				_stopTime = Time.realtimeSinceStartup;
		}

		public void Pause ()
		{
				if (_isPaused == false) {
						_isPaused = true;
						_lastPauseTime = Time.realtimeSinceStartup;
				}
		}

		public void Resume ()
		{
				if (_isPaused == true) {
						_isPaused = false;
						_totalPausedTime += Time.realtimeSinceStartup - _lastPauseTime;
				}
		}

		public void Reset ()
		{
				_isPaused = false;
				_startTime = 0;
				_stopTime = 0;
				_lastPauseTime = 0;
				_totalPausedTime = 0;
		}
}
