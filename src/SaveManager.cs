using UnityEngine;

/// <summary>
/// The game's saved progress and settings: scores, switches, experience and level, skill and the
/// statistic totals, kept through MyPlayerPrefs.
/// </summary>
public static class SaveManager
{
	/// <summary>
	/// One fly is unlocked per level, and there are 16 flies.
	/// </summary>
	public const int MaxLevel = 16;

	/// <summary>
	/// Lobbies are filtered by this, so only games of the same version meet.
	/// </summary>
	public const int Version = 1;

	public const float ExperiencePerLevel = 100f;

	/// <summary>
	/// The skill a new player starts with, on the 6000-point Elo scale of
	/// MultiplayerManager.CalculateEloChange.
	/// </summary>
	public const int StartSkill = 6000;

	public static int GetIntValue(IntKeys key, int defaultValue = -1)
	{
		return MyPlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetIntValue(IntKeys key, int value)
	{
		MyPlayerPrefs.SetInt(key, value);
	}

	public static float GetFloatValue(FloatKeys key, float defaultValue)
	{
		return MyPlayerPrefs.GetFloat(key, defaultValue);
	}

	public static void SetFloatValue(FloatKeys key, float value)
	{
		MyPlayerPrefs.SetFloat(key, value);
	}

	public static ulong GetULongValue(ULongKeys key, ulong defaultValue = 0)
	{
		return MyPlayerPrefs.GetULong(key, defaultValue);
	}

	public static void SetULongValue(ULongKeys key, ulong value)
	{
		MyPlayerPrefs.SetULong(key, value);
	}

	/// <summary>
	/// Level 1 at the start, one more every 100 experience, up to MaxLevel.
	/// </summary>
	public static int GetCurrentLevel()
	{
		float experience = GetFloatValue(FloatKeys.Experience, 0f);
		return Mathf.Clamp(1 + Mathf.FloorToInt(experience / ExperiencePerLevel), 1, MaxLevel);
	}

	/// <summary>
	/// The share of the current level done, 0 to 1; 1 at MaxLevel.
	/// </summary>
	public static float GetLevelProgress()
	{
		if (GetCurrentLevel() >= MaxLevel)
		{
			return 1f;
		}
		float experience = GetFloatValue(FloatKeys.Experience, 0f);
		return (experience % ExperiencePerLevel) / ExperiencePerLevel;
	}

	/// <summary>
	/// Adds amount to the statistic's total and sets it as the platform's user stat. ULongKeys
	/// starts with DefaultULong, so a statistic's key is its StatisticID value plus one.
	/// </summary>
	public static void UpdateStat(StatisticID stat, int amount)
	{
		ULongKeys key = (ULongKeys)((int)stat + 1);
		ulong total = GetULongValue(key, 0) + (ulong)amount;
		SetULongValue(key, total);
		Platform.Current.SetStatsInt(stat, (int)total, false);
	}

	/// <summary>
	/// Adds the change to the stored skill and, when report is set, uploads the new skill to the
	/// Skill leaderboard; the upload replaces the old entry even when lower.
	/// </summary>
	public static void UpdatePlayerSkill(int skillChange, bool report)
	{
		int skill = GetIntValue(IntKeys.LastSkill, StartSkill) + skillChange;
		SetIntValue(IntKeys.LastSkill, skill);
		if (report)
		{
			Platform.Current.ReportScore(LeaderboardID.Skill, skill, null, true);
		}
	}

	public static void ResetSkill()
	{
		SetIntValue(IntKeys.LastSkill, StartSkill);
	}

	/// <summary>
	/// Clears every statistic total, here and on the platform.
	/// </summary>
	public static void ResetStats()
	{
		for (int i = 0; i < (int)StatisticID.Count; i++)
		{
			SetULongValue((ULongKeys)(i + 1), 0);
			Platform.Current.SetStatsInt((StatisticID)i, 0, false);
		}
		Platform.Current.StoreStats();
		Save();
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
