using UnityEngine;

/// <summary>
/// One map tile object (built by UCivTerrain at UCivTilePos.ToWorld): the units, city and
/// move-path marks on it, touch input, and the gamepad map cursor.
/// </summary>
public class UCivTileInteraction : MonoBehaviour
{
    /// <summary>Step1..Step4 mark path steps by step count; each Tail pair must stay adjacent.</summary>
    public enum EMovePathState
    {
        None,
        Step1,
        Step2,
        Step3,
        Step4,
        TailCanMove,
        TailCanMove2,
        TailBoard,
        TailAttack,
        TailAttack2,
        kCombatDest1 = TailAttack,
    }

    public static UCivTileInteraction[,] allTiles;
    public static UCivTileInteraction currentTile;
    public static bool allowInteraction = true;
    public static float cursorRepeatTime = 0.2f;
    static float sNextCursorMove;

    public UCivTile tile;
    public UCivCity city;
    public UCivUnit topShownUnit;
    public GameObject forest;
    public bool isMoveTarget;
    public int movePathAnimationIndex;
    public Vector3 movePathDir;
    public EMovePathState movePathState;

    public FogOfWarType fogOfWar
    {
        get { return (FogOfWarType)tile.fogOfWar; }
    }

    /// <summary>Null off the map.</summary>
    public static UCivTileInteraction GetTile(int x, int y)
    {
        if (UCivTerrain.instance)
        {
            UCivTerrain.instance.Apply();
        }
        if (allTiles == null || x < 0 || y < 0 || x >= allTiles.GetLength(0) || y >= allTiles.GetLength(1))
        {
            return null;
        }
        return allTiles[x, y];
    }

    public static UCivTileInteraction GetTile(UCivTilePos pos)
    {
        return GetTile(pos.x, pos.y);
    }

    // The tile nearest to a world point (the inverse of UCivTilePos.ToWorld).
    static UCivTileInteraction Nearest(Vector3 world)
    {
        Vector3 o = new UCivTilePos(0, 0).ToWorld();
        Vector3 ax = new UCivTilePos(1, 0).ToWorld() - o;
        Vector3 ay = new UCivTilePos(0, 1).ToWorld() - o;
        return GetTile(Mathf.RoundToInt(Vector3.Dot(world - o, ax) / ax.sqrMagnitude), Mathf.RoundToInt(Vector3.Dot(world - o, ay) / ay.sqrMagnitude));
    }

    public static UCivTileInteraction GetScreenCenterTile(out Vector3 worldCenter)
    {
        CameraController cam = UCivGame.instance.camCtrl;
        worldCenter = cam ? cam.focus : Vector3.zero;
        return Nearest(worldCenter);
    }

    public static void SetCurrentTile(int x, int y)
    {
        currentTile = GetTile(x, y);
    }

    /// <summary>
    /// Gamepad cursor: one tile per step (x wraps round the map), repeated every cursorRepeatTime
    /// while the stick is held past half way; the camera follows the cursor.
    /// </summary>
    public static void MoveCurrentTile(int dx, int dy, float amount)
    {
        if (amount < 0.5f || Time.time < sNextCursorMove)
        {
            return;
        }
        UCivTileInteraction from = currentTile;
        if (!from)
        {
            Vector3 center;
            from = GetScreenCenterTile(out center);
            if (!from)
            {
                return;
            }
        }
        int width = allTiles.GetLength(0);
        UCivTileInteraction to = GetTile((from.tile.x + dx + width) % width, from.tile.y + dy);
        if (!to)
        {
            return;
        }
        sNextCursorMove = Time.time + cursorRepeatTime;
        currentTile = to;
        UCivGame.instance.camCtrl.MoveToFocus(to.transform.position);
    }

    public static void ClearMovePathHighlight()
    {
        if (allTiles == null)
        {
            return;
        }
        foreach (UCivTileInteraction t in allTiles)
        {
            if (t)
            {
                t.movePathState = EMovePathState.None;
                t.movePathAnimationIndex = 0;
                t.movePathDir = Vector3.zero;
                t.isMoveTarget = false;
            }
        }
    }

    /// <summary>
    /// Puts the unit under this tile at its map offset (plus the in-city offset); units of other
    /// civs take this tile's fog.
    /// </summary>
    public void SetUnit(UCivUnit unit)
    {
        Vector3 offset = city ? unit.InCityOffset : Vector3.zero;
        unit.transform.parent = transform;
        unit.transform.localPosition = offset + unit.modelOffset;
        unit.moveTarget = offset;
        if (unit.attributes.who != (int)UCivCivType.HUMAN)
        {
            unit.OnUpdateFogOfWar(fogOfWar);
        }
    }

    /// <summary>The unit a tap on this tile acts on (the shown one first); layer = units on the tile.</summary>
    public UCivUnit GetActiveUnit(out int layer)
    {
        UCivUnit active = null;
        layer = 0;
        foreach (UCivUnit u in UCivUnit.allUnits)
        {
            if (u && u.pos.x == tile.x && u.pos.y == tile.y)
            {
                layer++;
                if (!active || u == topShownUnit)
                {
                    active = u;
                }
            }
        }
        return active;
    }

    /// <summary>The forest graphics are thinned away under a shown unit or a city.</summary>
    public void UpdateForestLevel()
    {
        if (forest)
        {
            forest.SetActive(!topShownUnit && !city);
        }
    }

    void OnPress(bool pressed)
    {
        if (!allowInteraction || !UCivGameUI.instance.AllowUserTouch())
        {
            return;
        }
        if (pressed)
        {
            currentTile = this;
        }
        UCivGameUI.instance.longPressCircle.GetComponent<UILongPressMove>().OnPress(pressed, this);
    }

    void OnDrag(Vector2 delta)
    {
        if (!allowInteraction)
        {
            return;
        }
        UCivGameUI.instance.longPressCircle.GetComponent<UILongPressMove>().OnDrag(delta);
        UCivGame.instance.camCtrl.Drag(delta);
    }
}
