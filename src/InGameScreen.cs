/*
 * In-match HUD. On show, it clears every win counter's progress, then uses the game mode to choose
 * how many counters and avatars appear. Counter i reads its wins from GameFactory as PlayerID i.
 */
using UnityEngine;

public class InGameScreen : GameScreen {
	public PlayerWinsCounter[] playerWinsCounter;
	public LocalPlayerAvatar[] localPlayerAvatars;

	public override void show() {
		base.show();

		for (int i = 0; i < playerWinsCounter.Length; ++i) {
			ResetPlayerWinProgress(i);
		}

		// Single player hides both avatars and all counters. Local multiplayer shows two avatars
		// and two counters. Online hides the avatars and shows one counter per player.
		switch (GameEngine.Instance.GameMode) {
			case GameMode.SinglePlayer: {
				localPlayerAvatars[0].gameObject.SetActive(false);
				localPlayerAvatars[1].gameObject.SetActive(false);
				ShowPlayerWinsCounters(0);
				break;
			}
			case GameMode.MultiPlayer_Local: {
				localPlayerAvatars[0].gameObject.SetActive(true);
				localPlayerAvatars[1].gameObject.SetActive(true);
				
				localPlayerAvatars[0].OnShow(PlayerFactory.GetCurrentPlayerID(PlayerID.One), PlayerID.One);
				localPlayerAvatars[1].OnShow(PlayerFactory.GetCurrentPlayerID(PlayerID.Two), PlayerID.Two);
				
				ShowPlayerWinsCounters(2);
				break;
			}
			case GameMode.MultiPlayer_Online: {
				localPlayerAvatars[0].gameObject.SetActive(false);
				localPlayerAvatars[1].gameObject.SetActive(false);
				
				ShowPlayerWinsCounters(GameFactory.Instance.PlayersCount);
				break;
			}
		}
	}
		
	public void UpdatePlayerWinsCounters(int count) {
		// count must not exceed the counter array length, or indexing throws.
		for (int i = 0; i < count; ++i) {
			playerWinsCounter[i].SetWinCount(GameFactory.Instance.GetPlayerWins((PlayerID)i));
		}
	}
	
	private void ShowPlayerWinsCounters(int count) {
		for (int i = 0; i < playerWinsCounter.Length; ++i) {
			// With four counters and count 2, indices 0 and 1 show and 2 and 3 hide.
			if (count > i) {
				playerWinsCounter[i].gameObject.SetActive(true);
				playerWinsCounter[i].SetWinCount(GameFactory.Instance.GetPlayerWins((PlayerID)i));
			} else {
				playerWinsCounter[i].gameObject.SetActive(false);
			}
		}
	}
	
	public void UpdatePlayerWinProgress(int playerId, float value) {
		playerWinsCounter[playerId].UpdateProgress(value);
	}
	
	public void ResetPlayerWinProgress(int playerId) {
		playerWinsCounter[playerId].ResetProgress();
	}
}
