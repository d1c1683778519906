using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///		General purpose utility class for finding game objects in the current map.
/// </summary>
public static class FindPOIUtility
{
	
	/// <summary>
	///		NOTE! This is used as a non-physics based lookup because a building
	///		can be mobile and also on the quadtree. If you hit that building with a raycast, the
	///		positions would be way off, as the one on the quadtree is probably in the wrong position.
	///		It will NOT be garbage collected unless you call it
	///		every frame.
	/// </summary>
	public static BuildingUnit FindClosestEnemyBuildingUnit(Player playerSearching, Vector3 searchFrom) {
		// Only the enemy player's building list is scanned, so no physics query is made. The
		// ownership check is an extra filter on that list.
		Player enemyPlayer = PlayerManager.Current.GetEnemyPlayer(playerSearching);
		BuildingUnit result = null;
		float closestBuildingSqrMagnitude = 0.0f;
		foreach (BuildingUnit building in enemyPlayer.allPlayerBuildings) {
			if (building != null &&	building.ownedByPlayer != playerSearching && !building.IsKilled) {
				// The first building that qualifies sets the starting minimum, so the initial 0
				// can never win by default.
				if (result == null) {
					result = building;
					closestBuildingSqrMagnitude = VectorUtility.SqrMagnitude(searchFrom, building.GetCenterPosition());
				} else {
					float buildingSqrMagnitude = VectorUtility.SqrMagnitude(searchFrom, building.GetCenterPosition());
					if (buildingSqrMagnitude < closestBuildingSqrMagnitude) {
						result = building;
						closestBuildingSqrMagnitude = buildingSqrMagnitude;
					}
				}
			} else if (building == null) {
				MsgBox.DebugShow("Warning! Detected building with missing script!");
			}
		}
		return result;
	}
	
	/// <summary>
	/// Makes the same choice as above, but only from colliders on the buildings layer within
	/// searchRange. Returns null when nothing overlaps.
	/// </summary>
	public static BuildingUnit _DEPRECATED_FindClosestEnemyBuildingUnit(Player playerSearching, Vector3 searchFrom, float searchRange) {
		// IMPORTANT! Garbage collector gets bypassed unless you call this every game updated!
		Collider[] hits = Physics.OverlapSphere(searchFrom, searchRange, PhysicLayerMask.Buildings);
		BuildingUnit result = null;
		float closestBuildingSqrMagnitude = 0.0f;
		if(hits.Length > 0) {
			foreach (Collider hit in hits) {
				BuildingUnit building = hit.GetComponent<UnitReference>().BuildingUnit;
				if (building != null && building.ownedByPlayer != playerSearching && !building.IsKilled) {
					if (result == null) {
						result = building;
						closestBuildingSqrMagnitude = VectorUtility.SqrMagnitude(searchFrom, building.GetCenterPosition());
					} else {
						float buildingSqrMagnitude = VectorUtility.SqrMagnitude(searchFrom, building.GetCenterPosition());
						if (buildingSqrMagnitude < closestBuildingSqrMagnitude) {
							result = building;
							closestBuildingSqrMagnitude = buildingSqrMagnitude;
						}
					}
				} else if (building == null) {
					MsgBox.DebugShow("Warning! Detected building with missing script!");
				}
			}
		}
		return result;
	}
	
	public static GuardZone FindUnguardedGuardZoneStraightAhead(Player playerSearching, Vector3 searchFrom) {
		
		// Casts one 10-unit ray toward the enemy: the Right side searches left and any other side
		// searches right.
		Vector3 searchDirection = Vector3.left;
		if (playerSearching.PlayerSide == PlayerSide.Right) {
			searchDirection = Vector3.left;
		} else {
			searchDirection = Vector3.right;
		}
		float searchRange = 10.0f;
		RaycastHit hit;
		// Only the first guard zone the ray hits is judged. If it is reserved or owned by the
		// other side, null is returned and nothing beyond it is checked.
		if (Physics.Raycast(searchFrom, searchDirection, out hit, searchRange, PhysicLayerMask.GuardZones)) {	
			GuardZone guardZone = hit.collider.GetComponent<GuardZone>();
			if (guardZone != null && !guardZone.IsReserved) {
				if(guardZone.ownedBy == playerSearching.PlayerSide || guardZone.ownedBy == PlayerSide.Both){
					return guardZone;
				}
			}
			if (guardZone == null) {
				MsgBox.DebugShow("Warning! Detected guard zone with missing script!");
			}
		}
		return null;
	}
	
