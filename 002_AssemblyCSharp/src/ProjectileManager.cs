/*
 * Scene-wide singleton that spawns projectile prefabs under itself, fires them at moving targets
 * with self-destruct turned on, and keeps a list of them so they can be destroyed together.
 * Current is set in Awake and cleared in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProjectileManager : MonoBehaviour
{
	private static ProjectileManager _current = null;
	public static ProjectileManager Current
	{
		get { return _current; }
	}
	
	private List<Projectile> _projectiles;
	
	private void Awake()
	{
		_current = this;
		_projectiles = new List<Projectile>();
	}
	
	public void SpawnProjectileWithTrajectory(GameObject projectilePrefab, Vector3 fireFromPosition, Transform targetTransform, float trajectoryHeight, float travelTime)
	{
		SpawnProjectileWithTrajectory(projectilePrefab, fireFromPosition, targetTransform, trajectoryHeight, travelTime, DamageInfo.zero, null, null, null);
	}
	
	public void SpawnProjectileWithTrajectory(GameObject projectilePrefab, Vector3 fireFromPosition, Transform targetTransform, float trajectoryHeight, float travelTime, DamageInfo projectileDamage, UnitBase damageFrom, UnitBase targetUnit, AttackZone targetAttackZone)
	{
		// The projectile is parented, placed and recorded before it is fired, so the list already
		// holds it when its flight starts.
		Projectile projectileGO = InstantiateUtility.Instantiate<Projectile>(projectilePrefab, true);
		projectileGO.transform.parent = transform;
		projectileGO.transform.position = fireFromPosition;
		_projectiles.Add(projectileGO);
		projectileGO.FireAtMovingObject(fireFromPosition, targetTransform, trajectoryHeight, travelTime, true, projectileDamage, damageFrom, targetUnit, targetAttackZone);
	}
	
	public float CalculateTrajectoryHeight(float distanceToUnit, LivingUnit unit)
	{
		// Scales the arc by how far the target is within attack range, then jitters any non-zero
		// height by up to 0.15. Example: fireProjectileHeight 2, distance 3 and range 6 give 1,
		// which becomes 0.85 to 1.15; a height of zero stays flat.
		float newTrajectoryHeight = unit.fireProjectileHeight * (distanceToUnit / unit.AttackRange);
		if (newTrajectoryHeight != 0)
		{
			newTrajectoryHeight += UnityEngine.Random.Range(-0.15f, 0.15f);
		}
		
		return newTrajectoryHeight;
	}
	
	public void CleanupAllProjectiles()
	{
		// Projectiles that already landed went back to their pool (inactive) and are skipped.
		foreach (Projectile projectile in _projectiles)
		{
			if (projectile != null && projectile.gameObject.activeSelf)
			{
				projectile.CleanupAndDestroy();
			}
		}
		
		_projectiles.Clear();
	}
	
	private void OnDestroy()
	{
		_current = null;
	}

}
