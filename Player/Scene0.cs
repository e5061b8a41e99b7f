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
        // This machine's settings: the game server is the stand-in on 127.0.0.1 (stubs/Server).
        if (!PlayerPrefs.HasKey("IP Address"))
        {
            PlayerPrefs.SetString("IP Address", "127.0.0.1");
            PlayerPrefs.SetInt("isSafe", 0);
        }
        EngineHost.loadScene0 = Build;
        EngineHost.LoadScene0();
    }
}
