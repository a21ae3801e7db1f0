// SKELETON of the game's Steam classes (SteamNetwork, SteamAchievementsStats, SteamCloud, SteamUtilities): to be replaced.
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class SteamNetwork
{
	public CSteamID Lobby { get { return default(CSteamID); } }
	public bool IamLobbyOwner { get { return false; } }
	public void SetReceiver(INetworkReceiver receiver) { }
	public bool IsLobbyValid() { return false; }
	public bool IsLobbyFull() { return false; }
	public ulong GetSteamID() { return 0; }
	public CSteamID GetLobbyOwner() { return default(CSteamID); }
	public CSteamID GetLobbyOwner(CSteamID lobby) { return default(CSteamID); }
	public void UpdateLobbySteamID(CSteamID lobby) { }
	public void SetLobbyData(string key, string value) { }
	public string GetLobbyData(string key) { return ""; }
	public string GetLobbyData(CSteamID lobby, string key) { return ""; }
	public void SetLobbyMemberData(string key, string value) { }
	public string GetLobbyMemberData(CSteamID member, string key) { return ""; }
	public int GetNumLobbyMembers() { return 0; }
	public int GetNumLobbyMembers(CSteamID lobby) { return 0; }
	public CSteamID GetLobbyByIndex(int index) { return default(CSteamID); }
	public void RequestLobbyList() { }
	public void CreateLobby(ELobbyType lobbyType, int maxMembers) { }
	public void JoinLobby(CSteamID lobby) { }
	public void LeaveLobby() { }
	public void InviteFriendToLobby() { }
	public void SetLobbyMemmberMaxCount(int count) { }
	public Texture2D GetLobbyMemberAvatar(LobbyMember member) { return null; }
	public Texture2D GetUserAvatar(CSteamID user) { return null; }
	public bool AcceptP2PSessionWithUser(CSteamID remote) { return false; }
	public void CloseP2PSessionWithUser(CSteamID remote) { }
}

public class SteamCloud
{
	public bool IsFileExists(string filePath) { return false; }
	public bool ReadFile(string filePath, out byte[] data) { data = null; return false; }
	public bool WriteFile(string filePath, byte[] data) { return false; }
	public void DeleteFile(string filePath) { }
	public void MoveFile(string srcFilePath, string dstFilePath) { }
	public void CopyFile(string srcFilePath, string dstFilePath) { }
}

public class SteamUtilities
{
	public bool IsOverlayActive { get { return false; } }
}

public class SteamAchievementsStats
{
	public SteamAchievementsStats(SteamPlatform platform) { }
	public bool LeaderboardFound { get { return true; } }
	public void RequestUserStats() { }
	public void RequestCurrentStats(Action<bool> onStatsReceived) { }
	public void RequestGlobalStats(Action<bool> onStatsReceived) { }
	public void FindLeaderboards() { }
	public void FindNextLeaderboard() { }
	public void UnlockAchievement(AchievementID id) { }
	public void ResetAchievement(AchievementID id) { }
	public void ProgressAchievement(AchievementID id, uint currProgress, uint maxProgress) { }
	public bool StoreStats() { return true; }
	public void ReportScore(LeaderboardID leaderboard, int score, int[] data, ELeaderboardUploadScoreMethod method) { }
	public int GetIntLocalStat(StatisticID stat) { return 0; }
	public long GetIntGlboalStat(StatisticID stat) { return 0; }
	public float GetFloatLocalStat(StatisticID stat) { return 0; }
	public double GetFloatGlboalStat(StatisticID stat) { return 0; }
	public void SetStatsFloat(StatisticID stat, float value, bool send) { }
	public void SetStatsInt(StatisticID stat, int value, bool send) { }
	public void DownloadLeaderboardEntries(LeaderboardID id, int rangeStart, int rangeEnd, Action<List<LeaderboardEntry_t>> onDownloaded) { }
	public void DownloadLeaderboardEntriesFull(LeaderboardID id, int rangeStart, int rangeEnd, Action<List<LeaderboardEntry_t>> onDownloaded) { }
	public void SetLeaderboardUploadedCallback(Action<LeaderboardID, LeaderboardScoreUploaded_t> callback) { }
}
