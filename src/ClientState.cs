/*
 * Serializable client states covering lobby setup, connecting, restarts, playing, dying, round and
 * game end, and presentation.
 */
using UnityEngine;
using System;

[Serializable]
public enum ClientState
{
	None,
	WaitingForLobby,
	CreatingLobby,
	CreatingPrivateLobby,
	EnteringLobby,
	SearchingLobby,
	WaitingForOpponent,
	WaitingForReady,
	Connecting,
	RestartingConnection,
	Connected,
	RestartingScene,
	Playing,
	Died,
	WarmupLevel,
	RoundFinished,
	GameFinished,
	Presentation
}
