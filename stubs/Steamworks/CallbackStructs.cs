// Stand-in for Steamworks.NET (the Steam client API): the callback and call-result structs that Steam
// hands to Callback<T> and CallResult<T>, with the fields that are read.
namespace Steamworks
{
	public struct LobbyEnter_t
	{
		public ulong m_ulSteamIDLobby;
		public uint m_EChatRoomEnterResponse;
	}

	/// <summary>m_ulSteamIDMember is the lobby's own id for a change to the lobby's data.</summary>
	public struct LobbyDataUpdate_t
	{
		public ulong m_ulSteamIDLobby;
		public ulong m_ulSteamIDMember;
		public byte m_bSuccess;
	}

	public struct LobbyChatUpdate_t
	{
		public ulong m_ulSteamIDUserChanged;
		public uint m_rgfChatMemberStateChange;
	}

	/// <summary>
	/// Steamworks.NET's struct carries the lobby, sender, entry type and chat id; this one has
	/// none.
	/// </summary>
	public struct LobbyChatMsg_t
	{
	}

	public struct LobbyGameCreated_t
	{
	}

	public struct LobbyMatchList_t
	{
		public uint m_nLobbiesMatching;
	}

	public struct LobbyKicked_t
	{
	}

	public struct LobbyCreated_t
	{
		public EResult m_eResult;
		public ulong m_ulSteamIDLobby;
	}

	public struct LobbyInvite_t
	{
	}

	public struct FavoritesListChanged_t
	{
	}

	public struct FavoritesListAccountsUpdated_t
	{
	}

	public struct GameLobbyJoinRequested_t
	{
		public CSteamID m_steamIDLobby;
	}

	public struct P2PSessionRequest_t
	{
		public CSteamID m_steamIDRemote;
	}

	public struct P2PSessionConnectFail_t
	{
		public CSteamID m_steamIDRemote;
	}

	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}

	public struct UserStatsReceived_t
	{
		public EResult m_eResult;
	}

	public struct UserStatsStored_t
	{
		public EResult m_eResult;
	}

	public struct GlobalStatsReceived_t
	{
		public EResult m_eResult;
	}

	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public byte m_bLeaderboardFound;
	}

	public struct LeaderboardScoreUploaded_t
	{
		public byte m_bSuccess;
		public int m_nScore;
		public byte m_bScoreChanged;
		public int m_nGlobalRankNew;
		public int m_nGlobalRankPrevious;
	}

	public struct LeaderboardScoresDownloaded_t
	{
		public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
		public int m_cEntryCount;
	}

	public struct LeaderboardEntry_t
	{
		public CSteamID m_steamIDUser;
		public int m_nGlobalRank;
		public int m_nScore;
	}
}
