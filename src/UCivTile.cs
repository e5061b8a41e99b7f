using UnityEngine;

/// <summary>
/// Map data of one tile, as the native core sends it (see UCivTerrain).
/// </summary>
public class UCivTile : MonoBehaviour
{
    /// <summary>Native terrain ids; the names are the cases of the "TerrainType" audio switch.</summary>
    public enum EMapType
    {
        Ocean,
        Sea,
        Grassland,
        Plains,
        Desert,
        Tundra,
        Forest,
        Hills,
        Mountains,
    }

    /// <summary>Native fog values, in the order of FogOfWarType.</summary>
    public enum EFogOfWarType
    {
        Unexplored,
        Explored,
        ISee,
    }

    public int x;
    public int y;
    public EMapType mapType;
    public EFogOfWarType fogOfWar;
}
