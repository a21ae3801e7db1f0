// Stand-in for Steamworks.NET's SteamUserStats (Steam's stats, achievements and leaderboards). A user's stats
// and achievements are stored in the user's folder of the shared Steam folder; global stats sum every user's
// stored stats; a leaderboard is a file of every user's entry, changed under its lock.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	internal sealed class StatsRecord
	{
		public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
		public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
		public List<string> Achievements { get; set; } = new List<string>();
	}

	internal sealed class LeaderboardRecord
	{
		public List<LeaderboardRow> Entries { get; set; } = new List<LeaderboardRow>();
	}

	internal sealed class LeaderboardRow
	{
		public ulong User { get; set; }
		public int Score { get; set; }
		// When the score was set: of equal scores, the earlier ranks first.
		public long Set { get; set; }
	}

	public static class SteamUserStats
	{
		// The user's stats as the game sees them: null until RequestCurrentStats.
		static StatsRecord stats;
		static Dictionary<string, long> globalInts;
		static Dictionary<string, double> globalFloats;
		// Leaderboard names by handle - 1.
		static List<string> leaderboards;
		static Dictionary<ulong, List<LeaderboardEntry_t>> downloads;

		internal static void Reset()
		{
			stats = null;
			globalInts = new Dictionary<string, long>();
			globalFloats = new Dictionary<string, double>();
			leaderboards = new List<string>();
			downloads = new Dictionary<ulong, List<LeaderboardEntry_t>>();
		}

		static string StatsPath(CSteamID user)
		{
			return Path.Combine(Server.UserFolder(user), "stats.json");
		}

		/// <summary>Loads the user's stored stats and achievements (UserStatsReceived_t); stats and achievements
		/// can be read and set from then on.</summary>
		public static bool RequestCurrentStats()
		{
			stats = Server.ReadJson<StatsRecord>(StatsPath(Server.User)) ?? new StatsRecord();
			SteamAPI.Post(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK });
			return true;
		}

		public static bool GetStat(string pchName, out int pData)
		{
			pData = 0;
			return stats != null && stats.Ints.TryGetValue(pchName, out pData);
		}

		public static bool GetStat(string pchName, out float pData)
		{
			pData = 0;
			return stats != null && stats.Floats.TryGetValue(pchName, out pData);
		}

		/// <summary>Kept here until StoreStats.</summary>
		public static bool SetStat(string pchName, int nData)
		{
			if (stats == null) return false;
			stats.Ints[pchName] = nData;
			return true;
		}

		public static bool SetStat(string pchName, float fData)
		{
			if (stats == null) return false;
			stats.Floats[pchName] = fData;
			return true;
		}

		/// <summary>Unlocks the achievement; its first unlock prints a line, as Steam's notification shows.</summary>
		public static bool SetAchievement(string pchName)
		{
			if (stats == null) return false;
			if (!stats.Achievements.Contains(pchName))
			{
				stats.Achievements.Add(pchName);
				UnityEngine.Engine.Print("[steam] achievement unlocked: " + pchName);
			}
			return true;
		}

		public static bool ClearAchievement(string pchName)
		{
			if (stats == null) return false;
			stats.Achievements.Remove(pchName);
			return true;
		}

		/// <summary>Shows the progress of an achievement not unlocked yet.</summary>
		public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress)
		{
			if (stats == null || stats.Achievements.Contains(pchName)) return false;
			UnityEngine.Engine.Print(string.Format("[steam] achievement progress: {0} {1}/{2}", pchName, nCurProgress, nMaxProgress));
			return true;
		}

		/// <summary>Stores the stats and achievements set since they were loaded (UserStatsStored_t).</summary>
		public static bool StoreStats()
		{
			if (stats == null) return false;
			Directory.CreateDirectory(Server.UserFolder(Server.User));
			Server.WriteJson(StatsPath(Server.User), stats);
			SteamAPI.Post(new UserStatsStored_t { m_eResult = EResult.k_EResultOK });
			return true;
		}

		/// <summary>Sums every user's stored stats (GlobalStatsReceived_t); read them with GetGlobalStat. There is
		/// no day-by-day history.</summary>
		public static SteamAPICall_t RequestGlobalStats(int nHistoryDays)
		{
			globalInts = new Dictionary<string, long>();
			globalFloats = new Dictionary<string, double>();
			string users = Server.Folder("users");
			if (Directory.Exists(users))
				foreach (string folder in Directory.GetDirectories(users))
				{
					StatsRecord record = Server.ReadJson<StatsRecord>(Path.Combine(folder, "stats.json"));
					if (record == null) continue;
					foreach (KeyValuePair<string, int> stat in record.Ints)
					{
						long sum;
						globalInts.TryGetValue(stat.Key, out sum);
						globalInts[stat.Key] = sum + stat.Value;
					}
					foreach (KeyValuePair<string, float> stat in record.Floats)
					{
						double sum;
						globalFloats.TryGetValue(stat.Key, out sum);
						globalFloats[stat.Key] = sum + stat.Value;
					}
				}
			return SteamAPI.PostResult(new GlobalStatsReceived_t { m_eResult = EResult.k_EResultOK });
		}

		public static bool GetGlobalStat(string pchStatName, out long pData)
		{
			return globalInts.TryGetValue(pchStatName, out pData);
		}

		public static bool GetGlobalStat(string pchStatName, out double pData)
		{
			return globalFloats.TryGetValue(pchStatName, out pData);
		}

		static string LeaderboardPath(string name)
		{
			return Path.Combine(Server.Folder("leaderboards"), Server.FileName(name) + ".json");
		}

		/// <summary>Finds the leaderboard of that name, making it when there is none (LeaderboardFindResult_t).</summary>
		public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
		{
			using (Server.Lock("leaderboard-" + Server.FileName(pchLeaderboardName)))
			{
				if (!File.Exists(LeaderboardPath(pchLeaderboardName))) Server.WriteJson(LeaderboardPath(pchLeaderboardName), new LeaderboardRecord());
			}
			int index = leaderboards.IndexOf(pchLeaderboardName);
			if (index < 0)
			{
				leaderboards.Add(pchLeaderboardName);
				index = leaderboards.Count - 1;
			}
			SteamLeaderboard_t handle = new SteamLeaderboard_t { m_SteamLeaderboard = (ulong)index + 1 };
			return SteamAPI.PostResult(new LeaderboardFindResult_t { m_hSteamLeaderboard = handle, m_bLeaderboardFound = 1 });
		}

		static string NameOf(SteamLeaderboard_t hSteamLeaderboard)
		{
			ulong handle = hSteamLeaderboard.m_SteamLeaderboard;
			return handle >= 1 && handle <= (ulong)leaderboards.Count ? leaderboards[(int)handle - 1] : null;
		}

		/// <summary>Best first.</summary>
		static List<LeaderboardRow> Ranked(LeaderboardRecord record)
		{
			List<LeaderboardRow> rows = new List<LeaderboardRow>(record.Entries);
			rows.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : a.Set.CompareTo(b.Set));
			return rows;
		}

		/// <summary>1 for the best, 0 for a user without an entry.</summary>
		static int RankOf(LeaderboardRecord record, ulong user)
		{
			return Ranked(record).FindIndex(row => row.User == user) + 1;
		}

		/// <summary>Sets the user's score: KeepBest only when it beats the stored one, ForceUpdate always
		/// (LeaderboardScoreUploaded_t with the global rank before and after). Prints the score and rank. The
		/// details are not kept.</summary>
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			string name = NameOf(hSteamLeaderboard);
			if (name == null) return SteamAPI.PostResult(new LeaderboardScoreUploaded_t { m_nScore = nScore });
			ulong me = Server.User.m_SteamID;
			LeaderboardScoreUploaded_t result = new LeaderboardScoreUploaded_t { m_bSuccess = 1, m_nScore = nScore };
			int stored;
			using (Server.Lock("leaderboard-" + Server.FileName(name)))
			{
				LeaderboardRecord record = Server.ReadJson<LeaderboardRecord>(LeaderboardPath(name)) ?? new LeaderboardRecord();
				LeaderboardRow row = record.Entries.Find(entry => entry.User == me);
				result.m_nGlobalRankPrevious = RankOf(record, me);
				if (row == null)
				{
					row = new LeaderboardRow { User = me, Score = nScore, Set = DateTime.UtcNow.Ticks };
					record.Entries.Add(row);
					result.m_bScoreChanged = 1;
				}
				else if (eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate ? nScore != row.Score : nScore > row.Score)
				{
					row.Score = nScore;
					row.Set = DateTime.UtcNow.Ticks;
					result.m_bScoreChanged = 1;
				}
				if (result.m_bScoreChanged != 0) Server.WriteJson(LeaderboardPath(name), record);
				result.m_nGlobalRankNew = RankOf(record, me);
				stored = row.Score;
			}
			if (stored == nScore)
				UnityEngine.Engine.Print(string.Format("[steam] leaderboard {0}: {1} (rank {2})", name, nScore, result.m_nGlobalRankNew));
			else
				UnityEngine.Engine.Print(string.Format("[steam] leaderboard {0}: {1} (kept {2}, rank {3})", name, nScore, stored, result.m_nGlobalRankNew));
			return SteamAPI.PostResult(result);
		}

		/// <summary>Takes the entries of global ranks nRangeStart to nRangeEnd, or, around the user, of the user's
		/// rank plus nRangeStart to plus nRangeEnd (none when the user has no entry) (LeaderboardScoresDownloaded_t;
		/// read them with GetDownloadedLeaderboardEntry).</summary>
		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
		{
			List<LeaderboardEntry_t> entries = new List<LeaderboardEntry_t>();
			string name = NameOf(hSteamLeaderboard);
			LeaderboardRecord record = name == null ? null : Server.ReadJson<LeaderboardRecord>(LeaderboardPath(name));
			if (record != null)
			{
				List<LeaderboardRow> rows = Ranked(record);
				int first = nRangeStart, last = nRangeEnd;
				if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
				{
					int rank = rows.FindIndex(row => row.User == Server.User.m_SteamID) + 1;
					first = rank == 0 ? 1 : rank + nRangeStart;
					last = rank == 0 ? 0 : rank + nRangeEnd;
				}
				for (int rank = Math.Max(first, 1); rank <= Math.Min(last, rows.Count); rank++)
					entries.Add(new LeaderboardEntry_t { m_steamIDUser = new CSteamID(rows[rank - 1].User), m_nGlobalRank = rank, m_nScore = rows[rank - 1].Score });
			}
			ulong handle = (ulong)downloads.Count + 1;
			downloads[handle] = entries;
			return SteamAPI.PostResult(new LeaderboardScoresDownloaded_t
			{
				m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = handle },
				m_cEntryCount = entries.Count
			});
		}

		/// <summary>The details are not kept, so pDetails is left as it is.</summary>
		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
		{
			List<LeaderboardEntry_t> entries;
			pLeaderboardEntry = default(LeaderboardEntry_t);
			if (!downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out entries) || index < 0 || index >= entries.Count) return false;
			pLeaderboardEntry = entries[index];
			return true;
		}
	}
}
