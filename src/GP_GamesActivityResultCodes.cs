/// <summary>
/// The first three values match AdroidActivityResultCodes. Game-specific results start at 10001 and
/// are all failure cases.
/// </summary>
public enum GP_GamesActivityResultCodes
{
    RESULT_OK = -1,
    RESULT_CANCELED = 0,
    RESULT_FIRST_USER = 1,
    //Summary:
    //     RECONNECT is required.
    RESULT_RECONNECT_REQUIRED = 10001,
    //Summary:
    //     Sign in failed.
    RESULT_SIGN_IN_FAILED = 10002,
    //Summary:
    //     License failed.
    RESULT_LICENSE_FAILED = 10003,
    //Summary:
    //     App misconfiguration error.
    RESULT_APP_MISCONFIGURED = 10004,
    //Summary:
    //     Game left.
    //Remarks:
    //     This is returned when the app leaves the game without sending the "user left
    //     game" analytics event.
    RESULT_LEFT_ROOM = 10005,
     RESULT_NETWORK_FAILURE = 10006,
     RESULT_SEND_REQUEST_FAILED = 10007,
    RESULT_INVALID_ROOM = 10008
}