	public static TurretUnit FindClosestTurretUnit(Player playerSearching, Vector3 searchFrom, float searchRange) {	
		Collider[] hits = Physics.OverlapSphere(searchFrom, searchRange, PhysicLayerMask.Turrets);
		TurretUnit result = null;
		float closestTurretSqrMagnitude = float.MaxValue;
		foreach(Collider hit in hits) {	
			TurretUnit turret = hit.GetComponent<UnitReference>().TurretUnit;
			// Turrets owned by the searcher or already killed are skipped.
			if (turret != null && turret.ownedByPlayer != playerSearching && !turret.IsKilled) {
				float turretSqrMagnitude = VectorUtility.SqrMagnitude(searchFrom, turret.GetCenterPosition());
				if (turretSqrMagnitude < closestTurretSqrMagnitude) {
					result = turret;
					closestTurretSqrMagnitude = turretSqrMagnitude;
				}
			}
			if (turret == null) {
				MsgBox.DebugShow("Warning! Detected turret with missing script!");
			}
		}
		return result;
	}

	public static ChestUnit FindClosestChestUnit(Player playerSearching, Vector3 searchFrom, float searchRange) {	
		// IMPORTANT! Garbage collector gets bypassed unless you call this every game updated!
		Collider[] hits = Physics.OverlapSphere(searchFrom, searchRange, PhysicLayerMask.Chests);
		ChestUnit result = null;
		// Starting at 10000 means only chests closer than 100 units (100 squared) can be chosen,
		// even when searchRange is larger.
		float closestChestSqrMagnitude = 10000f;
		foreach (Collider hit in hits) {
			ChestUnit chest = hit.GetComponent<ChestUnit>();
			if (chest != null && !chest.IsKilled && !chest.IsDespawned && !chest.IsFalling) {
				float chestSqrMagnitude = Vector3.SqrMagnitude(searchFrom - chest.GetCenterPosition());
				if (chestSqrMagnitude < closestChestSqrMagnitude) {
					result = chest;
					closestChestSqrMagnitude = chestSqrMagnitude;
				}
			} else if (chest == null) {
				MsgBox.DebugShow("Warning! Detected chest with missing script!");
			}
		}
		return result;
	}

	public static BarricadeUnit FindClosestBarricadeUnit(LivingUnit unitSearching, Player playerSearching, Vector3 searchFrom) {
		// Ranged units use their own detect range.
		float searchRange = CRGameSettingsManager.Current.GetActiveGameSettings().gamePlayerSettings.barricadeDetectRange;
		if (unitSearching.isRanged) {
			searchRange = CRGameSettingsManager.Current.GetActiveGameSettings().gamePlayerSettings.barricadeRangedDetectRange;
		}
		
		// First we check in the moving direction
		Vector3 searchDirection = unitSearching.GetMovingDirection();
		// The moving direction is checked first and its hit is returned as is. The two default
		// player directions are only fallbacks.
		BarricadeUnit result = FindBarricadeInDirection(playerSearching, searchFrom, searchRange, searchDirection, Color.red);
		
		if (result == null) {
			// Second we check forward direction
			// if moving direction was back, there might still be something to hit ahead
			result = FindBarricadeInDirection(playerSearching, searchFrom, searchRange, playerSearching.GetDefaultPlayerDirection(false), Color.red);
			
			// Third we check the other forward direction (cowboy is always shooting a few steps ahead, but he sometimes walks backwards a few steps)
			if (result == null) {
				result = FindBarricadeInDirection(playerSearching, searchFrom, searchRange, playerSearching.GetDefaultPlayerDirection(true), Color.red);
			}
			
			// A barricade found in a fallback direction is dropped unless it allows being found
			// straight ahead.
			if( result != null ) {
				// If forward direction is ok, only select it if it is supported to be in Straight direction (i.e. not second knight)
				if (result.shouldBeFoundInStraightDirection == false) {
					result = null;
				}
			}
		}
		
		return result;
	}

