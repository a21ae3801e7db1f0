/// <summary>
/// MATCH_STATUS_AUTO_MATCHING is 0 and is therefore the default status.
/// </summary>
public enum GP_TBM_MatchStatus
{
    MATCH_STATUS_AUTO_MATCHING = 0,
    MATCH_STATUS_ACTIVE = 1,
    MATCH_STATUS_COMPLETE = 2,
    MATCH_STATUS_EXPIRED = 3,
    MATCH_STATUS_CANCELED = 4
}

/// <summary>
/// MATCH_TURN_STATUS_INVITED is 0, so an unset turn status reads as invited.
/// </summary>
public enum GP_TBM_MatchTurnStatus
{
    MATCH_TURN_STATUS_INVITED = 0,
    MATCH_TURN_STATUS_MY_TURN = 1,
    MATCH_TURN_STATUS_THEIR_TURN = 2,
    MATCH_TURN_STATUS_COMPLETE = 3
}

public enum GP_TBM_MatchesSortOrder
{
    SORT_ORDER_MOST_RECENT_FIRST = 0,
    SORT_ORDER_SOCIAL_AGGREGATION = 1,
}

/// <summary>
/// -1 marks an unset result. MATCH_RESULT_WIN is 0, so a default value reads as a win.
/// </summary>
public enum GP_TBM_ParticipantResult
{
    MATCH_RESULT_UNINITIALIZED = -1,
    MATCH_RESULT_WIN = 0, // Means a win for this participant.
    MATCH_RESULT_LOSS = 1, // Means a loss for this participant.
    MATCH_RESULT_TIE = 2, // Means a tie for this participant.
    MATCH_RESULT_NONE = 3, // Means no result for this participant.
    MATCH_RESULT_DISCONNECT = 4, // Means this player disconnected during the match.
    MATCH_RESULT_DISAGREED = 5 // Means there is currently a disagreement between participants about the results.
}
