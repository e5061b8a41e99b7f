// The engine's part of scene 0 (Unity would load it from the scene file): its root objects, made from their prefab data.
using UnityEngine;

public static class Scene0
{
    static readonly string[] roots = { "UI Root", "UnitTestManager", "UCivGame" };

    public static void Build()
    {
        foreach (string name in roots)
        {
            GameObject go = (GameObject)Object.Instantiate(Resources.Load("Scene/" + name));
            go.name = name;
        }
    }

    /// <summary>Starts the player on scene 0, as the device does on launch.</summary>
    public static void Start()
    {
        EngineHost.Reset();
        EngineHost.loadScene0 = Build;
        EngineHost.LoadScene0();
    }
}
