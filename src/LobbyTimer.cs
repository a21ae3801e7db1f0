/*
 * Counts frame time while active and fires onLobbyTimer with its type once timeOut seconds are
 * reached, then stops and resets. Tick must be called every frame for it to advance, and Start
 * does nothing on a running timer.
 */
using UnityEngine;

public class LobbyTimer
{
	public LobbyTimerType type;
	public bool isActive;
	public int timeOut = 30; //in seconds
	float time;

	public LobbyTimer(LobbyTimerType type, int timeOut, OnLobbyTimer onLobbyTimer)
	{
		this.type = type;
		this.timeOut = timeOut;
		this.onLobbyTimer = onLobbyTimer;
	}

	public event OnLobbyTimer onLobbyTimer;

	public void Tick()
	{
		if (!isActive)
			return;

		time += Time.deltaTime;
		if (time >= timeOut)
		{
			if (onLobbyTimer != null)
			{
				onLobbyTimer(type);
			}

			Stop();
		}
	}

	public float CurrentTime()
	{
		// Example: timeOut 30 after 12 seconds gives 18 remaining and a NormalizedTime of 0.4,
		// which InverseLerp clamps to 0..1.
		return timeOut - time;
	}

	public float NormalizedTime()
	{
		return Mathf.InverseLerp(0, timeOut, time);
	}

	public bool IsActive()
	{
		return isActive;
	}

	public void SetTimeOut(int value)
	{
		timeOut = value;
	}

	public void Start()
	{
		if (!isActive)
		{
			if (Debugger.MultiplayerTimers)
			{
				Debug.Log("Start Timer: " + type);
			}

			time = Time.deltaTime;
			isActive = true;
		}
	}

	public void Stop()
	{
		if (isActive)
		{
			if (Debugger.MultiplayerTimers)
			{
				Debug.Log("Stop Timer: " + type);
			}

			time = 0;
			isActive = false;
		}
	}
}
