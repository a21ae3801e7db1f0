/*
 * Keeps a static registry with three entries per PlayerID: the Player instance, the chosen
 * character index and a PlayerInfo. Initialize must run first. It fills all three dictionaries
 * with an entry for every PlayerID value (a null player, index 0 and a fresh info), so indexer
 * lookups find every key. CreatePlayer destroys any existing instance for that id and instantiates
 * the chosen character prefab from the shop screen. It then tags the player with its PlayerID,
 * gives it a random hat and clears its info.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerFactory : MonoBehaviour {
	private static Dictionary<PlayerID, Player> currentPlayers;
	private static Dictionary<PlayerID,int> currentPlayersID;
	private static Dictionary<PlayerID,PlayerInfo> currentPlayerInfo;
	private static readonly bool randoizemHats = true;

	public static Player GetPlayer(PlayerID playerId){
		return currentPlayers[playerId];
	}
	
	public static void Initialize(){
		currentPlayers = new Dictionary<PlayerID, Player>();
		currentPlayersID = new Dictionary<PlayerID, int>();
		currentPlayerInfo = new Dictionary<PlayerID, PlayerInfo>();

		foreach (PlayerID playerId in System.Enum.GetValues(typeof(PlayerID))){
			InitializePlayer(playerId);
		}	
	}
	private static void InitializePlayer(PlayerID playerId){
		currentPlayers.Add(playerId, null);
		currentPlayersID.Add(playerId, 0);
		currentPlayerInfo.Add(playerId, new PlayerInfo());
	}

	/// <summary>
	/// An index is unlocked when the saved level is above it, so level 3 unlocks 0 to 2.
	/// </summary>
	public static bool IsPlayerUnloced (int id){
		return SaveManager.GetCurrentLevel() > id;
	}
	
	public static void SetCurrentPlayerID(PlayerID playerId, int id){
		currentPlayersID[playerId] = id;
	}

	public static int GetCurrentPlayerID(PlayerID playerId=PlayerID.One){
		return currentPlayersID[playerId];
	}

	public static Player InitPlayer(PlayerID playerId=PlayerID.One){
		return CreatePlayer(playerId);
	}

	public static void DestroyPlayer(PlayerID playerId=PlayerID.One){
		Object.Destroy(currentPlayers[playerId].gameObject);
	}
	
	public static Player CreatePlayer(PlayerID playerId){	
		if(currentPlayers[playerId] != null){
			DestroyPlayer(playerId);
		}
		
		GameObject gb = Object.Instantiate(GetPlayerPrefab(currentPlayersID[playerId],playerId));
		currentPlayers[playerId] = gb.GetComponent<Player>();
		
		currentPlayers[playerId].PlayerID = playerId;

		if(randoizemHats){
			currentPlayers[playerId].initHat(GameEngine.Instance.GetRandomItemPrefab(ItemType.ITEM));
		}
		
		currentPlayerInfo[playerId].Clear();
		
		return currentPlayers[playerId];
	}
	
	public static GameObject GetPlayerPrefab(int id, PlayerID playerId){
		// An id of -1 picks a random character below the current level, capped at 16, where level
		// 0 yields 0. It stores the pick, so later calls reuse that character.
		if(id != -1){
			return GameEngine.Instance.shopScreen.getPrefab(ItemType.CHARACTER, id);
		}
		else{
			int r = Random.Range(0, SaveManager.GetCurrentLevel());
			r = Mathf.Clamp(r, 0,16);
			SetCurrentPlayerID(playerId, r);
			return GameEngine.Instance.shopScreen.getPrefab(ItemType.CHARACTER, r);
		}
	}

	public static PlayerInfo GetPlayerInfo(PlayerID playerId=PlayerID.One){
		return currentPlayerInfo[playerId];
	}
	public static void SetPlayerSpeedFactor(PlayerID playerId, float speedFactor){
		currentPlayerInfo[playerId].currentSpeedFactor =  speedFactor;
	}
	public static void SetPlayerIncreaseFactor(PlayerID playerId, int increaseFactor){
		currentPlayerInfo[playerId].currentIncreaseFactor =  increaseFactor;
	}
}
