/// <summary>
/// Activity result codes: -1 means OK, 0 canceled, 1 is the first user value.
/// </summary>
public enum AdroidActivityResultCodes
{
    RESULT_OK = -1,
    RESULT_CANCELED = 0,
    RESULT_FIRST_USER = 1
}
