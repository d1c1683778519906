using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps accumulated threat per attacker and tracks the one this unit should aggro.
/// </summary>
public class ThreatManager
{
		private float _highestThreatFromValue = 0;
		private UnitBase _highestThreatFrom;
		private LivingUnit _owner;
		
		private Dictionary<UnitBase, float> _threatList = new Dictionary<UnitBase, float>();
			
		/// <summary>
		/// A new unit takes over as highest threat only if it exceeds the current value by more
		/// than 10%, e.g. current 10 needs above 11.
		/// </summary>
		private float aggroThreshold = 1.1f;
		
		
		public ThreatManager(LivingUnit owner)
		{
			this._owner = owner;
		}
		
		/* ******** Threat Utilities ******** */
		public void AddThreat(float addedThreat, UnitBase fromUnit)
		{
			// Attackers that are already killed add no threat.
			if (!fromUnit.IsKilled)
			{
				// if the threat does not already exist, add it as a new threat
				if(!_threatList.ContainsKey(fromUnit)) 
				{
					_threatList.Add(fromUnit, addedThreat);

				}
				// if the threat already exists, add it to the total threat
				else
				{
					_threatList[fromUnit] += addedThreat;
				}
				
				
				//see if the value changed, and if it did see if that is a new highest
				
				// get the threat based on the current fromUnit
				float fromCurrentThreat = _threatList[fromUnit];
				
				// check if the incoming unit is higher than the existing highest threat
				
				// set bool to true if the new highest has overcome the aggroThreshold
				bool newHighestThreat = false;
				// With a highest value of 0, any positive threat becomes the new highest.
				if (fromCurrentThreat > _highestThreatFromValue*aggroThreshold) {
					newHighestThreat = true; //incoming unit is significantly higher threat
				}
				
				if (newHighestThreat) {
					_highestThreatFromValue = fromCurrentThreat;
					_highestThreatFrom = fromUnit;
				}
				
			}
		}
		
		
		/// <summary>
		/// Picks the plain maximum with no threshold; ties keep the first entry in dictionary
		/// order.
		/// </summary>
		private void RecalculateHighestThreat() {
			_highestThreatFrom = null;
			_highestThreatFromValue = 0;
			
			// for each unit in our threat list, check its threat rating
			foreach (KeyValuePair<UnitBase, float> pair in _threatList) {
				if (_highestThreatFrom == null) {
					_highestThreatFrom = pair.Key;
					_highestThreatFromValue = pair.Value;
				}
				else if (pair.Value > _highestThreatFromValue) {
					_highestThreatFrom = pair.Key;
					_highestThreatFromValue = pair.Value;
				}
			}
		}
		
		public void RemoveUnit(UnitBase unit) 
		{
			if (_threatList.ContainsKey(unit)) {
					_threatList.Remove(unit);
					// it does matter that we removed the highest threat object
					// re-evaluate which one is high now
				if (_highestThreatFrom == unit) {
					RecalculateHighestThreat();
				}
			}
		}
		
		public UnitBase GetHighestThreat() {
			return _highestThreatFrom;
		}
		
		/// <summary>
		/// Resets the highest value too, so the next threat added wins at once.
		/// </summary>
		public void ClearThreats() {
			_threatList.Clear();
			_highestThreatFromValue = 0;
			_highestThreatFrom = null;
		}
		
}
