/*
 * Objects spawned by animation events carry this component. CreateFromPrefab finds the prefab's
 * component, either by Resources path or as given, and Create instantiates it. Create records the
 * prefab, helper and event on the copy, parents and places it under the helper, and calls
 * OnAnimEvent. The base OnAnimEvent only schedules removal after lifetime, and subclasses override
 * the virtual method.
 */
using UnityEngine;

/// <summary>
/// An object spawned by an animation event: instantiated under the helper's object, placed by
/// positioning, and told OnAnimEvent at once.
/// </summary>
public class TkAnimEventAction : MonoBehaviour
{
    public Positioning positioning = new Positioning();
    [System.NonSerialized] public TkAnimEventAction prefab;
    [System.NonSerialized] public bool previewInEditor;
    [System.NonSerialized] public bool triggerFromAnim;
    [System.NonSerialized] public TkAnimEventHelper eventHelper;
    [System.NonSerialized] public TkAnimEvent animEvent;
    /// <summary>Seconds the effect of a plain action (such as an explosion) lasts before it goes; 0 keeps it.</summary>
    public float lifetime;

    /// <summary>
    /// Destroying gameObject with a delay removes the whole spawned object after lifetime seconds.
    /// </summary>
    public virtual bool OnAnimEvent()
    {
        if (lifetime > 0)
        {
            Destroy(gameObject, lifetime);
        }
        return true;
    }

    /// <summary>
    /// A missing prefab, or one without this component, gives null and a warning;
    /// fromTkAnimEventWindow becomes previewInEditor on the copy.
    /// </summary>
    public static TkAnimEventAction CreateFromPrefab(string path, TkAnimEventHelper helper, TkAnimEvent ae, bool fromTkAnimEventWindow)
    {
        GameObject go = Tk.LoadPrefab(path);
        TkAnimEventAction p = go ? go.GetComponent<TkAnimEventAction>() : null;
        if (!p)
        {
            Tk.LogWarning("No TkAnimEventAction at " + path);
            return null;
        }
        return Create(p, helper, ae, fromTkAnimEventWindow);
    }

    /// <summary>
    /// A null prefab gives null without a warning, and the copy is never marked as a preview.
    /// </summary>
    public static TkAnimEventAction CreateFromPrefab(TkAnimEventAction prefab, TkAnimEventHelper helper, TkAnimEvent ae)
    {
        return prefab ? Create(prefab, helper, ae, false) : null;
    }

    /// <summary>
    /// Flags and references are set before OnAnimEvent runs, so an override can read prefab,
    /// eventHelper and animEvent. Its return value is not used here.
    /// </summary>
    static TkAnimEventAction Create(TkAnimEventAction p, TkAnimEventHelper helper, TkAnimEvent ae, bool preview)
    {
        TkAnimEventAction a = Object.Instantiate(p) as TkAnimEventAction;
        a.prefab = p;
        a.previewInEditor = preview;
        a.triggerFromAnim = true;
        a.eventHelper = helper;
        a.animEvent = ae;
        if (helper)
        {
            Transform h = helper.transform, t = a.transform;
            t.parent = h;
            // When the prefab's space is not WorldSpace, its local position is treated as an
            // offset in the helper's space: local (0,1,0) under an unrotated, unscaled helper at
            // (5,0,0) lands at (5,1,0). With WorldSpace, the world position from Instantiate is
            // kept, because parenting preserves it.
            if (p.positioning.position != Positioning.Space.WorldSpace)
            {
                t.position = h.TransformPoint(p.transform.localPosition);
            }
            // Rotation works the same way: helper rotation first, then the prefab's local
            // rotation.
            if (p.positioning.rotation != Positioning.Space.WorldSpace)
            {
                t.rotation = h.rotation * p.transform.localRotation;
            }
        }
        a.OnAnimEvent();
        return a;
    }
}
