// Stand-in for Steam's servers, with no counterpart in Steamworks.NET: the folder STEAM_STANDIN_DIR, shared
// by every game process on the machine. Its layout:
//   users/<steamid>/stats.json     a user's stored stats and achievements
//   users/<steamid>/cloud/<name>   a user's Steam Cloud files (names escaped)
//   inbox/<steamid>/<ticks>-<sender>-<channel>.p2p|.evt   P2P packets and lobby events for a user, read in
//                                  name order (so in order per sender) and deleted by the user's process
//   lobbies/<lobbyid>.json         a lobby: type, member limit, owner, members and their processes, lobby and
//                                  member data
//   leaderboards/<name>.json       a leaderboard's entries
//   locks/<name>.lock              held open with FileShare.None while a shared file is read and changed
//   tmp/                           files are written here first, then renamed into place
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Steamworks
{
	internal static class Server
	{
		// The first individual account id of the public universe; a user's id is this plus its account number.
		const ulong IndividualAccountBase = 76561197960265728UL;

		static string root;
		static string inbox;
		static long lastTicks;

		internal static CSteamID User { get; private set; }
		internal static string Name { get; private set; }

		/// <summary>Reads the settings, derives the user's id from the name and empties the user's inbox: what
		/// was sent to an earlier session is gone.</summary>
		internal static void SignIn()
		{
			root = System.Environment.GetEnvironmentVariable("STEAM_STANDIN_DIR");
			if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "steam-standin");
			Name = System.Environment.GetEnvironmentVariable("STEAM_STANDIN_USER");
			if (string.IsNullOrEmpty(Name)) Name = System.Environment.UserName;
			User = new CSteamID(IndividualAccountBase + AccountNumber(Name));
			foreach (string dir in new string[] { "lobbies", "leaderboards", "locks", "tmp" })
				Directory.CreateDirectory(Path.Combine(root, dir));
			inbox = Path.Combine(root, "inbox", User.ToString());
			Directory.CreateDirectory(inbox);
			foreach (string file in Directory.GetFiles(inbox)) File.Delete(file);
		}

		/// <summary>FNV-1a of the name's UTF-8 bytes, in 31 bits and never 0: the same in every process.</summary>
		static uint AccountNumber(string name)
		{
			uint hash = 2166136261u;
			foreach (byte b in Encoding.UTF8.GetBytes(name)) hash = (hash ^ b) * 16777619u;
			hash &= 0x7FFFFFFFu;
			return hash == 0 ? 1u : hash;
		}

		internal static string Folder(string name)
		{
			return Path.Combine(root, name);
		}

		internal static string UserFolder(CSteamID user)
		{
			return Path.Combine(root, "users", user.ToString());
		}

		/// <summary>A name that is safe as a file name.</summary>
		internal static string FileName(string name)
		{
			return Uri.EscapeDataString(name);
		}

		/// <summary>This process as "id start-ticks": a lobby keeps it for each member, to tell when the member's
		/// connection is gone.</summary>
		internal static string Connection()
		{
			using (Process self = Process.GetCurrentProcess())
				return self.Id + " " + self.StartTime.ToUniversalTime().Ticks;
		}

		/// <summary>Whether the process of that connection still runs: one that has ended, or a later process
		/// that was given its id, does not count.</summary>
		internal static bool Connected(string connection)
		{
			string[] parts = connection.Split(' ');
			try
			{
				using (Process process = Process.GetProcessById(int.Parse(parts[0])))
					return Math.Abs(process.StartTime.ToUniversalTime().Ticks - long.Parse(parts[1])) < TimeSpan.TicksPerSecond;
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		/// <summary>Waits until no other process (or caller) holds the named lock; dispose to release.</summary>
		internal static IDisposable Lock(string name)
		{
			string path = Path.Combine(root, "locks", name + ".lock");
			while (true)
			{
				try
				{
					return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
				}
				catch (IOException)
				{
					Thread.Sleep(1);
				}
			}
		}

		/// <summary>The file's bytes, or null when it does not exist.</summary>
		internal static byte[] Read(string path)
		{
			try
			{
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
				{
					MemoryStream copy = new MemoryStream();
					stream.CopyTo(copy);
					return copy.ToArray();
				}
			}
			catch (FileNotFoundException)
			{
				return null;
			}
			catch (DirectoryNotFoundException)
			{
				return null;
			}
		}

		/// <summary>Writes to a temporary file and renames it into place, so a reader sees the old or the new
		/// contents, never a part.</summary>
		internal static void Write(string path, byte[] data)
		{
			string temp = Path.Combine(root, "tmp", Guid.NewGuid().ToString("N"));
			File.WriteAllBytes(temp, data);
			File.Move(temp, path, true);
		}

		internal static T ReadJson<T>(string path) where T : class
		{
			byte[] data = Read(path);
			return data == null ? null : JsonSerializer.Deserialize<T>(data);
		}

		internal static void WriteJson<T>(string path, T value)
		{
			Write(path, JsonSerializer.SerializeToUtf8Bytes(value));
		}

		/// <summary>Puts a packet or an event in the user's inbox, after everything this process sent before.</summary>
		internal static void Send(CSteamID to, string kind, int channel, byte[] data)
		{
			string dir = Path.Combine(root, "inbox", to.ToString());
			Directory.CreateDirectory(dir);
			long ticks = Math.Max(DateTime.UtcNow.Ticks, lastTicks + 1);
			lastTicks = ticks;
			Write(Path.Combine(dir, string.Format("{0:D19}-{1}-{2}.{3}", ticks, User, channel, kind)), data);
		}

		/// <summary>Takes everything out of this user's inbox, oldest first, and hands packets to
		/// SteamNetworking and lobby events to SteamMatchmaking.</summary>
		internal static void Receive()
		{
			string[] files = Directory.GetFiles(inbox);
			if (files.Length == 0) return;
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				byte[] data = Read(file);
				File.Delete(file);
				string[] parts = Path.GetFileNameWithoutExtension(file).Split('-');
				CSteamID sender = new CSteamID(ulong.Parse(parts[1]));
				if (file.EndsWith(".p2p")) SteamNetworking.Receive(sender, int.Parse(parts[2]), data);
				else SteamMatchmaking.Receive(Encoding.UTF8.GetString(data));
			}
		}
	}
}