	private static BarricadeUnit FindBarricadeInDirection(Player playerSearching, Vector3 searchFrom, float searchRange, Vector3 searchDirection, Color debugColor) {
		// Debug output of the search direction:
		Debug.DrawLine(searchFrom, searchFrom + searchDirection.normalized * searchRange, debugColor, 1.5f);
		// searchDirection is the moving direction also during retreat etc., but the Direction property on the Unit remains
		//	unchanged when they hit a barricade. The further handling of a hit barricade is based on this information and fails if you
		//	e.g. look for a direction to the left for Right player.
		RaycastHit hit;
		// Raycast stops at the first barricade collider, so an own or killed barricade in front
		// hides any barricade behind it.
		if (Physics.Raycast(searchFrom, searchDirection, out hit, searchRange, PhysicLayerMask.Barricades)) {	
			BarricadeUnit barricade = hit.collider.GetComponent<BarricadeUnit>();
			if (barricade != null) {
				// Accepts barricades of the opposite side or of PlayerSide.None.
				if ((barricade.ownedByPlayerSide == PlayerSide.Left && playerSearching.PlayerSide == PlayerSide.Right) ||
					(barricade.ownedByPlayerSide == PlayerSide.None)||
				  	(barricade.ownedByPlayerSide == PlayerSide.Right && playerSearching.PlayerSide == PlayerSide.Left)) {
					if( !barricade.IsKilled ) {
						return barricade;
					}
				}
			}
			if (barricade == null) {
				MsgBox.DebugShow("Warning! Detected barricade with missing script!");
			}
		}
		return null;
	}
	
	public static Resource FindClosestResource(Vector3 searchFrom, float searchRange, PlayerSide playerSideToCheck) {
		// IMPORTANT! Garbage collector gets bypassed unless you call this every game updated!
		Collider[] hits = Physics.OverlapSphere(searchFrom, searchRange, PhysicLayerMask.ResourcesAndLockZones);
		List<Resource> resourceCandidates = new List<Resource>();
		List<LockZone> lockZones = new List<LockZone>();

		// Lock zones arrive in the same overlap results in arbitrary order, so all of them are
		// collected before any resource is judged.
		foreach (Collider hit in hits) {
			Resource resource = hit.GetComponent<Resource>();
			if (resource != null) {
				if (!resource.IsConsumed && resource.CanPlayerSideUseResources(playerSideToCheck)) {
					resourceCandidates.Add(resource);
				}
			} else {
				LockZone lockZone = hit.GetComponent<LockZone>();
				if(lockZone != null && lockZone.IsLocked(playerSideToCheck)) {
					lockZones.Add(lockZone);
				}
			}
		}

		Resource result = null;
		float closestResourceSqrMagnitude = 0.0f;
		
		foreach(Resource resource in resourceCandidates) {

			// Check to see if it is inside any lock zones.
			bool isInsideLockZone = false;
			foreach(LockZone lockZone in lockZones) {
				// A resource inside any zone locked for this side is excluded even when it is the
				// closest.
				if(lockZone.IsLocked(playerSideToCheck) && lockZone.ContainsPosition(resource.GetPosition())) {
					isInsideLockZone = true;
					break;
				}
			}

			if(isInsideLockZone) {
				// This resource is locked - do not accept as a find.
			} else if (result == null) {
				result = resource;
				closestResourceSqrMagnitude = VectorUtility.SqrMagnitude(searchFrom, resource.GetPosition());
			} else {
				float resourceSqrMagnitude = VectorUtility.SqrMagnitude(searchFrom, resource.GetPosition());
				if (resourceSqrMagnitude < closestResourceSqrMagnitude) {
					result = resource;
					closestResourceSqrMagnitude = resourceSqrMagnitude;
				}
			}
		}
		
		resourceCandidates.Clear();
		resourceCandidates = null;

		lockZones.Clear();
		lockZones = null;	

		return result;
	}
	
	public static int GetOwnUnitCount(Player playerSearching, Vector3 searchFrom, float searchRange, Collider ignoreCollider) {	
		// IMPORTANT! Garbage collector gets bypassed unless you call this every game updated!
		Collider[] hits = Physics.OverlapSphere(searchFrom, searchRange, PhysicLayerMask.Units);
		int result = 0;
		if(hits.Length > 0) {
			foreach (Collider hit in hits) {
				// The ignored collider is left out of the count. Only units owned by the searcher
				// that are not killed are counted.
				if (hit != ignoreCollider) {
					LivingUnit livingUnit = hit.GetComponent<UnitReference>().LivingUnit;
					if (livingUnit != null) {	
						if (livingUnit.ownedByPlayer == playerSearching && !livingUnit.IsKilled) {
							result++;
						}
					} else if (livingUnit == null) {
						MsgBox.DebugShow("Warning! Detected unit with missing script!");
					}
				}
			}
		}
		return result;
	}

	
	public static LivingUnit FindClosestOrHighestPriorityAliveEnemy(Player playerSearching, Vector3 searchFrom, float searchRange, UnitPriorityTable findUnitPriority, Collider ignoreCollider) {
		// Same search with no extra list of ignored colliders.
		return FindClosestOrHighestPriorityAliveEnemy(playerSearching, searchFrom, searchRange, findUnitPriority, ignoreCollider, null);
	}
	
