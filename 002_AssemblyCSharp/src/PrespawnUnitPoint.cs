/*
 * Spawns amountOfUnits units of one type for the player at playerIndex in GetAllPlayers, each
 * placed up to 0.3 off this object on x and z, with that player's enemy passed to SpawnUnit.
 */
using UnityEngine;

public class PrespawnUnitPoint : MonoBehaviour
{
	public int playerIndex;
	public UnitType unitType;
	public int amountOfUnits;
	
	public PrespawnUnitPoint()
	{
	}
	
	public void SpawnUnits()
	{
		Player player = PlayerManager.Current.GetAllPlayers()[playerIndex];
		
		for (int i = 0; i < amountOfUnits; i++)
		{
			Vector3 pos = transform.position;
			pos.x += Random.Range(-0.3f, 0.3f);
			pos.z += Random.Range(-0.3f, 0.3f);
			UnitManager.Current.SpawnUnit(unitType, player, PlayerManager.Current.GetEnemyPlayer(player), pos, false, -1);
		}
	}

}
