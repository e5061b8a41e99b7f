/// <summary>
/// Game eras from first to last; COUNT equals the number of eras.
/// </summary>
public enum UCivEraType
{
    Ancient,
    Medieval,
    Industrial,
    Modern,
    COUNT,
}
