using Steamworks;

/// <summary>
/// The player's files in Steam Cloud, by file name.
/// </summary>
public class SteamCloud
{
	public bool IsFileExists(string filePath)
	{
		return SteamRemoteStorage.FileExists(filePath);
	}

	/// <summary>
	/// data is null when the file does not exist; false also when it could not be read whole.
	/// </summary>
	public bool ReadFile(string filePath, out byte[] data)
	{
		data = null;
		if (!SteamRemoteStorage.FileExists(filePath))
		{
			return false;
		}
		data = new byte[SteamRemoteStorage.GetFileSize(filePath)];
		return SteamRemoteStorage.FileRead(filePath, data, data.Length) == data.Length;
	}

	public bool WriteFile(string filePath, byte[] data)
	{
		return SteamRemoteStorage.FileWrite(filePath, data, data.Length);
	}

	public void DeleteFile(string filePath)
	{
		SteamRemoteStorage.FileDelete(filePath);
	}

	/// <summary>
	/// A missing source changes nothing.
	/// </summary>
	public void MoveFile(string srcFilePath, string dstFilePath)
	{
		byte[] data;
		if (ReadFile(srcFilePath, out data) && WriteFile(dstFilePath, data))
		{
			DeleteFile(srcFilePath);
		}
	}

	/// <summary>
	/// A missing source changes nothing.
	/// </summary>
	public void CopyFile(string srcFilePath, string dstFilePath)
	{
		byte[] data;
		if (ReadFile(srcFilePath, out data))
		{
			WriteFile(dstFilePath, data);
		}
	}
}
