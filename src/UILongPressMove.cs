/*
 * Turns presses on map tiles into short presses, timed holds or drags. A caller feeds OnPress and
 * OnDrag, and Update adds up pressedTime while the press lasts. Once the press passes clickTime,
 * Update calls OnShortPressExpired once and then drives a 0 to 1 progress value through
 * OnFillAmountChange over the window from clickTime to longPressTime. On release, the flags
 * isDragged, isHeld and isFill choose OnShortPressed, OnLongPressed or nothing, and ClearUI then
 * resets the meter and terrain UI. maxTouchBeforeNoTouch cancels the release action when more than
 * one touch was counted during the press.
 */
using UnityEngine;


public class UILongPressMove : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance. With the defaults, the meter runs for 0.5 - 0.2 =
    /// 0.3 seconds.
    /// </summary>
    public static float longPressTime = 0.5f;

    public static float clickTime = 0.2f;

    /// <summary>
    /// Holds the previous progress value. OnFillAmountChange is called before this is updated, so
    /// it can detect the one frame where progress crosses 0.5.
    /// </summary>
    private float fillAmount;
    /// <summary>
    /// Reset to 0 on each frame without a press, so every press times from zero.
    /// </summary>
    public float pressedTime;
    public GameObject bg;
    public GameObject background;

    int mHoldSoundChannel = -1;

    /// <summary>
    /// Set by OnDrag. Until release it stops meter progress and blocks both press actions.
    /// </summary>
    bool isDragged;

    bool isPressed;
    /// <summary>
    /// True once the press passed clickTime, so a release is no longer a short press.
    /// </summary>
    bool isHeld;
    /// <summary>
    /// True once progress reached 1. It stops further progress updates and is required for
    /// OnLongPressed.
    /// </summary>
    bool isFill;

    /// <summary>
    /// Set when a full hold opened the terrain panel or changed the selection. ClearUI only closes
    /// the panel and indicator when this is set.
    /// </summary>
    bool isShowTerrain;

    // Temp fix for the problem that NGUI doesn't notify isPressed = false if two fingers on screen.
    UCivTileInteraction m_tile = null;
    /// <summary>
    /// Counts touches seen during a press. It is reset only on a release that happens while exactly
    /// one touch is counted.
    /// </summary>
    int maxTouchBeforeNoTouch = 0;

    // The unit selected when the press began; a hold that selects a unit does not also order it.
    UCivUnit mUnitBeforeHold;

    void Start()
    {
        isDragged = false;
        isFill = false;
        isHeld = false;
        isShowTerrain = false;

        pressedTime = 0;
    }

    void Update()
    {
        if (isPressed)
        {
            pressedTime += Time.deltaTime;
        }
        else
        {
            pressedTime = 0;
        }

        // Progress freezes after a drag or after the meter fills. Because of this, the full-meter
        // branches in OnFillAmountChange run at most once per press.
        if (!isDragged && !isFill)
        {
            if (m_tile != null)
            {
                // The meter starts only after clickTime. A release before then counts as a short
                // press, because isHeld is still false.
                if (pressedTime > clickTime)
                {
                    if (!isHeld)
                    {
                        OnShortPressExpired();
                        isHeld = true;
                    }

                    bg.SetActive(true);
                    // Worked example with the defaults: pressedTime 0.35 gives timeDiff 0.15 and
                    // totalTime 0.3, so prgs is 0.5.
                    float timeDiff = pressedTime - clickTime;
                    float totalTime = longPressTime - clickTime;
                    float prgs = timeDiff / totalTime;

                    // This must run before fillAmount is stored, because the callee compares the
                    // new value against the old one.
                    OnFillAmountChange(prgs);
                    fillAmount = prgs;

                    // The last frame can overshoot, for example prgs 1.1, so the value is clamped
                    // to 1.
                    if (fillAmount >= 1)
                    {
                        fillAmount = 1;
                        isFill = true;
                    }
                }
            }

            // Outside SelectByHold, the bar shown just above is hidden again in the same frame, so
            // it only stays visible in that scheme.
            if (UCivGame.dbgControlSolution != UCivGame.EControlScheme.SelectByHold)
            {
                if (bg)
                {
                    bg.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// The release branch acts on the tile passed at release, while the hold branches act on m_tile
    /// from the press. A release after clickTime but before the meter fills does nothing.
    /// </summary>
    public void OnPress(bool pressed, UCivTileInteraction tile)
    {
        isPressed = pressed;
        if (pressed)
        {
            m_tile = tile;
            // OnLongPressed compares against this snapshot to tell whether the hold itself changed
            // the selection.
            mUnitBeforeHold = UCivGameUI.instance.selectedUnit;

            // The release test at 106 reads this value, so a second finger during the press
            // cancels the press action.
            TkMath.MaxIt(ref maxTouchBeforeNoTouch, UICamera.touchCount);
        }
        else
        {
            if (maxTouchBeforeNoTouch <= 1)
            {
                if (!isDragged)
                {
                    if (!isHeld)
                    {
                        OnShortPressed(tile);
                    }
                    else
                    {
                        if (isFill)
                        {
                            OnLongPressed(tile);
                        }
                    }
                }
            }

            // Runs on every release and before the flags are reset, because it reads
            // isShowTerrain.
            ClearUI();

            isDragged = false;
            isFill = false;
            isHeld = false;

            // With any other touch count, the recorded maximum carries over into the next press.
            if (UICamera.touchCount == 1)
            {
                maxTouchBeforeNoTouch = 0;
            }
        }
    }

    /// <summary>
    /// Called on release and on every drag event. It hides the bar, zeroes both fill values and
    /// hides the selection meter.
    /// </summary>
    void ClearUI()
    {
        bg.SetActive(false);
        fillAmount = 0;
        background.GetComponent<UISprite>().fillAmount = 0;

        UnitMoveHandler.ShowSelectionMeter(null, false, 0);

        // The terrain panel and point indicator are only released when this press set
        // isShowTerrain.
        if (isShowTerrain)
        {
            UCivGameUI.instance.terrainInfoPanel.GetComponent<UITerrainInfo>().showTime = 1.0f;
            UCivGameUI.instance.terrainInfoPanel.GetComponent<UITerrainInfo>().isPressed = false;

            UnitMoveHandler.ShowPointIndicator(null, false);

            isShowTerrain = false;
        }

        // When unit/city shows the combat range, the above code never calls
        // UnitMoveHandler.ShowSelectionMeter to clean the highlight, so the move path
        // of a unit would stay. So call ClearMovePathHighlight directly.
        if (UCivGame.dbgControlSolution == UCivGame.EControlScheme.SelectByHold)
            UCivTileInteraction.ClearMovePathHighlight();
    }

    /// <summary>
    /// Every drag event clears the meter. isDragged then cancels any action until the finger lifts.
    /// </summary>
    public void OnDrag(Vector2 vec)
    {
        isDragged = true;
        ClearUI();

        // Drag on the map means using the map and not anything else. Clean the sources of
        // all other UIs. Currently only target/source tile icons need to be cleaned.
        UCivUIGameView view = UCivGameUI.instance.viewGroup.GameView.GetView();
        view.OnDragMap();
    }

    /// <summary>
    /// The meter rate is 1 / (0.5 - 0.2), about 3.33 with the defaults, which is the inverse of the
    /// meter duration.
    /// </summary>
    void OnShortPressExpired()
    {
        if (UCivGame.dbgControlSolution != UCivGame.EControlScheme.SelectByIcon)
        {
            TkAudioSystem.PlayResource("Audio/Source/UI/LongPressHold");

            UnitMoveHandler.ShowSelectionMeter(m_tile, true, 1.0f / (longPressTime - clickTime));
        }
    }

    void OnFillAmountChange(float amount)
    {
        // Fires only on the frame progress crosses 0.5, for example going from 0.45 to 0.55.
        if (amount > 0.5f && fillAmount <= 0.5f)
        {
            if (UCivGame.dbgControlSolution == UCivGame.EControlScheme.SelectByHold)
            {
                if (UCivGameUI.instance.selectedUnit)
                    UCivGameUI.instance.selectedUnit.ShowMovePath(m_tile.tile.x, m_tile.tile.y);
            }
        }
        // At full progress, SelectByHold and SelectByBoth select the held tile, except in
        // CityCombat pick mode. If the selection changed, isShowTerrain is set, which skips the
        // terrain block below.
        if (amount >= 1.00f)
        {
            if (UCivGame.dbgControlSolution == UCivGame.EControlScheme.SelectByHold ||
                UCivGame.dbgControlSolution == UCivGame.EControlScheme.SelectByBoth)
            {
                if (UCivGameUI.instance.pickMode != UCivGameUI.PickTileMode.CityCombat)
                {
                    UCivUnit oldSelectedUnit = UCivGameUI.instance.selectedUnit;

                    UCivGameUI.instance.SelectTile(m_tile);

                    if (oldSelectedUnit != UCivGameUI.instance.selectedUnit)
                    {
                        isShowTerrain = true;
                    }

                    UnitMoveHandler.ShowSelectionMeter(null, false, 0);
                }
            }
        }
        if (amount >= 1.00f)
        {
            // Opens terrain info only when no selection change happened and the tile is not
            // Unexplored.
            if (!isShowTerrain && m_tile.tile.fogOfWar != UCivTile.EFogOfWarType.Unexplored)
            {
                UCivGameUI.instance.control.GetTileResInfo(m_tile.tile.x, m_tile.tile.y);
                UCivGameUI.instance.currentTerrain = m_tile;
                UCivGameUI.instance.terrainInfoPanel.GetComponent<UITerrainInfo>().Open();
                UCivGameUI.instance.terrainInfoPanel.GetComponent<UITerrainInfo>().isPressed = true;

                UI.SetLabelText(
                    UCivGameUI.instance.terrainInfoPanel.GetComponent<UITerrainInfo>().terrainLabel,
                    UCivGame.LocalizeTextParamInt("@TERRAIN", (int)m_tile.tile.mapType));
                NGUITools.SetActive(UCivGameUI.instance.unitListPanel.GetComponent<UnitListGrid>().currentUnitPanel, false);

                UCivGameUI.instance.terrainInfoPanel.GetComponent<UITerrainInfo>().UpdateInfo(m_tile);

                UnitMoveHandler.ShowPointIndicator(m_tile, true);

                // Marks the panel as opened, so ClearUI closes it on release.
                isShowTerrain = true;
                UnitMoveHandler.ShowSelectionMeter(null, false, 0);
            }
        }
    }

    void OnLongPressed(UCivTileInteraction tile)
    {
        UCivUnit unit = UCivGameUI.instance.selectedUnit;
        // In SelectByHold a full hold always moves. In other schemes it moves only when the
        // selected unit is the one selected at press start and it stands on the held tile.
        if (UCivGame.dbgControlSolution == UCivGame.EControlScheme.SelectByHold || (unit && unit == mUnitBeforeHold && unit.pos.x == tile.tile.x && unit.pos.y == tile.tile.y))
        {
            UCivGameUI.instance.MoveUnit(tile);
        }
    }

    void OnShortPressed(UCivTileInteraction tile)
    {
        // The combat UI is hidden unless this tile is the kCombatDest1 tile.
        if (tile.movePathState != UCivTileInteraction.EMovePathState.kCombatDest1)
        {
            UCivGameUI.instance.ShowCombatUI(false, true, tile);
        }
        UCivGameUI.instance.ShowSelectMove(tile, null, 1);

        UCivUnit oldSelectedUnit = UCivGameUI.instance.selectedUnit;

        UCivGameUI.instance.terrainIconCenterTile = tile;

        if (UCivGameUI.instance.pickMode != UCivGameUI.PickTileMode.CityCombat)
        {
            // Tapping the selected unit's own tile toggles unitInfoOn. Turning it on reselects
            // that unit and turns off auto-dismiss.
            if (UCivGameUI.instance.selectedUnit != null && UCivGameUI.instance.selectedUnit.pos.x == tile.tile.x && UCivGameUI.instance.selectedUnit.pos.y == tile.tile.y)
            {
                UCivGameUI.instance.unitInfoOn = !UCivGameUI.instance.unitInfoOn;

                if (UCivGameUI.instance.unitInfoOn)
                {
                    UCivGameUI.instance.SelectUnitWithIndex(oldSelectedUnit.attributes.index);
                    UCivGameUI.instance.autoDismissUnitInfo = false;
                }
            }
            else
            {
                UCivGameUI.instance.unitInfoOn = false;
            }

            // A tap on the selected unit's tile does nothing more. With no selection, or in
            // SelectByHold, the tile is selected. Otherwise this is a two-tap move: the first tap
            // marks the target and shows the path, and a second tap on the same tile moves.
            if (oldSelectedUnit && (oldSelectedUnit.pos.x == tile.tile.x && oldSelectedUnit.pos.y == tile.tile.y))
            {
                // Do nothing.
            }
            else if (!oldSelectedUnit || UCivGame.dbgControlSolution == UCivGame.EControlScheme.SelectByHold)
            {
                UCivGameUI.instance.SelectTile(tile);
            }
            else
            {
                // build unit combat source/destination.
                if (UCivGame.dbgControlSolution != UCivGame.EControlScheme.SelectByHold)
                {
                    int layer;
                    UCivUnit unit = tile.GetActiveUnit(out layer);
                    if (unit && unit.attributes.who == 0)
                    {
                        // Get info!
                        UCivGameUI.instance.ShowSelectMove(tile, unit, layer);
                    }
                }

                if (tile.isMoveTarget)
                {
                    UCivGameUI.instance.MoveUnit(tile);
                }
                else
                {
                    UCivGameUI.instance.moveTargetTile = tile;

                    oldSelectedUnit.ShowMovePath(tile.tile.x, tile.tile.y);

                    tile.isMoveTarget = true;

                    // Audio.
                    TkAudioSystem.PlayResource("Audio/Source/UI/TapDestination");
                }
            }
        }
        else if (UCivGameUI.instance.pickMode == UCivGameUI.PickTileMode.CityCombat)
        {
            // CityCombat uses the same two-tap pattern. The first tap marks the target and the
            // second calls UnitCityCombat.
            if (tile.isMoveTarget)
            {
                UCivGameUI.instance.UnitCityCombat(tile);
            }
            else
            {
                UCivGameUI.instance.moveTargetTile = tile;
                oldSelectedUnit.ShowCityCombatTarget(tile.tile.x, tile.tile.y);

                tile.isMoveTarget = true;

                // Audio.
                TkAudioSystem.PlayResource("Audio/Source/UI/TapDestination");
            }
        }
    }
}
