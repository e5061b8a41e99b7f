/*
 * Static helpers over Unity that keep no state, so they can be called in any order. Logging goes
 * straight to Debug. Prefabs are loaded from Resources and optionally instantiated. Hierarchy
 * helpers search, name, reparent and reset transforms. Destruction picks Destroy or
 * DestroyImmediate by play mode, and the remaining helpers fill 2D arrays, move native pointers
 * and detect joysticks.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>Toolkit helpers: logging, resources, hierarchy.</summary>
public static class Tk
{
    public static void Log(string msg)
    {
        Debug.Log(msg);
    }

    public static void LogWarning(string msg)
    {
        Debug.LogWarning(msg);
    }

    public static void LogWarning(string msg, Object context)
    {
        Debug.LogWarning(msg, context);
    }

    public static void LogError(string msg)
    {
        Debug.LogError(msg);
    }

    /// <summary>
    /// Only logs an error; execution continues after a failed assertion.
    /// </summary>
    public static void Assert(bool condition, string msg)
    {
        if (!condition)
        {
            Debug.LogError("Assert failed: " + msg);
        }
    }

    public static GameObject LoadPrefab(string path)
    {
        return Resources.Load(path) as GameObject;
    }

    /// <summary>
    /// Returns a new instance of the prefab, or null when nothing loadable as a GameObject is at
    /// path.
    /// </summary>
    public static GameObject LoadGameObject(string path)
    {
        GameObject prefab = LoadPrefab(path);
        return prefab ? Object.Instantiate(prefab) as GameObject : null;
    }

    /// <summary>
    /// Depth-first search that never matches root itself: each child is tested, then its own
    /// subtree, before later siblings. With root children A (holding X named "n") and B named "n",
    /// the result is X. A null root gives null.
    /// </summary>
    public static GameObject FindChild(GameObject root, string name)
    {
        if (!root)
        {
            return null;
        }
        Transform t = root.transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            GameObject child = t.GetChild(i).gameObject;
            GameObject found = child.name == name ? child : FindChild(child, name);
            if (found)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Walks up through the parents, prefixing each name, so C under B under root A gives "A/B/C";
    /// a null or destroyed object gives the text "null".
    /// </summary>
    public static string Fullname(GameObject go)
    {
        if (!go)
        {
            return "null";
        }
        string name = go.name;
        for (Transform t = go.transform.parent; t; t = t.parent)
        {
            name = t.name + "/" + name;
        }
        return name;
    }

    public static T GetOrAddComponent<T>(GameObject go) where T : Component
    {
        T c = go.GetComponent<T>();
        return c ? c : go.AddComponent<T>();
    }

    /// <summary>
    /// Assigning parent keeps world placement, so the saved local position, rotation and scale are
    /// written back: the child keeps its local values and moves with its new parent. A null parent
    /// puts it at the scene root.
    /// </summary>
    public static void SetParent(GameObject child, GameObject parent)
    {
        Transform t = child.transform;
        Vector3 pos = t.localPosition;
        Quaternion rot = t.localRotation;
        Vector3 scale = t.localScale;
        t.parent = parent ? parent.transform : null;
        t.localPosition = pos;
        t.localRotation = rot;
        t.localScale = scale;
    }

    public static void ResetLocalTransform(Transform t)
    {
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }

    public static void SetLocalPos(Transform t, Vector3 pos)
    {
        t.localPosition = pos;
    }

    /// <summary>
    /// Destroy may only be used in play mode; outside it, such as in editor code, DestroyImmediate
    /// removes the object at once.
    /// </summary>
    public static void ObjectDestroy(Object obj)
    {
        if (Application.isPlaying)
        {
            Object.Destroy(obj);
        }
        else
        {
            Object.DestroyImmediate(obj);
        }
    }

    /// <summary>
    /// Writes value into every cell of both dimensions; an array with an empty dimension is left as
    /// it is.
    /// </summary>
    public static void SetArrayElement<T>(T[,] array, T value)
    {
        for (int i = 0; i < array.GetLength(0); ++i)
        {
            for (int j = 0; j < array.GetLength(1); ++j)
            {
                array[i, j] = value;
            }
        }
    }

    /// <summary>
    /// Moves ptr in place by bytes; a negative count moves it back.
    /// </summary>
    public static void AddPtr(ref IntPtr ptr, int bytes)
    {
        ptr = IntPtr.Add(ptr, bytes);
    }

    /// <summary>
    /// Empty entries in the joystick list are skipped; true as soon as one name is non-empty.
    /// </summary>
    public static bool GameControllerSupported()
    {
        foreach (string name in Input.GetJoystickNames())
        {
            if (!string.IsNullOrEmpty(name))
            {
                return true;
            }
        }
        return false;
    }
}
