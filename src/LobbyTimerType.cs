/// <summary>
/// Passed to OnLobbyTimer, so one handler can tell which timer ran out.
/// </summary>
public enum LobbyTimerType
{
	SearchGame,
	KickTimer
}
