/// <summary>
/// Names integer entries: a default at zero, best score, sound settings, tutorial.
/// </summary>
public enum IntKeys
{
	DefaultInt = 0,
	BestScore,
	MusicOn,
	SoundsOn,
    LastSkill,
    LastRank,
    Tutorial,
}
