/*
 * Links a homebase gate obstacle to the player on its side and configures it.
 */
using UnityEngine;

public class HomebaseGateUnit : MonoBehaviour
{
    public Obstacle homebaseObstacle;
    public ObstacleTypes obstacleType;
    public ObstacleTypeCategory obstacleTypeCategory;
    public Player ownedByPlayer;
    public PlayerSide ownedByPlayerSide = PlayerSide.Right;

    private bool _initialized;

    public void InitializeHomebaseGateUnit()
    {
        ownedByPlayer = PlayerManager.Current.GetPlayerOnSide(ownedByPlayerSide);
        // Clears the ignored side before Initialize; type and category are assigned after it, so
        // they take effect whatever Initialize sets.
        homebaseObstacle.ignoredBySide = PlayerSide.None;
        homebaseObstacle.Initialize();
        homebaseObstacle.obstacleType = obstacleType;
        homebaseObstacle.obstacleTypeCategory = ObstacleTypeCategory.HomebaseGate;
        _initialized = true;
    }
}
