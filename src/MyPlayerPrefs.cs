using UnityEngine;
using System.Globalization;

/// <summary>
/// The game's saved values in PlayerPrefs, by their enum keys. Unsigned 64-bit totals, which
/// PlayerPrefs cannot hold as numbers, are kept as text.
/// </summary>
public static class MyPlayerPrefs
{
	/// <summary>
	/// Opens the saved values before the first read: PlayerPrefs loads its file from the data
	/// folder here.
	/// </summary>
	public static void Initialize()
	{
		PlayerPrefs.HasKey(IntKeys.BestScore.ToString());
	}

	public static int GetInt(IntKeys key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key.ToString(), defaultValue);
	}

	public static void SetInt(IntKeys key, int value)
	{
		PlayerPrefs.SetInt(key.ToString(), value);
	}

	public static float GetFloat(FloatKeys key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(key.ToString(), defaultValue);
	}

	public static void SetFloat(FloatKeys key, float value)
	{
		PlayerPrefs.SetFloat(key.ToString(), value);
	}

	public static ulong GetULong(ULongKeys key, ulong defaultValue)
	{
		string storedText = PlayerPrefs.GetString(key.ToString(), null);
		return storedText == null ? defaultValue : ulong.Parse(storedText, CultureInfo.InvariantCulture);
	}

	public static void SetULong(ULongKeys key, ulong value)
	{
		PlayerPrefs.SetString(key.ToString(), value.ToString(CultureInfo.InvariantCulture));
	}
}
