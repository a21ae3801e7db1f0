/// <summary>
/// SteamPC is the only value, so every other platform needs its own entry.
/// </summary>
public enum GamePlatform
{
	SteamPC
}
