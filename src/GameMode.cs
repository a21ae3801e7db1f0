/// <summary>
/// Distinguishes single-player, local multiplayer and online multiplayer, numbered from zero.
/// </summary>
public enum GameMode
{
	SinglePlayer = 0,
	MultiPlayer_Local,
	MultiPlayer_Online,
}
