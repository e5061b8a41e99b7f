using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The move path the core computed for a unit: its tiles from the unit to the destination, the
/// step count at each, and the destination type (MoveDestState).
/// </summary>
public class UnitMovePath : MonoBehaviour
{
    public UCivUnit unit;
    public int destType;
    public List<UCivTileInteraction> tiles = new List<UCivTileInteraction>();
    public List<int> steps = new List<int>();

    static UnitMovePath sInstance;
    public static UnitMovePath instance
    {
        get
        {
            if (!sInstance)
            {
                sInstance = new GameObject("UnitMovePath").AddComponent<UnitMovePath>();
            }
            return sInstance;
        }
    }

    public void SetPath(UCivUnit unit, int numMove, int[] x, int[] y, int[] step, int desType)
    {
        ClearPath();
        this.unit = unit;
        destType = desType;
        for (int i = 0; i < numMove; ++i)
        {
            UCivTileInteraction tile = UCivTileInteraction.GetTile(x[i], y[i]);
            if (tile)
            {
                tiles.Add(tile);
                steps.Add(step[i]);
            }
        }
    }

    public void ClearPath()
    {
        unit = null;
        tiles.Clear();
        steps.Clear();
    }
}
