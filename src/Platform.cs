/// <summary>
/// Holds the platform the game runs on; SteamManager sets it at start.
/// </summary>
public static class Platform
{
	public static IPlatform Current { get; set; }
}
