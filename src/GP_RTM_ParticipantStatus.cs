/// <summary>
/// Values run 0 to 6; STATUS_NOT_INVITED_YET is 0 and is therefore the default.
/// </summary>
public enum GP_RTM_ParticipantStatus
{
    STATUS_NOT_INVITED_YET = 0,
    STATUS_INVITED = 1,
    STATUS_JOINED = 2,
    STATUS_DECLINED = 3, // The participant declined the invitation.
    STATUS_LEFT = 4, // The participant left the match (due to voluntary or involuntary disconnection).
    STATUS_FINISHED = 5, // This participant has finished playing in this match, and does not wish to continue playing.
    STATUS_UNRESPONSIVE = 6// This participant has not responded to the invitation.
}
