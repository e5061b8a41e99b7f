using UnityEngine;

/// <summary>Objects a view lets the gamepad move focus over, with the keys that move and act.</summary>
public class NavigationList
{
    public delegate void ActionKeyDelegate(EVirtualKey key, GameObject go);

    public EVirtualKey[] navVertJoyKey;
    public EVirtualKey[] navHoriJoyKey;
    public EVirtualKey[] actionKeys;
    public GameObject[] objects;
    public int focusIndex;
    public ActionKeyDelegate onActionKeyPressed;
}
