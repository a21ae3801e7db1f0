using System;
using System.Collections.Generic;
using Steamworks;

/// <summary>
/// The player's Steam stats, achievements and leaderboards. Stats and achievements go by the
/// names of StatisticID and AchievementID, leaderboards by the names of LeaderboardID. Nothing
/// set here reaches Steam's servers before StoreStats, except leaderboard scores.
/// </summary>
public class SteamAchievementsStats
{
	private SteamLeaderboard_t[] leaderboards = new SteamLeaderboard_t[(int)LeaderboardID.Count];
	private LeaderboardID searchedLeaderboard;
	private Action<bool> onCurrentStatsReceived;
	private Action<bool> onGlobalStatsReceived;
	private Action<LeaderboardID, LeaderboardScoreUploaded_t> onLeaderboardUploaded;

	private Callback<UserStatsReceived_t> userStatsReceived;
	private Callback<UserStatsStored_t> userStatsStored;
	private CallResult<GlobalStatsReceived_t> globalStatsReceived;
	private CallResult<LeaderboardFindResult_t> leaderboardFindResult;

	/// <summary>
	/// Registers the callbacks, so it must be made after SteamAPI.Init. The platform is not needed.
	/// </summary>
	public SteamAchievementsStats(SteamPlatform platform)
	{
		userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		globalStatsReceived = CallResult<GlobalStatsReceived_t>.Create(OnGlobalStatsReceived);
		leaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFound);
	}

	/// <summary>
	/// True once every leaderboard of LeaderboardID is found.
	/// </summary>
	public bool LeaderboardFound
	{
		get
		{
			foreach (SteamLeaderboard_t leaderboard in leaderboards)
			{
				if (leaderboard.m_SteamLeaderboard == 0)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Loads the player's stats and achievements; they can be read and set once this returns.
	/// </summary>
	public void RequestUserStats()
	{
		SteamUserStats.RequestCurrentStats();
	}

	/// <summary>
	/// As RequestUserStats; onStatsReceived is told whether the stats arrived.
	/// </summary>
	public void RequestCurrentStats(Action<bool> onStatsReceived)
	{
		onCurrentStatsReceived = onStatsReceived;
		SteamUserStats.RequestCurrentStats();
	}

	/// <summary>
	/// onStatsReceived (may be null) is told whether the global stats arrived; read them with
	/// GetIntGlboalStat and GetFloatGlboalStat. A newer request replaces one still waiting.
	/// </summary>
	public void RequestGlobalStats(Action<bool> onStatsReceived)
	{
		onGlobalStatsReceived = onStatsReceived;
		globalStatsReceived.Set(SteamUserStats.RequestGlobalStats(0));
	}

	/// <summary>
	/// Finds the leaderboards one after another, making those Steam does not have yet.
	/// </summary>
	public void FindLeaderboards()
	{
		FindNextLeaderboard();
	}

	/// <summary>
	/// Looks for the first leaderboard not found yet; each one found starts the search for the
	/// next. A failed search stops there, and calling this again retries it.
	/// </summary>
	public void FindNextLeaderboard()
	{
		for (int i = 0; i < leaderboards.Length; i++)
		{
			if (leaderboards[i].m_SteamLeaderboard == 0)
			{
				searchedLeaderboard = (LeaderboardID)i;
				leaderboardFindResult.Set(SteamUserStats.FindOrCreateLeaderboard(searchedLeaderboard.ToString(), ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric));
				return;
			}
		}
	}

	public void UnlockAchievement(AchievementID id)
	{
		SteamUserStats.SetAchievement(id.ToString());
	}

	public void ResetAchievement(AchievementID id)
	{
		SteamUserStats.ClearAchievement(id.ToString());
	}

	public void ProgressAchievement(AchievementID id, uint currProgress, uint maxProgress)
	{
		SteamUserStats.IndicateAchievementProgress(id.ToString(), currProgress, maxProgress);
	}

	/// <summary>
	/// Sends the stats and achievements set since they were loaded.
	/// </summary>
	public bool StoreStats()
	{
		return SteamUserStats.StoreStats();
	}

	/// <summary>
	/// Uploads the score once its leaderboard is found (a score reported before is dropped). The
	/// result goes to the callback set with SetLeaderboardUploadedCallback.
	/// </summary>
	public void ReportScore(LeaderboardID leaderboard, int score, int[] data, ELeaderboardUploadScoreMethod method)
	{
		SteamLeaderboard_t handle = leaderboards[(int)leaderboard];
		if (handle.m_SteamLeaderboard == 0)
		{
			return;
		}
		CallResult<LeaderboardScoreUploaded_t> upload = CallResult<LeaderboardScoreUploaded_t>.Create();
		upload.Set(SteamUserStats.UploadLeaderboardScore(handle, method, score, data, data == null ? 0 : data.Length),
			(result, bIOFailure) => OnScoreUploaded(leaderboard, result, bIOFailure));
	}

	public int GetIntLocalStat(StatisticID stat)
	{
		int value;
		SteamUserStats.GetStat(stat.ToString(), out value);
		return value;
	}

	public long GetIntGlboalStat(StatisticID stat)
	{
		long value;
		SteamUserStats.GetGlobalStat(stat.ToString(), out value);
		return value;
	}

	public float GetFloatLocalStat(StatisticID stat)
	{
		float value;
		SteamUserStats.GetStat(stat.ToString(), out value);
		return value;
	}

	public double GetFloatGlboalStat(StatisticID stat)
	{
		double value;
		SteamUserStats.GetGlobalStat(stat.ToString(), out value);
		return value;
	}

	/// <summary>
	/// With send set the stats are stored at once; otherwise they wait for StoreStats.
	/// </summary>
	public void SetStatsFloat(StatisticID stat, float value, bool send)
	{
		SteamUserStats.SetStat(stat.ToString(), value);
		if (send)
		{
			StoreStats();
		}
	}

	public void SetStatsInt(StatisticID stat, int value, bool send)
	{
		SteamUserStats.SetStat(stat.ToString(), value);
		if (send)
		{
			StoreStats();
		}
	}

	/// <summary>
	/// The entries around the player: ranks from the player's plus rangeStart to plus rangeEnd.
	/// </summary>
	public void DownloadLeaderboardEntries(LeaderboardID id, int rangeStart, int rangeEnd, Action<List<LeaderboardEntry_t>> onDownloaded)
	{
		Download(id, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, rangeStart, rangeEnd, onDownloaded);
	}

	/// <summary>
	/// The entries of global ranks rangeStart to rangeEnd.
	/// </summary>
	public void DownloadLeaderboardEntriesFull(LeaderboardID id, int rangeStart, int rangeEnd, Action<List<LeaderboardEntry_t>> onDownloaded)
	{
		Download(id, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, rangeStart, rangeEnd, onDownloaded);
	}

	public void SetLeaderboardUploadedCallback(Action<LeaderboardID, LeaderboardScoreUploaded_t> callback)
	{
		onLeaderboardUploaded = callback;
	}

	/// <summary>
	/// onDownloaded (may be null) gets the entries, or an empty list when the leaderboard is not
	/// found yet or the download failed.
	/// </summary>
	private void Download(LeaderboardID id, ELeaderboardDataRequest request, int rangeStart, int rangeEnd, Action<List<LeaderboardEntry_t>> onDownloaded)
	{
		SteamLeaderboard_t handle = leaderboards[(int)id];
		if (handle.m_SteamLeaderboard == 0)
		{
			if (onDownloaded != null)
			{
				onDownloaded(new List<LeaderboardEntry_t>());
			}
			return;
		}
		CallResult<LeaderboardScoresDownloaded_t> download = CallResult<LeaderboardScoresDownloaded_t>.Create();
		download.Set(SteamUserStats.DownloadLeaderboardEntries(handle, request, rangeStart, rangeEnd),
			(result, bIOFailure) => OnScoresDownloaded(result, bIOFailure, onDownloaded));
	}

	#region -- Steam callbacks --
	private void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		Action<bool> callback = onCurrentStatsReceived;
		onCurrentStatsReceived = null;
		if (callback != null)
		{
			callback(pCallback.m_eResult == EResult.k_EResultOK);
		}
	}

	/// <summary>
	/// Steam takes back stats it refuses, so after a failed store they are loaded again.
	/// </summary>
	private void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		if (pCallback.m_eResult != EResult.k_EResultOK)
		{
			SteamUserStats.RequestCurrentStats();
		}
	}

	private void OnGlobalStatsReceived(GlobalStatsReceived_t pCallback, bool bIOFailure)
	{
		Action<bool> callback = onGlobalStatsReceived;
		onGlobalStatsReceived = null;
		if (callback != null)
		{
			callback(!bIOFailure && pCallback.m_eResult == EResult.k_EResultOK);
		}
	}

	private void OnLeaderboardFound(LeaderboardFindResult_t pCallback, bool bIOFailure)
	{
		if (bIOFailure || pCallback.m_bLeaderboardFound == 0)
		{
			return;
		}
		leaderboards[(int)searchedLeaderboard] = pCallback.m_hSteamLeaderboard;
		FindNextLeaderboard();
	}

	private void OnScoreUploaded(LeaderboardID leaderboard, LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
	{
		if (bIOFailure)
		{
			pCallback.m_bSuccess = 0;
		}
		if (onLeaderboardUploaded != null)
		{
			onLeaderboardUploaded(leaderboard, pCallback);
		}
	}

	private void OnScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure, Action<List<LeaderboardEntry_t>> onDownloaded)
	{
		List<LeaderboardEntry_t> entries = new List<LeaderboardEntry_t>();
		for (int i = 0; !bIOFailure && i < pCallback.m_cEntryCount; i++)
		{
			LeaderboardEntry_t entry;
			if (SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out entry, null, 0))
			{
				entries.Add(entry);
			}
		}
		if (onDownloaded != null)
		{
			onDownloaded(entries);
		}
	}
	#endregion
}
