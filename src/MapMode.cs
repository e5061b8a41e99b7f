/// <summary>
/// Map modes, numbered from Normal = 0 through Version = 4.
/// </summary>
public enum MapMode
{
    Normal,
    Tournament,
    Challenge,
    Local,
    Version,
}
