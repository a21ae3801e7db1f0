// Stand-in for UnityEngine.Application, PlayerPrefs and Debug (Unity engine). PlayerPrefs are kept in a
// file under persistentDataPath (GAME_DATA_DIR); Quit sends OnApplicationQuit, saves them and ends the loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		/// <summary>GAME_DATA_DIR, or a folder in the user's local data folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = System.Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "clock-fly");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void OpenURL(string url)
		{
			// This only prints the link; Unity opens it in the browser.
			Engine.Print("[browser] " + url);
		}

		public static void Quit()
		{
			if (Engine.QuitRequested) return;
			Engine.QuitRequested = true;
			Engine.Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
	}

	public class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static Dictionary<string, string> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
				if (values == null || loadedFrom != file)
				{
					values = new Dictionary<string, string>();
					loadedFrom = file;
					if (File.Exists(file))
						foreach (string line in File.ReadAllLines(file))
						{
							int eq = line.IndexOf('=');
							if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
						}
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue)
		{
			string v;
			// A value stored by SetFloat or SetString makes this throw if it is not an int; Unity
			// gives defaultValue for a key of another type.
			return Values.TryGetValue(key, out v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }

		public static float GetFloat(string key, float defaultValue)
		{
			string v;
			return Values.TryGetValue(key, out v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetString(string key, string value) { Values[key] = value; }

		/// <summary>Writes the values out, through a temporary file.</summary>
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values) lines.Add(pair.Key + "=" + pair.Value);
			string temp = loadedFrom + ".tmp";
			File.WriteAllLines(temp, lines);
			File.Move(temp, loadedFrom, true);
		}
	}

	public class Debug
	{
		public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Log(message); }
	}
}
