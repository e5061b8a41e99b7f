/// <summary>
/// Three resource kinds; COUNT follows them and equals 3.
/// </summary>
public enum UCivResourceType
{
    Food,
    Production,
    Trade,
    COUNT,
}
