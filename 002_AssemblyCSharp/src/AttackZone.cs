/*
 * Marks a circular target area that attacking units register with, and tests whether a position
 * can reach its edge. Awake caches the transform, which GetPosition, GetFootPosition and IsInRange
 * rely on. GetAttackers hands out the live list, not a copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackZone : MonoBehaviour
{
	public Vector3 footOffset = Vector3.zero;
	public float zoneRadius = 0f;

	public string groupId = string.Empty;
	
	public bool drawGizmos = true;
	public Color gizmoColor = Color.yellow;
	
	private Transform _transform;
	private List<UnitBase> _registeredAttackers = new List<UnitBase>();
	
	public int __DEBUG_RegisteredAttackersCount = 0;
	
	public Vector3 GetPosition()
	{
		return _transform.position;
	}
	
	public Vector3 GetFootPosition()
	{
		return (_transform.position + footOffset);
	}
	
	private void Awake()
	{
		_transform = transform;
	}
	
	public void RegisterAttacker(UnitBase unit)
	{
		_registeredAttackers.Add(unit);
	}
	
	public void UnregisterAttacker(UnitBase unit)
	{		
		_registeredAttackers.Remove(unit);
	}
	
	public int RegisteredAttackersCount { get { return _registeredAttackers.Count; } }
	
	public List<UnitBase> GetAttackers()
	{
		return _registeredAttackers;
	}

	public bool IsInRange(Vector3 attackingFrom, float attackRange)
	{
		attackingFrom = new Vector3(attackingFrom.x, 0f, attackingFrom.z);
		Vector3 position = new Vector3(_transform.position.x, 0f, _transform.position.z);
		
		float adjustedRange = attackRange + zoneRadius;
		adjustedRange *= adjustedRange;

		// Heights are dropped and squared distances compared. Range 2 plus radius 1 gives 9, so a
		// point 3 units away yields 9 − 9 = 0 and counts as in range.
		float distance = VectorUtility.SqrMagnitude(attackingFrom, position) - adjustedRange;
		return (distance <= 0f);
	}
	
	private void OnDrawGizmos()
	{
		if(drawGizmos)
		{
			Gizmos.color = gizmoColor;
			Gizmos.DrawWireSphere(transform.position, zoneRadius);
			Gizmos.DrawWireCube(transform.position + footOffset, Vector3.one * 0.1f);
		}
	}
}
