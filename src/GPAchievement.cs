/// <summary>
/// Achievement kinds (standard, incremental) and visibility states (unlocked, revealed, hidden),
/// each numbered from zero.
/// </summary>
public enum GPAchievementType
{
    TYPE_STANDARD = 0,
    TYPE_INCREMENTAL = 1
}

public enum GPAchievementState
{
    STATE_UNLOCKED = 0,
    STATE_REVEALED = 1,
    STATE_HIDDEN = 2
}
