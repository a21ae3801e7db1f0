/// <summary>
/// HTTP request methods GET, POST and DELETE, numbered 0 through 2.
/// </summary>
public enum FB_HttpMethod
{
    GET = 0,
    POST = 1,
    DELETE = 2,
}
