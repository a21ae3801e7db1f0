using System;
using System.Collections.Generic;
using Steamworks;

/// <summary>
/// The game's platform services (achievements, leaderboards, statistics), reached through
/// Platform.Current.
/// </summary>
public interface IPlatform
{
	void ReportScore(LeaderboardID leaderboard, int score, int[] data, bool forceUpdate = false);
	bool StoreStats();
	void UnlockAchievement(AchievementID achievementID);
	void ShowAchievements();
	bool LeaderboardsFound { get; }
	void SetLeaderboardUploadedCallback(Action<LeaderboardID, LeaderboardScoreUploaded_t> callback);
	void DownloadLeaderboardEntries(LeaderboardID leaderboardID, int rangeStart, int rangeEnd, bool isFull, Action<List<LeaderboardEntry_t>> onLeaderboardDownloaded = null);
	/// <summary>
	/// Read global stats with GetIntGloblStat after onStatsReceived reports success.
	/// </summary>
	void RequestGlobalStats(Action<bool> onStatsReceived = null);
	int GetIntUserStat(StatisticID stat);
	long GetIntGloblStat(StatisticID stat);
	/// <summary>
	/// With send false the value waits for StoreStats, which is how SaveManager batches its
	/// changes.
	/// </summary>
	void SetStatsInt(StatisticID statID, int value, bool send = true);
}
