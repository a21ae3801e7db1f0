/// <summary>
/// Names unsigned long entries: a zero default, then five running totals.
/// </summary>
public enum ULongKeys
{
    DefaultULong = 0,
    TotalPlays,
    TotalDeaths,
    TotalJumps,
    TotalWins,
    TotalMultiPlays
}
