/*
 * Keeps the music and sound switches across scene loads and in a JSON file under the persistent
 * data path, plus run-only fields that are never written. Awake loads the file if it exists and
 * decodes. SaveToDisk writes only the two switches.
 */
using System.IO;
using UnityEngine;

/// <summary>Settings kept across scene reloads; the sound settings are saved to a file.</summary>
public class UCivPersistentData : MonoBehaviour
{
    class SavedData
    {
        public bool enableMusic = true;
        public bool enableSound = true;
    }

    public bool enableMusic = true;
    public bool enableSound = true;
    /// <summary>
    /// Starts at -1 and, like the next two fields, is neither serialized by Unity nor saved to the
    /// file.
    /// </summary>
    [System.NonSerialized] public int pendingLoadSlot = -1;
    [System.NonSerialized] public bool mEnterpriseAuthenticated;
    [System.NonSerialized] public string mEnterprisePassword;

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "UCivPersistentData.json"); }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        SavedData d;
        // If the file is missing or fails to decode, both switches keep their default true.
        if (File.Exists(FilePath) && TkJson.Decode(out d, File.ReadAllText(FilePath)))
        {
            enableMusic = d.enableMusic;
            enableSound = d.enableSound;
        }
    }

    public void SaveToDisk()
    {
        // Makes sure the folder exists before writing; writing replaces the whole file.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, TkJson.Encode(new SavedData { enableMusic = enableMusic, enableSound = enableSound }));
    }
}
