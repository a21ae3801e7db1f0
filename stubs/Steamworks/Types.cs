// Stand-in for Steamworks.NET (the Steam client API): the ids, handles and enums that the game and its
// Steam classes pass to Steam.
using System;

namespace Steamworks
{
	public struct CSteamID : IEquatable<CSteamID>
	{
		public static readonly CSteamID Nil = new CSteamID();

		public ulong m_SteamID;

		public CSteamID(ulong id) { m_SteamID = id; }

		/// <summary>
		/// Any nonzero id counts as valid in this stub; Steamworks.NET also checks the id's account
		/// type and universe.
		/// </summary>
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

	public struct CGameID
	{
	}

	/// <summary>The handle of an asynchronous call, whose result a CallResult receives.</summary>
	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;
	}

	public struct SteamLeaderboard_t
	{
		public ulong m_SteamLeaderboard;
	}

	public struct SteamLeaderboardEntries_t
	{
		public ulong m_SteamLeaderboardEntries;
	}

	public enum ELobbyType
	{
		k_ELobbyTypePrivate = 0,
		k_ELobbyTypeFriendsOnly = 1,
		k_ELobbyTypePublic = 2
	}

	public enum EChatRoomEnterResponse
	{
		k_EChatRoomEnterResponseSuccess = 1,
		k_EChatRoomEnterResponseDoesntExist = 2,
		k_EChatRoomEnterResponseFull = 4
	}

	public enum EChatMemberStateChange
	{
		k_EChatMemberStateChangeEntered = 0x0001,
		k_EChatMemberStateChangeLeft = 0x0002,
		k_EChatMemberStateChangeDisconnected = 0x0004,
		k_EChatMemberStateChangeKicked = 0x0008
	}

	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultFail = 2,
		k_EResultNoConnection = 3,
		k_EResultAccessDenied = 15,
		k_EResultTimeout = 16,
		k_EResultLimitExceeded = 25
	}

	public enum ELobbyComparison
	{
		k_ELobbyComparisonEqual = 0
	}

	public enum ELobbyDistanceFilter
	{
		k_ELobbyDistanceFilterDefault = 1
	}

	public enum EP2PSend
	{
		k_EP2PSendUnreliable = 0,
		k_EP2PSendReliable = 2
	}

	public enum ELeaderboardUploadScoreMethod
	{
		k_ELeaderboardUploadScoreMethodKeepBest = 1,
		k_ELeaderboardUploadScoreMethodForceUpdate = 2
	}

	/// <summary>Higher scores rank first.</summary>
	public enum ELeaderboardSortMethod
	{
		k_ELeaderboardSortMethodDescending = 2
	}

	public enum ELeaderboardDisplayType
	{
		k_ELeaderboardDisplayTypeNumeric = 1
	}

	public enum ELeaderboardDataRequest
	{
		k_ELeaderboardDataRequestGlobal = 0,
		k_ELeaderboardDataRequestGlobalAroundUser = 1
	}
}