	public static LivingUnit FindClosestOrHighestPriorityAliveEnemy(Player playerSearching, Vector3 searchFrom, float searchRange, UnitPriorityTable findUnitPriority, Collider ignoreCollider, List<Collider> ignoreColliders) {	
		// IMPORTANT! Garbage collector gets bypassed unless you call this every game updated!
		Collider[] hits = Physics.OverlapSphere(searchFrom, searchRange, PhysicLayerMask.Units);
		LivingUnit result = null;
		float closestUnitScore = 0.0f;
		int closestUnitPriority = -1;
		if(hits.Length > 0) {
			foreach (Collider hit in hits) {
				if (hit != ignoreCollider) {
					if (ignoreColliders == null || !ignoreColliders.Contains(hit)) {
						UnitReference reference = hit.GetComponent<UnitReference>();
						LivingUnit livingUnit = reference.LivingUnit;
						if (livingUnit != null && !livingUnit.IsKilled && livingUnit.ownedByPlayer != playerSearching) {
							float distanceToEnemy = VectorUtility.SqrMagnitude(searchFrom, livingUnit.GetCenterPosition());
							// Stealthed enemies count only within their detect range. Both sides
							// of this comparison are squared distances.
							if (!livingUnit.StealthActive || distanceToEnemy <= livingUnit.StealthDetectRangeSqr) {
								// Lower priority numbers win and distance only breaks ties.
								// Without a table every unit gets 100. Example: priority 1 at 20
								// units beats priority 2 at 1 unit.
								int unitPriority = 100;
								if (findUnitPriority != null) {
									unitPriority = findUnitPriority.GetUnitPriority(livingUnit.unitType);
								}
								bool setToCheck = false;
								if (result == null) {
									setToCheck = true;
								} else if (unitPriority < closestUnitPriority) {
									setToCheck = true;
								} else if (unitPriority == closestUnitPriority) {
									if (distanceToEnemy < closestUnitScore) {
										setToCheck = true;
									} else {
										// same priority, but is further away than previous found enemy
									}
								} else {
									// closest unit priority is lower than found enemy, so not a match
								}
								if (setToCheck) {
									result = livingUnit;
									closestUnitScore = distanceToEnemy;
									closestUnitPriority = unitPriority;
								}
							}
						}
					}
				}
			}
		}
		return result;
	}
	
	public static List<LivingUnit> FindAliveEnemyUnitsInArea(Player playerSearching, Vector3 centerPosition, float radius) {
		// IMPORTANT! Garbage collector gets bypassed unless you call this every game updated!
		Collider[] hits = Physics.OverlapSphere(centerPosition, radius, PhysicLayerMask.Units);
		List<LivingUnit> result = new List<LivingUnit>();
		foreach (Collider hit in hits) {
			LivingUnit livingUnit = hit.GetComponent<UnitReference>().LivingUnit;
			if (livingUnit != null && livingUnit.ownedByPlayer != playerSearching && !livingUnit.IsKilled) {
				result.Add (livingUnit);
			}
		}
		return result;
	}

	public static List<LivingUnit> FindAliveUnitsInZone(Vector3 centerPosition, float fullWidth, float fullHeight) {
		// Get units in straight column from top to bottom:
		Bounds zoneBounds = new Bounds(new Vector3(centerPosition.x, 0f, centerPosition.z), new Vector3(fullWidth, 1f, fullHeight));
		List<LivingUnit> result = new List<LivingUnit>();
		// Without a UnitManager the list comes back empty.
		if( UnitManager.Current != null ) {
			foreach( LivingUnit livingUnit in UnitManager.Current.GetAllAliveUnits() ) {
				if( zoneBounds.Contains( livingUnit.GetFeetPosition() ) ) {
					result.Add(livingUnit);
				}
			}
		}
		return result;
	}
}
