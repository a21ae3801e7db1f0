/// <summary>
/// Permission outcome with two values: Granted is 0 and Declined is 1.
/// </summary>
public enum FB_PermissionStatus
{
    Granted = 0,
    Declined = 1,
}
