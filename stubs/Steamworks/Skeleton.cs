// Stand-in for Steamworks.NET (the Steam client API): SKELETON, to be replaced by the folder-backed stand-in.
using System;

namespace Steamworks
{
	public struct CSteamID : IEquatable<CSteamID>
	{
		public ulong m_SteamID;
		public CSteamID(ulong id) { m_SteamID = id; }
		public bool IsValid() { return m_SteamID != 0; }
		public static explicit operator CSteamID(ulong value) { return new CSteamID(value); }
		public static explicit operator ulong(CSteamID that) { return that.m_SteamID; }
		public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
		public override bool Equals(object other) { return other is CSteamID && Equals((CSteamID)other); }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
		public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
		public override string ToString() { return m_SteamID.ToString(); }
	}

	public struct CGameID { }

	public static class SteamAPI
	{
		public static bool Init() { return true; }
		public static void RunCallbacks() { }
	}

	public static class SteamMatchmaking
	{
		public static bool SetLobbyType(CSteamID steamIDLobby, ELobbyType eLobbyType) { return true; }
		public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember) { return default(CSteamID); }
		public static void AddRequestLobbyListStringFilter(string pchKeyToMatch, string pchValueToMatch, ELobbyComparison eComparisonType) { }
		public static void AddRequestLobbyListResultCountFilter(int cMaxResults) { }
		public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter) { }
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return "player"; }
		public static int GetMediumFriendAvatar(CSteamID steamIDFriend) { return 0; }
		public static void ActivateGameOverlay(string pchDialog) { }
		public static void ActivateGameOverlayToWebPage(string pchURL) { }
	}

	public static class SteamUser
	{
		public static CSteamID GetSteamID() { return new CSteamID(1); }
	}

	public static class SteamUtils
	{
		public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) { return false; }
	}

	public static class SteamNetworking
	{
		public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0) { return false; }
		public static bool IsP2PPacketAvailable(ref uint pcubMsgSize, int nChannel = 0) { return false; }
		public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, ref uint pcubMsgSize, ref CSteamID psteamIDRemote, int nChannel = 0) { return false; }
	}

	public enum ELobbyType { k_ELobbyTypePrivate = 0, k_ELobbyTypeFriendsOnly = 1, k_ELobbyTypePublic = 2 }
	public enum EChatRoomEnterResponse { k_EChatRoomEnterResponseSuccess = 1 }
	public enum EChatMemberStateChange { k_EChatMemberStateChangeEntered = 0x0001, k_EChatMemberStateChangeLeft = 0x0002, k_EChatMemberStateChangeDisconnected = 0x0004, k_EChatMemberStateChangeKicked = 0x0008 }
	public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3, k_EResultAccessDenied = 15, k_EResultTimeout = 16, k_EResultLimitExceeded = 25 }
	public enum ELobbyComparison { k_ELobbyComparisonEqual = 0 }
	public enum ELobbyDistanceFilter { k_ELobbyDistanceFilterDefault = 1 }
	public enum EP2PSend { k_EP2PSendUnreliable = 0, k_EP2PSendReliable = 2 }
	public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest = 1, k_ELeaderboardUploadScoreMethodForceUpdate = 2 }

	public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
	public struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDMember; public byte m_bSuccess; }
	public struct LobbyChatUpdate_t { public ulong m_ulSteamIDUserChanged; public uint m_rgfChatMemberStateChange; }
	public struct LobbyChatMsg_t { }
	public struct LobbyGameCreated_t { }
	public struct LobbyMatchList_t { public uint m_nLobbiesMatching; }
	public struct LobbyKicked_t { }
	public struct LobbyCreated_t { public EResult m_eResult; }
	public struct LobbyInvite_t { }
	public struct FavoritesListChanged_t { }
	public struct FavoritesListAccountsUpdated_t { }
	public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }
	public struct P2PSessionRequest_t { public CSteamID m_steamIDRemote; }
	public struct P2PSessionConnectFail_t { public CSteamID m_steamIDRemote; }
	public struct LeaderboardScoreUploaded_t { public byte m_bSuccess; public int m_nScore; public byte m_bScoreChanged; public int m_nGlobalRankNew; public int m_nGlobalRankPrevious; }
	public struct LeaderboardEntry_t { public CSteamID m_steamIDUser; public int m_nGlobalRank; public int m_nScore; }
}
