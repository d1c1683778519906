/*
 * Scene singleton that creates or reuses the two Player objects, places them at their start
 * positions and initializes them and their HUDs for the current level. It also manages the
 * textures of team coloured unit materials. On each Initialize it unloads textures that the new
 * lineup no longer uses, stores that lineup, and loads textures for it. The stored lineup from the
 * previous call is what the next call compares against, so the order of those steps matters.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerStartPosition {
	public Transform startPosition;
}

[System.Serializable]
public class MaterialsForUnitType {
	/// <summary>
	/// Gives each unit type one material per team colour.
	/// </summary>
	public UnitType unitType;
	public Material redMaterial;
	public Material blueMaterial;
}

public class PlayerManager : MonoBehaviour {
	public GameObject playerPrefab;
	public PlayerStartPosition[] playerStartPositions;
	public MaterialsForUnitType[] materialsForUnitTypes;
	private static PlayerManager _current = null;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null when no PlayerManager is alive.
	/// </summary>
	public static PlayerManager Current { get { return _current; } }
	private List<Player> _players = new List<Player>();


	private List<SelectedUnit> _leftPlayerSelectedUnits;
	private List<SelectedUnit> _rightPlayerSelectedUnits;
	private PlayerColor _leftSidePlayerColor;
	private PlayerColor _rightSidePlayerColor;

	void Awake () {
		_current = this;
		_players.Clear();
	}

	/// <summary>
	/// Returns the first player other than the one given, or null when there is none.
	/// </summary>
	public Player GetEnemyPlayer (Player forPlayer) {
		foreach (Player player in GetAllPlayers()) {
			if (forPlayer != player) {
				return player;
			}
		}
		return null;
	}

	public Player GetPlayerOnSide (PlayerSide playerSide) {
		foreach (Player player in GetAllPlayers()) {
			if (player.PlayerSide == playerSide) {
				return player;
			}
		}
		return null;
	}

	public List<Player> GetAllPlayers () {
		return _players;
	}

	public void _DEPRECATED_MOVED_TO_PLAYER_INITIALIZE_Reset () {
	}

	private void UnloadUnusedUnitMaterials (PlayerColor newLeftSidePlayerColor, PlayerColor newRightSidePlayerColor, List<SelectedUnit> newLeftPlayerSelectedUnits, List<SelectedUnit> newRightPlayerSelectedUnits) {
		// Skipped on the first Initialize, since no lineup is stored yet. Example: if the old set
		// is {red peasant, blue knight} and the new set is {red peasant}, only the blue knight's
		// texture is unloaded.
		if (_leftPlayerSelectedUnits != null && _rightPlayerSelectedUnits != null) {
			List<Material> oldMaterials = GetUsedUnitMaterials(_leftSidePlayerColor, _rightSidePlayerColor, _leftPlayerSelectedUnits, _rightPlayerSelectedUnits);
			List<Material> newMaterials = GetUsedUnitMaterials(newLeftSidePlayerColor, newRightSidePlayerColor, newLeftPlayerSelectedUnits, newRightPlayerSelectedUnits);
			List<Material> materialsNotUsedAnymore = new List<Material>();
			foreach (Material oldMaterial in oldMaterials) {
				if (!newMaterials.Contains(oldMaterial)) {
					materialsNotUsedAnymore.Add(oldMaterial);
				}
			}

			foreach (Material materialNotUsedAnymore in materialsNotUsedAnymore) {
				if (materialNotUsedAnymore != null) {
					MelneVelManager.UnloadDynamicallyLoadedTextureForMaterial(materialNotUsedAnymore, this);
				}
			}
		}
	}

	/// <summary>
	/// Collects the materials for both sides with no duplicates. A unit type with no material entry
	/// adds null once, which the callers skip.
	/// </summary>
	private List<Material> GetUsedUnitMaterials (PlayerColor leftSidePlayerColor, PlayerColor rightSidePlayerColor, List<SelectedUnit> leftPlayerSelectedUnits, List<SelectedUnit> rightPlayerSelectedUnits) {
		List<Material> materialsToLoad = new List<Material>();
		foreach (SelectedUnit selectedUnit in leftPlayerSelectedUnits) {
			Material newMaterial = GetUnitMaterial(selectedUnit.unitType, leftSidePlayerColor);
			if (!materialsToLoad.Contains(newMaterial)) {
				materialsToLoad.Add(newMaterial);
			}
		}
		
		foreach (SelectedUnit selectedUnit in rightPlayerSelectedUnits) {
			Material newMaterial = GetUnitMaterial(selectedUnit.unitType, rightSidePlayerColor);
			if (!materialsToLoad.Contains(newMaterial)) {
				materialsToLoad.Add(newMaterial);
			}
		}
		return materialsToLoad;
	}

	public void LoadUnitMaterials (PlayerColor leftSidePlayerColor, PlayerColor rightSidePlayerColor, List<SelectedUnit> leftPlayerSelectedUnits, List<SelectedUnit> rightPlayerSelectedUnits) {
		List<Material> materialsToLoad = GetUsedUnitMaterials(leftSidePlayerColor, rightSidePlayerColor, leftPlayerSelectedUnits, rightPlayerSelectedUnits);
		foreach (Material materialToLoad in materialsToLoad) {
			if (materialToLoad != null) {
				MelneVelManager.DynamicallyLoadTextureForMaterial(materialToLoad, false, this);
			}
		}
	}

	private Material GetUnitMaterial (UnitType unitType, PlayerColor playerColor) {
		foreach (MaterialsForUnitType materialsForUnit in materialsForUnitTypes) {
			if (materialsForUnit.unitType == unitType) {
				// Blue picks the blue material. Every other colour picks the red one.
				if (playerColor == PlayerColor.Blue) {
					return materialsForUnit.blueMaterial;
				}
				else {
					return materialsForUnit.redMaterial;
				}
			}
		}
		return null;
	}

	public void Initialize (PlayerColor leftSidePlayerColor, PlayerColor rightSidePlayerColor, List<SelectedUnit> leftPlayerSelectedUnits, List<SelectedUnit> rightPlayerSelectedUnits) {
		// The right player uses index 0 and the left player uses index 1. This matches the order
		// in which AddPlayer first creates them, so reused players keep their sides.
		AddPlayer(PlayerSide.Right, rightSidePlayerColor, rightPlayerSelectedUnits, 0);
		AddPlayer(PlayerSide.Left, leftSidePlayerColor, leftPlayerSelectedUnits, 1);
		UnitManager.Current.Initialize();
		foreach (Player player in _players) {
			player.PlayerHudManager.Initialize();
		}

		// This has to run before the fields below are overwritten, because it reads the previous
		// lineup from them.
		UnloadUnusedUnitMaterials(leftSidePlayerColor, rightSidePlayerColor, leftPlayerSelectedUnits, rightPlayerSelectedUnits);
		_leftSidePlayerColor = leftSidePlayerColor;
		_rightSidePlayerColor = rightSidePlayerColor;
		_leftPlayerSelectedUnits = leftPlayerSelectedUnits;
		_rightPlayerSelectedUnits = rightPlayerSelectedUnits;
		
		LoadUnitMaterials(leftSidePlayerColor, rightSidePlayerColor, leftPlayerSelectedUnits, rightPlayerSelectedUnits);
	}

	private void AddPlayer (PlayerSide playerSide, PlayerColor playerColor, List<SelectedUnit> selectedUnits, int playerIndex) {
		PlayerStartPosition playerStartPosition = playerStartPositions[playerIndex];
		Player currentPlayer = null;
		// The first two calls create players, named "Player: 0" and "Player: 1" from the count
		// before each is added. Later calls reuse the player stored at playerIndex.
		if (_players.Count < 2) {
			currentPlayer = InstantiateUtility.Instantiate(playerPrefab, true).GetComponent<Player>();
			currentPlayer.name = "Player: " + _players.Count;
			_players.Add(currentPlayer);
		}
		else {
			currentPlayer = _players[playerIndex];
		}
		currentPlayer.transform.position = playerStartPosition.startPosition.position;

		// Every player receives the level settings for the level currently set in AppManager.
		LevelSetting levelSetting = CRGameSettingsManager.Current.GetActiveGameSettings().GetLevelSettingForLevel(AppManager.Current.currentLevel);
		currentPlayer.Initialize(playerSide, playerColor, selectedUnits, levelSetting);
	}

	void OnDestroy () {
		_current = null;
	}
}
