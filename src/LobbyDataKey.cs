/// <summary>
/// Lobby data keys, sent by name like MemberDataKey.
/// </summary>
public enum LobbyDataKey
{
	Seed,
	PlayNow,
	Version
}
