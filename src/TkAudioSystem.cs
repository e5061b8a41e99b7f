/*
 * Singleton that owns the master bus and the hidden group under which playback instances are
 * parented. It is kept across scene loads and not saved in the editor. Each LateUpdate measures
 * elapsed dsp time and passes it to the master bus. Static helpers play sources from resources and
 * stop, mute or find buses by name below the master bus. Solo counting scans the buses under the
 * master.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class TkAudioSystem : MonoBehaviour
{
    const String GameObjectName = "TkAudioSystem";
    const String PlaybackInstanceGroupName = "__PlaybackInstnaceGroup__";
    /// <summary>
    /// Lazy: the first read, including one from a static helper or a playback instance's Awake, may
    /// create the system object, which is renamed so later Find calls match it.
    /// </summary>
    static public TkAudioSystem instance
    {
        get
        {
            if (!_instance)
            {
                GameObject go = GameObject.Find(GameObjectName);
                if (!go)
                {
                    go = Tk.LoadGameObject("Audio/TkAudioSystem");
                }
                if (!go)
                {
                    go = new GameObject();
                }
                go.name = GameObjectName;
                _instance = Tk.GetOrAddComponent<TkAudioSystem>(go);
            }
            return _instance;
        }
    }
    /// <summary>
    /// Reads only the cached field, so it never creates the system.
    /// </summary>
    public static bool hasInstance
    {
        get
        {
            return _instance != null;
        }
    }


    public static TkSwitch.SolveDelegate onSwitch;


    [NonSerialized]
    public int soloCount = 0;

    [NonSerialized]
    public double lastUpdate;

    [NonSerialized]
    public double currentTime;

    #region nonserialized members
    static TkAudioSystem _instance;

    TkAudioBus _masterBus;
    /// <summary>
    /// Finds a child named MasterBus or creates one under the system, then adds TkAudioBus if
    /// missing.
    /// </summary>
    public TkAudioBus masterBus
    {
        get
        {
            if (!_masterBus)
            {
                GameObject go = Tk.FindChild(gameObject, "MasterBus");
                if (!go)
                {
                    go = new GameObject("MasterBus");
                    go.transform.parent = transform;
                }
                _masterBus = Tk.GetOrAddComponent<TkAudioBus>(go);
            }
            return _masterBus;
        }
    }

    #endregion

    #region life cycle

    void Awake()
    {
        // Caching here lets an object already in the scene become the singleton. The dsp clock
        // baseline makes the first update's delta near zero instead of the whole time since the
        // clock started.
        _instance = this;
        int bufLn;
        int numBuf;
        AudioSettings.GetDSPBufferSize(out bufLn, out numBuf);
        Debug.Log("TkAudioSystem.Awake() SampleRate=" + AudioSettings.outputSampleRate 
            + " Buffer=" + bufLn + "x" + numBuf);
        DontDestroyOnLoad(gameObject);
        gameObject.hideFlags =
            HideFlags.DontSaveInEditor
            ;
        currentTime = AudioSettings.dspTime;
        lastUpdate = currentTime;
    }
    public static void Log(String msg)
    {
    }

    void OnEnable()
    {
        // Enabling the system, and enabling it again, cuts any registered playback without a fade.
        StopAll(false);
    }
    void OnDisable()
    {
    }

    #endregion

    #region Singleton-Managed
    GameObject _PlaybackInstanceGroup;
    /// <summary>
    /// The group is marked DontSaveInEditor and kept across scene loads whenever it is resolved, so
    /// the instances parented under it persist too.
    /// </summary>
    public GameObject PlaybackInstanceGroup
    {
        get
        {
            if (!_PlaybackInstanceGroup)
            {
                GameObject go = Tk.FindChild(gameObject, PlaybackInstanceGroupName);
                if (!go)
                {
                    go = new GameObject(PlaybackInstanceGroupName);
                    go.transform.parent = transform;
                }
                go.hideFlags =
                    HideFlags.DontSaveInEditor
                    ;
                DontDestroyOnLoad(go);
                _PlaybackInstanceGroup = go;
            }
            return _PlaybackInstanceGroup;
        }
    }
    
    #endregion

    /// <summary>
    /// Plays the source on the loaded prefab itself, without placing a copy in the scene.
    /// </summary>
    public static TkAudioSource_PlaybackInstance PlayResource(String path)
    {
        GameObject prefab = Tk.LoadPrefab(path);
        if (!prefab)
        {
            return null;
        }
        TkAudioSource s = prefab.GetComponent<TkAudioSource>();
        if (!s)
        {
            return null;
        }
        return s.Play();
    }
    /// <summary>
    /// Loads the object, attaches it under obj through Tk.SetParent and plays it there. An object
    /// without a TkAudioSource is destroyed, and a null obj falls back to the prefab overload.
    /// </summary>
    public static TkAudioSource_PlaybackInstance PlayResource(GameObject obj, String path)
    {
        if (!obj)
        {
            Tk.LogWarning("PlayResource obj is null");
            return PlayResource(path);
        }
        GameObject instance = Tk.LoadGameObject(path);
        if (!instance)
        {
            return null;
        }
        TkAudioSource s = instance.GetComponent<TkAudioSource>();
        if (!s)
        {
            Destroy(instance);
            return null;
        }
        Tk.SetParent(instance, obj);
        return s.Play();
    }

    #region control system

    public static void StopAll(bool fade = true)
    {
        // Checks the field instead of the property, so stopping never creates the system.
        if (!_instance)
        {
            return;
        }
        instance.masterBus.StopAll(true, fade);
    }
    public static void StopBus(String busName, bool fade = true)
    {
        TkAudioBus b = FindBus(busName);
        if (!b)
        {
            return;
        }
        b.StopAll(true, fade);
    }

    public static void MuteBus(String busName, bool mute)
    {
        TkAudioBus b = FindBus(busName);
        if (!b)
        {
            return;
        }
        b.mute = mute;
    }

    public static TkAudioBus FindBus(String busName)
    {
        // Resolved below the master bus through the instance property, which can create the
        // system.
        GameObject go = Tk.FindChild(instance.masterBus.gameObject, busName);
        if (!go)
        {
            return null;
        }
        return go.GetComponent<TkAudioBus>();
    }
    #endregion

    void LateUpdate()
    {
        MyUpdate();
    }
    void MyUpdate()
    {
        lastUpdate = currentTime;
        currentTime = AudioSettings.dspTime;
        var deltaTime = currentTime - lastUpdate;
        // Uses the field, so updating never creates a master bus; deltaTime is the dsp time since
        // the previous LateUpdate, about 0.016 s at 60 frames per second.
        if (_masterBus != null)
        {
            _masterBus.MyUpdate(null, null,(float)deltaTime);
        }
    }

    #region Solo system



    public void UpdateSoloCount()
    {
        soloCount = 0;
        if (_masterBus == null)
        {
            return;
        }
        // The master bus is counted separately, and skipped below, since GetComponentsInChildren
        // includes it as well.
        if (_masterBus.solo)
        {
            soloCount++;
        }
        // Called without includeInactive, so buses on inactive objects are neither counted here
        // nor cleared in ClearSolo.
        TkAudioBus[] buses = _masterBus.GetComponentsInChildren<TkAudioBus>();
        foreach (TkAudioBus bus in buses)
        {
            if (bus.solo && bus != _masterBus)
            {
                soloCount++;
            }
        }
    }

    public void ClearSolo()
    {
        if (_masterBus == null)
        {
            return;
        }
        TkAudioBus[] buses = _masterBus.GetComponentsInChildren<TkAudioBus>();
        _masterBus.solo = false;
        foreach (TkAudioBus bus in buses)
        {
            bus.solo = false;
        }
    }
    #endregion
}
