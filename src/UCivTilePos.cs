using UnityEngine;

/// <summary>Tile coordinates; tiles are 2.2 units apart on the x/z plane, mirrored as UCivUnit.InternalMoveTo expects.</summary>
public struct UCivTilePos
{
    public int x;
    public int y;

    public UCivTilePos(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public Vector3 ToWorld()
    {
        return new Vector3(x, 0, y) * -2.2f;
    }
}
