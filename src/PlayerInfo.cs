/*
 * Holds a player's speed and increase factors; Clear zeroes both.
 */
using UnityEngine;

public class PlayerInfo {
	public float currentSpeedFactor;
	public int currentIncreaseFactor;

	public PlayerInfo () {
		
	}
	public void Clear(){
		currentSpeedFactor = 0f;
		currentIncreaseFactor = 0;
	}
}
