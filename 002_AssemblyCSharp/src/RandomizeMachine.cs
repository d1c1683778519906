using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Weighted random pick: each object is chosen with a chance proportional to its weight.
/// </summary>
public class RandomizeMachine
{
	private List<object> _objects = new List<object>();
	private List<float> _weights = new List<float>();
	private float _totalWeight;

	public void AddRandomObject(object obj, float weight)
	{
		_objects.Add(obj);
		_weights.Add(weight);
		_totalWeight += weight;
	}

	/// <summary>
	/// At least one object must have been added. With a total weight of 0 the first object is
	/// returned.
	/// </summary>
	public object GetRandomObject()
	{
		float value = Random.Range(0f, _totalWeight);
		for (int i = 0; i < _objects.Count; i++)
		{
			value -= _weights[i];
			if (value < 0f)
			{
				return _objects[i];
			}
		}

		// Reached when the roll equals the total weight, or the total is 0.
		return _totalWeight > 0f ? _objects[_objects.Count - 1] : _objects[0];
	}
}
