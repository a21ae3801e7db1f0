/// <summary>
/// Lobby member data keys. The names are sent to the lobby as they are (ToString), so they must not
/// change.
/// </summary>
public enum MemberDataKey
{
	Name,
	CharId,
	Skill,
	Rank,
	Level,
	Best,
	Wins,
	Ready
}
