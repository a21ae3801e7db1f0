/// <summary>
/// Raised by a LobbyTimer when its time has run out.
/// </summary>
public delegate void OnLobbyTimer(LobbyTimerType type);
