/// <summary>
/// Time spans TODAY, WEEK and ALL_TIME, implicitly numbered 0, 1 and 2.
/// </summary>
public enum GPBoardTimeSpan
{
    TODAY,
    WEEK,
    ALL_TIME
};
