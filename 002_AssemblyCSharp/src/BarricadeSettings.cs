/*
 * Inspector-only data for a barricade: the owning side, obstacle type and Obstacle reference, two
 * placement flags, and a NOTE string that reminds the editor user to set the obstacle's navmesh
 * layer.
 */
using UnityEngine;

public class BarricadeSettings : MonoBehaviour {
	
	public PlayerSide ownedByPlayerSide;
	
	public ObstacleTypes obstacleType;
	
	public Obstacle barricadeObstacle;
	
	public bool shouldBeFoundInStraightDirection;
	public bool isHorizontal;
	
	public string NOTE = "REMEMBER TO SET NAVMESHLAYER ON OBSTACLE";
}
