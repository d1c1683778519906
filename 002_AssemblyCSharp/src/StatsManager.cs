/*
 * Keeps one stat array per player key and exposes typed reads and writes by stat id. Each array is
 * created from a GameStats instance the first time its key is asked for. Every write goes through
 * StatValueChanged, which broadcasts the changed Stat through Messenger. Any lookup also
 * initializes the manager, so calling Initialize first is optional. Reset drops all keys, and the
 * next lookup starts over with a new GameStats.
 */
using System.Collections.Generic;
using UnityEngine;


public class StatsManager : MonoBehaviour
{
		#region Statics
	
		private static StatsManager _current = null;

		public static StatsManager Current {
				get {
						return _current;
				}
		}
		#endregion

		private Dictionary<string,Stat[]> _statsForPlayer = null;
		private bool _initialized = false;
		private IGameStats _gameStats;

		public void Initialize ()
		{
				if (_initialized == false) {
						_gameStats = new GameStats ();
						_statsForPlayer = new Dictionary<string, Stat[]> ();
						_initialized = true;
				}
		}

		public void Reset ()
		{
				if (_initialized) {
						_statsForPlayer.Clear ();
						_initialized = false;
				}
		}

		private Stat[] GetStatsForPlayer (string key)
		{
				Stat[] stats = null;

				//Ensure that the correct key and initialization has been done in the case that the scene has been loaded with it's
				//own initialization process
				Initialize ();

				// The first lookup for a key stores whatever GetAvailableStats returns. Later
				// lookups for that key get the same array, so edits to its Stat objects persist.
				if (!_statsForPlayer.TryGetValue (key, out stats)) {
						stats = _gameStats.GetAvailableStats ();
						_statsForPlayer.Add (key, stats);
				}
				return _statsForPlayer [key];
		}

		#region Unity_Methods
	
		private void Awake ()
		{
				_current = this;
		}
	
		private void OnDestroy ()
		{
				_current = null;
		}
	
		void Start ()
		{
		}
		#endregion
	
		/// <summary>
		/// A linear scan returns the first stat with that id, or null. On null the typed getters
		/// return their default and the setters do nothing.
		/// </summary>
		public Stat GetStatForPlayer (string statId, string key)
		{
				foreach (Stat stat in GetStatsForPlayer(key)) {
						if (stat.id == statId) {
								return stat;
						}
				}
				return null;
		}

		/// <summary>
		/// The default is used only when the id is missing, not when the stat holds a different
		/// value type.
		/// </summary>
		public float GetStatFloatValue (string statId, float defaultValue, string key)
		{
				Stat stat = GetStatForPlayer (statId, key);
				if (stat != null) {
						return stat.floatValue;
				} else {
						return defaultValue;
				}
		}

		public int GetStatIntValue (string statId, int defaultValue, string key)
		{
				Stat stat = GetStatForPlayer (statId, key);
				if (stat != null) {
						return stat.intValue;
				} else {
						return defaultValue;
				}
		}

		public string GetStatStringValue (string statId, string defaultValue, string key)
		{
				Stat stat = GetStatForPlayer (statId, key);
				if (stat != null) {
						return stat.stringValue;
				} else {
						return defaultValue;
				}
		}

		/// <summary>
		/// Adds 1 to intValue whatever the stat's valueType. An int amount picks the int overload
		/// and a float amount the float one, so pass 1f to add to floatValue.
		/// </summary>
		public void IncreaseStatValue (string statId, string key)
		{
				Stat stat = GetStatForPlayer (statId, key);
				if (stat != null) {
						stat.intValue += 1;
						StatValueChanged (stat);
				}
		}

		public void IncreaseStatValue (string statId, float amount, string key)
		{
				Stat stat = GetStatForPlayer (statId, key);
				if (stat != null) {
						stat.floatValue += amount;
						StatValueChanged (stat);
				}
		}

		public void IncreaseStatValue (string statId, int amount, string key)
		{
				Stat stat = GetStatForPlayer (statId, key);
				if (stat != null) {
						stat.intValue += amount;
						StatValueChanged (stat);
				}
		}

		public void SetStatValue (string statId, float value, string key)
		{
				Stat stat = GetStatForPlayer (statId, key);
				if (stat != null) {
						stat.floatValue = value;
						StatValueChanged (stat);
				}
		}

		public void SetStatValue (string statId, string value, string key)
		{
				Stat stat = GetStatForPlayer (statId, key);
				if (stat != null) {
						stat.stringValue = value;
						StatValueChanged (stat);
				}
		}

		public void SetStatValue (string statId, int value, string key)
		{
				Stat stat = GetStatForPlayer (statId, key);
				if (stat != null) {
						stat.intValue = value;
						StatValueChanged (stat);
				}
		}

		private void StatValueChanged (Stat stat)
		{
			
				// Listeners must register this exact event name with Messenger<Stat> to receive
				// each change made here.
				Messenger<Stat>.Invoke ("NotifyGameStatChanged", stat);
		}
}
