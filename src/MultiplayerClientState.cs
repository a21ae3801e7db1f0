/// <summary>
/// Holds the client's multiplayer phase in one shared static value, starting at WaitingForLobby;
/// IsPlaying also counts Died, and IsLobbyState groups the three lobby creation and entry phases.
/// </summary>
public static class MultiplayerClientState
{
	private static ClientState clientState = ClientState.WaitingForLobby;

	public static ClientState ClientState { get { return clientState; } set { clientState = value; } }
	public static bool IsPlaying { get { return (ClientState == ClientState.Playing || ClientState == ClientState.Died); } }
	public static bool IsLobbyState { get { return (ClientState == ClientState.CreatingLobby || ClientState == ClientState.CreatingPrivateLobby || ClientState == ClientState.EnteringLobby); } }
}
