/*
 * Adapts the Steam client to the game's IPlatform interface. When SteamManager reports Steam is
 * ready, Initialize builds the achievement and stats, cloud, utilities and network helpers and
 * sends the first stats and leaderboard requests. Nearly every later member forwards to one of
 * those helpers or to the Steam overlay, so they rely on Initialize having run with Steam
 * available. Authentication members do nothing and report false. Quitting the application saves
 * through SaveManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using System;
using Steamworks;

/// <summary>
/// Numbering starts at 0 and runs in order, so Count equals the number of score achievements listed
/// before it, nine.
/// </summary>
public enum AchievementID
{
    SCORE_30 = 0,
	SCORE_50,
	SCORE_100,
	SCORE_150,
	SCORE_200,
	SCORE_250,
	SCORE_300,
	SCORE_350,
	SCORE_400,
	Count,

}

public enum FloatKeys
{
	DefaultFloat = 0,
	Experience
}


public class SteamPlatform : MonoBehaviour, IPlatform
{
	private CGameID m_GameID;

	SteamAchievementsStats steamAchievementsStats;
	public SteamAchievementsStats AchievementsStats
	{
		get
		{
			return steamAchievementsStats;
		}
	}

	SteamCloud steamCloud;
	public SteamCloud Cloud
	{
		get
		{
			return steamCloud;
		}
	}

	SteamNetwork steamNetwork;
	public SteamNetwork Network
	{
		get
		{
			return steamNetwork;
		}
	}

	SteamUtilities steamUtilities;
	public SteamUtilities Utilities
	{
		get
		{
			return steamUtilities;
		}
	}

	public void Initialize(Action<bool> initComplete = null)
	{
		// Without Steam, no helper is created and Status keeps its default value, so the helper
		// fields stay null.
		if (SteamManager.Initialized)
		{
			if(Debugger.Platform)
			Debug.Log("SteamPlatform.Initialize()");

			steamAchievementsStats = new SteamAchievementsStats(this);
			steamCloud = new SteamCloud();
			steamUtilities = new SteamUtilities();
			steamNetwork = new SteamNetwork();
			
			// The user stats, global stats and leaderboard lookups start right after the helpers
			// exist. The global request passes no callback, so its result is not reported here.
			steamAchievementsStats.RequestUserStats();
			steamAchievementsStats.RequestGlobalStats(null);
			steamAchievementsStats.FindLeaderboards();

			// Status is assigned only on this path.
			_status = PlatformStatus.Initalized;
		}
	}

	/// <summary>
	/// Unity calls this when the application quits, so the save in Shutdown runs then as well as on
	/// any direct Shutdown call.
	/// </summary>
	void OnApplicationQuit()
	{
		Shutdown();
	}

	public void Shutdown()
	{
		SaveManager.Save();
	}

	public GamePlatform GamePlatform
	{
		get
		{
			return GamePlatform.SteamPC;
		}
	}

	public bool IsPlatform(GamePlatform platform)
	{
		return GamePlatform == platform;
	}



	private PlatformStatus _status;
	public PlatformStatus Status
	{
		get
		{
			return _status;
		}
	}

	public void Authenticate(Action<bool> authComplete = null)
	{
	}

	public bool AuthenticationInProgress
	{
		get
		{
			return false;
		}
	}

	public bool Authenticated
	{
		get
		{
			return false;
		}
	}

	public void SignOut()
	{
	}
	/// <summary>
	/// Stats are stored straight after the unlock so it is sent to Steam at once. Reset and
	/// progress calls below do not store.
	/// </summary>
	public void UnlockAchievement(AchievementID achievementID)
	{
		steamAchievementsStats.UnlockAchievement(achievementID);
		steamAchievementsStats.StoreStats();
	}

	public void ResetAchievement(AchievementID achievementID)
	{
		steamAchievementsStats.ResetAchievement(achievementID);
	}

	public void ProgressAchievement(AchievementID achievementID, uint currProgress, uint maxProgress)
	{
		steamAchievementsStats.ProgressAchievement(achievementID, currProgress, maxProgress);
	}
	
	public void ShowAchievements()
	{
		SteamFriends.ActivateGameOverlay("Achievements");
	}

	public void ReportScore(LeaderboardID leaderboard, int score, int[] data, bool forceUpdate = false)
	{
		// With forceUpdate the Steam ForceUpdate method replaces the stored score even when the
		// new one is lower. Otherwise KeepBest keeps whichever score is higher.
		if (forceUpdate)
			steamAchievementsStats.ReportScore(leaderboard, score, data, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate);
		else
			steamAchievementsStats.ReportScore(leaderboard, score, data, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest);
	}

	public void FindNextLeaderboards()
	{
		steamAchievementsStats.FindNextLeaderboard();
	}

	public void ShowLeaderboards()
	{
		SteamFriends.ActivateGameOverlay("Achievements");
	}

	public bool IsFileExists(string filePath)
	{
		return steamCloud.IsFileExists(filePath);
	}
	
	public bool ReadFile(string filePath, out byte[] data)
	{
		return steamCloud.ReadFile(filePath, out data);
	}
	
	public bool WriteFile(string filePath, byte[] data)
	{
		return steamCloud.WriteFile(filePath, data);
	}
	
	public void DeleteFile(string filePath)
	{
		steamCloud.DeleteFile(filePath);
	}
	
	public void MoveFile(string srcFilePath, string dstFilePath)
	{
		steamCloud.MoveFile(srcFilePath, dstFilePath);
	}
	
	public void CopyFile(string srcFilePath, string dstFilePath)
	{
		steamCloud.CopyFile(srcFilePath, dstFilePath);
	}

	public void RequestCurrentStats(Action<bool> onStatsReceived = null)
	{ 
		steamAchievementsStats.RequestCurrentStats(onStatsReceived);
	}

	public void RequestGlobalStats(Action<bool> onStatsReceived = null)
	{
		steamAchievementsStats.RequestGlobalStats(onStatsReceived);
	}

	public int GetIntUserStat(StatisticID stat)
	{
		return steamAchievementsStats.GetIntLocalStat(stat);
	}

	public long GetIntGloblStat(StatisticID stat)
	{
		return steamAchievementsStats.GetIntGlboalStat(stat);
	}

	public float GetFloatUserStat(StatisticID stat)
	{
		return steamAchievementsStats.GetFloatLocalStat(stat);
	}

	public double GetFloatGloblStat(StatisticID stat)
	{
		return steamAchievementsStats.GetFloatGlboalStat(stat);
	}

	public void SetStatsFloat(StatisticID statID, float value, bool send = true)
	{
		steamAchievementsStats.SetStatsFloat(statID, value, send);
	}

	public void SetStatsInt(StatisticID statID, int value, bool send = true)
	{
		steamAchievementsStats.SetStatsInt(statID, value, send);
	}

	public bool StoreStats()
	{
		return steamAchievementsStats.StoreStats();
	}

	/// <summary>
	/// isFull picks between two download methods on the helper. Both get the same rank range and
	/// callback.
	/// </summary>
	public void DownloadLeaderboardEntries(LeaderboardID leaderboardID, int rangeStart, int rangeEnd, bool isFull, Action<List<LeaderboardEntry_t>> onLeaderboardDownloaded = null)
	{
		if(isFull)
			steamAchievementsStats.DownloadLeaderboardEntriesFull(leaderboardID, rangeStart, rangeEnd, onLeaderboardDownloaded);
		else
			steamAchievementsStats.DownloadLeaderboardEntries(leaderboardID, rangeStart, rangeEnd, onLeaderboardDownloaded);
	}

	/// <summary>
	/// Reads the helper's flag, so it depends on the FindLeaderboards request started in
	/// Initialize.
	/// </summary>
	public bool LeaderboardsFound
	{
		get
		{
			return steamAchievementsStats.LeaderboardFound;
		}
	}
	
	public void SetLeaderboardUploadedCallback(Action<LeaderboardID, LeaderboardScoreUploaded_t> callback)
	{
		steamAchievementsStats.SetLeaderboardUploadedCallback(callback);
	}

	public bool IsOverlayActive()
	{
		return steamUtilities.IsOverlayActive;
	}

	/// <summary>
	/// GetVersion and GetLanguage always return the constant 0.
	/// </summary>
	public int GetVersion
	{
		get
		{
			return 0;
		}
	}

	public int GetLanguage
	{
		get
		{
			return 0;
		}
	}

	/// <summary>
	/// The page opens in the Steam overlay's web browser, not in a system browser.
	/// </summary>
	public void OpenURL(String url)
	{
		SteamFriends.ActivateGameOverlayToWebPage(url);
	}
}
