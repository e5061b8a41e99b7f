using System.IO;
using UnityEngine;

/// <summary>
/// Header of a save slot as the load view shows it, read from the core's slot file
/// CivGame&lt;slot&gt;.txt (key=value lines). A slot without a file is empty (leaderName "", civ -1).
/// </summary>
public class UCivSaveData
{
    public const int slotCount = 10;

    public string saveTime = string.Empty;
    public string difficulty = string.Empty;
    public string age = string.Empty;
    public string leaderName = string.Empty;
    public string gameMode = string.Empty;
    public int civ = -1;

    public static UCivSaveData[] data;

    static UCivSaveData()
    {
        UpdateData();
    }

    /// <summary>Rereads the ten load-view slots from disk.</summary>
    public static void UpdateData()
    {
        UCivSaveData[] slots = new UCivSaveData[slotCount];
        for (int i = 0; i < slotCount; i++)
        {
            slots[i] = Read(Path.Combine(Application.persistentDataPath, "CivGame" + i + ".txt"));
        }
        data = slots;
    }

    static UCivSaveData Read(string path)
    {
        UCivSaveData d = new UCivSaveData();
        if (!File.Exists(path))
        {
            return d;
        }
        foreach (string line in File.ReadAllLines(path))
        {
            int eq = line.IndexOf('=');
            if (eq <= 0)
            {
                continue;
            }
            string value = line.Substring(eq + 1);
            switch (line.Substring(0, eq))
            {
                case "saveTime": d.saveTime = value; break;
                case "difficulty": d.difficulty = value; break;
                case "age": d.age = value; break;
                case "leaderName": d.leaderName = value; break;
                case "gameMode": d.gameMode = value; break;
                case "civ": if (!int.TryParse(value, out d.civ)) d.civ = -1; break;
            }
        }
        return d;
    }
}
