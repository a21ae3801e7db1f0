/// <summary>
/// Profile image sizes numbered 0 to 3, and two genders numbered from 1.
/// </summary>
public enum FB_ProfileImageSize
{
    large = 0,
    normal = 1,
    small = 2,
    square = 3
}

public enum FB_Gender
{
    Male = 1,
    Female = 2
}
