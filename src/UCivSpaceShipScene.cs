using System.Collections;
using UnityEngine;

/// <summary>
/// The space station on the map: shows the parts built so far (children "Part&lt;i&gt;" of the
/// prefab SpaceShip/SpaceShip) and plays the launch.
/// </summary>
public class UCivSpaceShipScene : MonoBehaviour
{
    public bool bLaunched;
    public int[] numPart = new int[0];
    public GameObject ship;
    public float launchTime = 4f;
    public float launchSpeed = 10f;

    bool mLaunching;

    /// <summary>Shows the station on tile (x,y) with part iPart added; iPart &lt; 0 launches it.</summary>
    public void OnShow(int iPart, int x, int y)
    {
        if (!ship)
        {
            ship = Tk.LoadGameObject("SpaceShip/SpaceShip");
        }
        UCivTileInteraction tile = UCivTileInteraction.GetTile(x, y);
        ship.transform.parent = tile ? tile.transform : null;
        ship.transform.position = new UCivTilePos(x, y).ToWorld();
        ship.SetActive(true);
        ShowParts();
        if (iPart >= 0)
        {
            Transform part = ship.transform.FindChild("Part" + iPart);
            if (part)
            {
                part.gameObject.SetActive(true);
            }
            UCivGame.instance.camCtrl.MoveToFocus(ship.transform.position);
        }
        else if (!mLaunching && !bLaunched)
        {
            StartCoroutine(CoLaunch());
        }
    }

    /// <summary>numPart: built count of each part; inProgress false hides the station.</summary>
    public void UpdateSSData(int[] numPart, bool inProgress)
    {
        this.numPart = numPart;
        if (ship)
        {
            ShowParts();
            if (!inProgress)
            {
                ship.SetActive(false);
            }
        }
    }

    void ShowParts()
    {
        for (int i = 0; i < numPart.Length; ++i)
        {
            Transform part = ship.transform.FindChild("Part" + i);
            if (part)
            {
                part.gameObject.SetActive(numPart[i] > 0);
            }
        }
    }

    IEnumerator CoLaunch()
    {
        mLaunching = true;
        CameraController cam = UCivGame.instance.camCtrl;
        cam.StartCameraAnimation(null, ship);
        for (float t = 0f; t < launchTime; t += Time.deltaTime)
        {
            ship.transform.position += Vector3.up * (launchSpeed * Time.deltaTime);
            yield return null;
        }
        cam.StopCameraAnimation();
        ship.SetActive(false);
        bLaunched = true;
        mLaunching = false;
    }
}
