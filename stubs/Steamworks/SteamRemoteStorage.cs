// Stand-in for Steamworks.NET's SteamRemoteStorage (Steam Cloud): the signed-in user's files, kept in the
// user's folder of the shared Steam folder.
using System;
using System.IO;

namespace Steamworks
{
	public static class SteamRemoteStorage
	{
		static string PathOf(string pchFile)
		{
			string folder = Path.Combine(Server.UserFolder(Server.User), "cloud");
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, Server.FileName(pchFile));
		}

		public static bool FileExists(string pchFile)
		{
			return File.Exists(PathOf(pchFile));
		}

		/// <summary>0 for a file that does not exist.</summary>
		public static int GetFileSize(string pchFile)
		{
			FileInfo file = new FileInfo(PathOf(pchFile));
			return file.Exists ? (int)file.Length : 0;
		}

		/// <summary>Reads up to cubDataToRead bytes; returns how many were read.</summary>
		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
		{
			byte[] data = Server.Read(PathOf(pchFile));
			if (data == null) return 0;
			int count = Math.Min(data.Length, cubDataToRead);
			Array.Copy(data, pvData, count);
			return count;
		}

		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			byte[] data = new byte[cubData];
			Array.Copy(pvData, data, cubData);
			Server.Write(PathOf(pchFile), data);
			return true;
		}

		public static bool FileDelete(string pchFile)
		{
			string path = PathOf(pchFile);
			if (!File.Exists(path)) return false;
			File.Delete(path);
			return true;
		}
	}
}
