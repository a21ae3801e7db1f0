/// <summary>
/// Names two leaderboards; the trailing Count member equals two, their number.
/// </summary>
public enum LeaderboardID
{
    Best = 0,
    Skill,
    Count
}
