/// <summary>
/// Two collection scopes, with GLOBAL as 0 and FRIENDS as 1.
/// </summary>
public enum GPCollectionType
{
    GLOBAL,
    FRIENDS
};
