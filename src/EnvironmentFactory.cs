/*
 * Keeps one Environment per PlayerID in a static dictionary and creates, initialises, speeds up
 * and destroys them. Initialize must run first: it adds a null entry for every PlayerID value, and
 * the other methods index the dictionary directly. Creating a board replaces any existing one,
 * takes the prefab from the shop by clock id and sets PlayerID before init runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentFactory : MonoBehaviour {
    /// <summary>
    /// Paired tables indexed by the player's currentIncreaseFactor: reaching a points threshold
    /// moves to the next speed step.
    /// </summary>
    protected static int[] pointsToIncrease = new int[] { 10, 20, 30, 50, 80, 100, 130, 150, 200 };
    protected static float[] increaseSpeedFactors = new float[] { 0.1f, 0.08f, 0.07f, 0.06f, 0.05f, 0.04f, 0.03f, 0.02f, 0.001f };

    public static Dictionary<PlayerID, Environment> currentPlayerEnvironments;

    public static void Initialize()
    {
        currentPlayerEnvironments = new Dictionary<PlayerID, Environment>();

        foreach (PlayerID playerId in Enum.GetValues(typeof(PlayerID)))
            InitializeEnvironment(playerId);

    }

    static void InitializeEnvironment(PlayerID playerId)
    {
        currentPlayerEnvironments.Add(playerId, null);
    }
    
    public static Environment CreateCurrentEnvironment(PlayerID playerID, int clockId)
    {
        if (currentPlayerEnvironments[playerID] != null)
        {
            // Stars are cleared before the old board object is destroyed.
            currentPlayerEnvironments[playerID].clear();
            GameObject.Destroy(currentPlayerEnvironments[playerID].gameObject);
        }

        GameObject environmentObject = (GameObject)GameObject.Instantiate(GetPlayerPrefab(clockId), Vector3.zero, Quaternion.identity);
        currentPlayerEnvironments[playerID] = environmentObject.GetComponent<Environment>();
        // Set before init, which reads it in SetUpOrientation.
        currentPlayerEnvironments[playerID].PlayerID = playerID;
        return currentPlayerEnvironments[playerID];
    }

    public static GameObject GetPlayerPrefab(int id)
    {
        if (id != -1)
            return GameEngine.Instance.shopScreen.getPrefab(ItemType.BACKGROUND, id);

        // An id of -1 picks a random background from 0 to 5, because the integer Range excludes
        // its upper bound.
        int backgroundId = UnityEngine.Random.Range(0, 6);
        return GameEngine.Instance.shopScreen.getPrefab(ItemType.BACKGROUND, backgroundId);

    }

    public static void InitializeCurrentEnvironment(PlayerID playerId, int clockId, int skinId, int seed)
    {
        CreateCurrentEnvironment(playerId, clockId);
        currentPlayerEnvironments[playerId].init(PlayerFactory.GetPlayer(playerId), GameEngine.Instance, skinId, seed);
    }

    public static Environment GetEnvironment(PlayerID playerId = PlayerID.One)
    {
        return currentPlayerEnvironments[playerId];
    }

    /// <summary>
    /// Each call adds the current step, so speed grows on every call and the step shrinks at
    /// thresholds. Example: factor 0 at 10 points becomes 1 and adds 0.08. The factor stops at the
    /// last index, adding 0.001.
    /// </summary>
    public static void HandleSpeedIncrease(PlayerID playerId)
    {
        PlayerInfo info = PlayerFactory.GetPlayerInfo(playerId);

        if (info.currentIncreaseFactor < pointsToIncrease.Length - 1 && GameFactory.Instance.GetPlayerPoints(playerId) == pointsToIncrease[info.currentIncreaseFactor])
            info.currentIncreaseFactor++;

        info.currentSpeedFactor += increaseSpeedFactors[info.currentIncreaseFactor];

        currentPlayerEnvironments[playerId].setSpeedFactor(info.currentSpeedFactor);
    }

    public static void DestroyEnvironment(PlayerID playerId = PlayerID.One, float time = 0f)
    {
        if (currentPlayerEnvironments[playerId] != null)
        {
            // A positive delay defers removal to the board's coroutine; an empty entry does
            // nothing.
            if (time > 0)
            {
                currentPlayerEnvironments[playerId].StartCoroutine("scheduledDestroyEnv", time);
            }
            else
            {
                OnDestroyEnvironment(playerId);
            }
        }
    }

    public static void OnDestroyEnvironment(PlayerID playerId)
    {
        currentPlayerEnvironments[playerId].clear();
        GameObject.Destroy(currentPlayerEnvironments[playerId].gameObject);
        // Also destroys the player object through PlayerFactory.
        PlayerFactory.DestroyPlayer(playerId);
    }
}
