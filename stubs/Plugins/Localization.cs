// Stand-in for NGUI's Localization (NGUI, not available here): texts by key from Resources/Localization/<language>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class Localization
{
    static Localization mInstance;
    string mLanguage;
    Dictionary<string, string> mDictionary;

    public static Localization instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new Localization();
                mInstance.mLanguage = Application.systemLanguage.ToString();
                mInstance.mDictionary = Load(mInstance.mLanguage);
            }
            return mInstance;
        }
    }

    /// <summary>Loads that language's file and tells the UI (OnLocalize) to refresh.</summary>
    public string currentLanguage
    {
        get { return mLanguage; }
        set
        {
            if (mLanguage == value) return;
            mLanguage = value;
            mDictionary = Load(value);
            UIRoot.Broadcast("OnLocalize", this);
        }
    }

    /// <summary>The text for key, or the key itself when the language has none.</summary>
    public string Get(string key)
    {
        string text;
        return key != null && mDictionary.TryGetValue(key, out text) ? text : key;
    }

    static Dictionary<string, string> Load(string language)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", language + ".json");
        if (!File.Exists(path))
        {
            Debug.LogWarning("Localization: no " + path);
            return new Dictionary<string, string>();
        }
        return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
    }
}
