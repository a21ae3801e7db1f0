using Steamworks;

/// <summary>
/// Receives the lobby, matchmaking and P2P events that SteamNetwork hands on.
/// </summary>
public interface INetworkReceiver
{
	void OnFavoritesListChanged(FavoritesListChanged_t pCallback);
	void OnLobbyInvite(LobbyInvite_t pCallback);
	/// <summary>
	/// enterStatus is the enter response as an EChatRoomEnterResponse, to check before using the
	/// lobby.
	/// </summary>
	void OnLobbyEnter(LobbyEnter_t pCallback, EChatRoomEnterResponse enterStatus);
	void OnLobbyDataUpdate(LobbyDataUpdate_t pCallback);
	void OnLobbyChatUpdate(LobbyChatUpdate_t pCallback);
	void OnLobbyChatMsg(LobbyChatMsg_t pCallback);
	void OnLobbyGameCreated(LobbyGameCreated_t pCallback);
	/// <summary>
	/// OnLobbyMatchList and OnLobbyCreated answer CallResults. When bIOFailure is true, pCallback
	/// carries no usable result.
	/// </summary>
	void OnLobbyMatchList(LobbyMatchList_t pCallback, bool bIOFailure);
	void OnLobbyKicked(LobbyKicked_t pCallback);
	void OnLobbyCreated(LobbyCreated_t pCallback, bool bIOFailure);
	void OnFavoritesListAccountsUpdated(FavoritesListAccountsUpdated_t pCallback);
	void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t pCallback);
	void OnP2PSessionRequest(P2PSessionRequest_t pCallback);
	void OnP2PSessionConnectFail(P2PSessionConnectFail_t pCallback);
}
