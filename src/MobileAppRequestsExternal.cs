/// <summary>
/// App request action types numbered 0 to 3, and request states of pending or deleted.
/// </summary>
public enum FB_RequestActionType
{
    Send = 0,
    AskFor = 1,
    Turn = 2,
    Undefined = 3
}

public enum FB_AppRequestState
{
    Pending = 0,
    Deleted = 1
}
