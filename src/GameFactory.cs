/*
 * Tracks match state across rounds: per-player death flags, death order, round wins and points,
 * all indexed by the integer value of PlayerID. The constructor publishes itself as Instance.
 * StartNewGame creates the arrays, and until then PlayersCount is 0. StartNewRound resets points
 * and deaths but keeps wins. A match ends when any player reaches 3 wins, and the place and result
 * lists are built from death order and win counts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GameFactory
{
    bool[] isPlayerDead;
    List<int> dieOrder;
    int[] playerWinCount;
    int[] playerPoints;
    int roundNumber;
    public static GameFactory Instance;

    public GameFactory()
    {
        // The most recently constructed instance becomes Instance.
        GameFactory.Instance = this;
    }

    public int PlayersCount
    {
        get
        {
            if (isPlayerDead == null) return 0;
            return isPlayerDead.Length;
        }
    }

    public void StartNewGame(int playerCount)
    {
        isPlayerDead = new bool[playerCount];
        playerWinCount = new int[playerCount];
        playerPoints = new int[playerCount];
        dieOrder = new List<int>();
        roundNumber = 0;
    }

    public void StartNewRound()
    {
        // Wins carry over; only points, death flags and death order start again.
        roundNumber++;
        for (int i = 0; i < playerPoints.Length; i++)
        {
            playerPoints[i] = 0;
            isPlayerDead[i] = false;
        }
        dieOrder = new List<int>();
    }

    public int CurrentRound()
    {
        return roundNumber;
    }

    public void PlayerDied(PlayerID playrId)
    {
        int i = (int)playrId;
        // Each player is recorded once, so a repeated death report keeps the original order.
        if (!dieOrder.Contains((int)playrId))
        {
            if (!isPlayerDead[i])
            {
                isPlayerDead[i] = true;
                dieOrder.Add((int)playrId);
            }
        }
    }

    public bool IsPlayerDead(PlayerID playrId)
    {
        return isPlayerDead[(int)playrId];
    }

    /// <summary>
    /// Undoes PlayerDied for one index; an index outside the array only removes it from the death
    /// order.
    /// </summary>
    public void ClearDeadPlayer(int playerId)
    {
        if (isPlayerDead != null && isPlayerDead.Length > playerId )
        {
            isPlayerDead[playerId] = false;
        }
        if (dieOrder.Contains(playerId))
            dieOrder.Remove(playerId);
    }

    /// <summary>
    /// True once every player is dead; with zero players the loop is skipped and it returns true.
    /// </summary>
    public bool IsGameOver()
    {
        for (int i = 0; i < isPlayerDead.Length; i++)
        {
            if (!isPlayerDead[i])
                return false;
        }
        return true;
    }

    public bool IsMatchOver()
    {
        // False before StartNewGame; otherwise true as soon as any player has 3 wins.
        if (playerWinCount == null)
            return false;
        for (int i = 0; i < playerWinCount.Length; i++)
        {
            if (playerWinCount[i] >= 3)
                return true;
        }
        return false;
    }

    public void IncreasePlayerWins(PlayerID playrId)
    {
        playerWinCount[(int)playrId]++;
    }

    public void SetPlayerWins(PlayerID playrId, int wins)
    {
        playerWinCount[(int)playrId] = wins;
    }

    public int GetPlayerWins(PlayerID playrId)
    {
        return playerWinCount[(int)playrId];
    }

    public int IncreasePlayerPoints(PlayerID playerId){
        playerPoints[(int)playerId]++;
        return playerPoints[(int)playerId];
    }

    public int GetPlayerPoints(PlayerID playerId)
    {
        // IDs at or beyond the player count give 0 instead of indexing the array.
        if (PlayersCount > (int)playerId)
            return playerPoints[(int)playerId];

        return 0;
    }

    public int SetPlayerPoints(PlayerID playerId, int points)
    {
        playerPoints[(int)playerId] = points;
        return points;
    }


    /// <summary>
    /// Compares this player's points with the best other living player, clamped to 0..1. With 10
    /// points, max is 22 and min is -2: a rival on 10 gives 0.5, on 22 or more gives 0, on -2 or
    /// fewer gives 1.
    /// </summary>
    public float GetProgress(PlayerID playerId)
    {
        int points = this.GetPlayerPoints(playerId);
        int otherMax = 0;
        for (int i = 0; i < this.PlayersCount; i++)
        {
            int p = playerPoints[i];
            if (i != (int)playerId && p > otherMax && !isPlayerDead[i])
                otherMax = p;
        }
        int max = points + 12;
        int min = points - 12;
        return Mathf.Lerp(0f, 1f, Mathf.InverseLerp(max, min, otherMax));
    }

    public List<int> GetPlayerPlaceList()
    {
        List<int> result = new List<int>();
        if (GameEngine.Instance.GameMode == GameMode.MultiPlayer_Online)
        {
            // Online order: the reported winner, then living lobby members by index, then the dead
            // from last to first to die, skipping duplicates.
            result.Add(MultiplayerManager.Instance.GetWinnerID);

            for (int i = 0; i < this.PlayersCount; i++)
            {
                if (!LobbyMembersManager.IsLobbyMemberDead(i) && !result.Contains(i))
                    result.Add(i);
            }


            for (int i = dieOrder.Count - 1; i >= 0; i--)
                if (!result.Contains(dieOrder[i]))
                    result.Add(dieOrder[i]);
        }
        else
        {
            // Offline order: the lowest-index living player, then the dead from last to first to
            // die.
            for (int i = 0; i < this.PlayersCount; i++)
            {
                if (!this.IsPlayerDead((PlayerID)i))
                {
                    result.Add(i);
                    break;
                }
            }
            for (int i = dieOrder.Count - 1; i >= 0; i--)
                result.Add(dieOrder[i]);
        }



        return result;
    }

    /// <summary>
    /// Orders player indices by round wins, highest first, with a selection pass that fills each
    /// slot with the best index not yet chosen. Because of &gt;=, ties go to the higher index: wins
    /// [2, 3, 3] give [2, 1, 0].
    /// </summary>
    public List<int> GetPlayerResultList()
    {
        List<int> result = new List<int>();
        for (int i = 0; i < playerPoints.Length; i++)
        {
            result.Add(-1);
        }
        for (int i = 0; i < playerPoints.Length; i++)
        {
            int mw = -1;
            for (int j = 0; j < playerPoints.Length; j++)
            {
                if (!result.Contains(j))
                {
                    if (playerWinCount[j] >= mw)
                    {
                        result[i] = j;
                        mw = playerWinCount[j];
                    }
                }
            }
        }
        return result;
    }
}
