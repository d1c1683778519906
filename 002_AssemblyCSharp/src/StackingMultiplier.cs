using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Combines named multipliers by multiplying them together. With no entries the result is 1;
/// entries of 1.5 and 2 give 3.
/// </summary>
public class StackingMultiplier {
	
	private Dictionary<string,float> _stackingMultipliers = new Dictionary<string, float>();
	
	private float _calculatedMultiplier = 1f;
	#region Properties
	
	public float CurrentMultiplier { get { return _calculatedMultiplier; } }
	#endregion
	#region Public functions
	public void Initialize () {
		Clear ();	
	}
	
	public void Clear () {
		_stackingMultipliers.Clear ();
		RecalculateMultiplier ();
	}
	
	/// <summary>
	/// Adds a multiplier into the list with the key. Boolean telling whether the key already exists or not. Returns false if you try to add an existing value with updateOldValueIfAlreadyExists = false
	/// </summary>
	/// <param name="key">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="multiplierValue">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <param name="updateOldValueIfAlreadyExists">
	/// A <see cref="System.Boolean"/>
	/// </param>
	public bool AddMultiplier (string key, float multiplierValue, bool updateOldValueIfAlreadyExists) {
		// Dictionary lookups throw on a null key.
		if (!_stackingMultipliers.ContainsKey (key)) {
			_stackingMultipliers.Add (key, multiplierValue);
			RecalculateMultiplier ();
			return true;
		} else if (updateOldValueIfAlreadyExists) {
			_stackingMultipliers[key] = multiplierValue;
			RecalculateMultiplier ();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Removes the multiplier.
	/// </summary>
	/// <param name="key">
	/// A <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// returns true if the key was found and successfully removed
	/// </returns>
	public bool RemoveMultiplier(string key) {
		if (_stackingMultipliers.Remove (key)) {
			RecalculateMultiplier();
			return true;
		}
		return false;
	}
	#endregion
	
	#region Helper functions
	private void RecalculateMultiplier() {
		// The product is rebuilt from all values, so removing a zero entry restores the product
		// without any division.
		_calculatedMultiplier = 1f;
		foreach (float dicValue in _stackingMultipliers.Values) {
			_calculatedMultiplier *= dicValue;
		}
	}
	#endregion
	
}
