/// <summary>
/// Four statistic counters numbered from zero; the trailing Count member equals four.
/// </summary>
public enum StatisticID
{
    TotalPlays,
    TotalDeaths,
    TotalJumps,
    TotalWins,
    Count,
}
