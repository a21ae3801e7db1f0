/// <summary>
/// Purchase resolution outcomes: 0 is success; 1 to 3 are failure, invalid product and
/// cancellation.
/// </summary>
public enum GADInAppResolution
{
    RESOLUTION_SUCCESS = 0,
    RESOLUTION_FAILURE = 1,
    RESOLUTION_INVALID_PRODUCT = 2,
    RESOLUTION_CANCELLED = 3
}
