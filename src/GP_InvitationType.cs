/// <summary>
/// Invitation kinds: a real-time match is 0 and a turn-based match is 1.
/// </summary>
public enum GP_InvitationType
{
    INVITATION_TYPE_REAL_TIME = 0,
    INVITATION_TYPE_TURN_BASED = 1
}
