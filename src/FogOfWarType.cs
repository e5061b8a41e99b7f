/// <summary>
/// Fog-of-war states, numbered Unexplored = 0, Explored = 1, ISee = 2.
/// </summary>
public enum FogOfWarType
{
    Unexplored,
    Explored,
    ISee,
}
