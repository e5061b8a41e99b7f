/*
 * Picks a child clip by a named case of a TkSwitch and returns that child's resolved single clip.
 * In editor preview the case is taken by index from Switch.cases. Otherwise a handler on the
 * source's eventHelper is asked first, then the global TkAudioSystem.onSwitch. The case name is
 * then looked up as a child object through Tk.FindChild. Each failure logs a warning and returns
 * null.
 */
using UnityEngine;
using System;

[AddComponentMenu("TkAudio/TkAudio Switch Clip")]
public class TkAudioSwitchClip : TkIAudioClip
{
    public TkSwitch Switch;

    [HideInInspector]

    public int previewCaseInEditor;

    public override TkAudioSingleClip GetSingleClip(bool previewInEditor)
    {
        if (Switch == null)
        {
            Debug.LogWarning("Switch is null in TkAudioSwitchClip " + name);
            return null;
        }
        if (Switch.cases == null)
        {
            Debug.LogWarning("Switch.cases is null in TkAudioSwitchClip " + name);
            return null;
        }
        String CaseName = null;
        var src = GetComponent<TkAudioSource>();
        if (!src)
        {
            Debug.LogWarning("TkAudioSource is missing in TkAudioSwitchClip " + name);
            return null;
        }
        if (previewInEditor)
        {
            // The index must lie within Switch.cases: with cases Grass and Stone, 1 previews Stone
            // and 2 is rejected.
            if (previewCaseInEditor < 0 || previewCaseInEditor >= Switch.cases.Length)
            {
                Debug.LogWarning("invalid previewCaseInEditor in TkAudioSwitchClip " + src.GetFullname());
                return null;
            }
            CaseName = Switch.cases[previewCaseInEditor];
        }
        else
        {
            if (src.eventHelper && src.eventHelper.onSwitch != null)
                CaseName = src.eventHelper.onSwitch(this, Switch.name);

            // The global handler is asked only when the source has no handler or its handler
            // returns null or an empty name.
            if (String.IsNullOrEmpty(CaseName) && TkAudioSystem.onSwitch != null)
                CaseName = TkAudioSystem.onSwitch(this, Switch.name);
        }
        if (String.IsNullOrEmpty(CaseName))
        {
            Debug.LogWarning("TkAudioSwitch is not solved [" + src.GetFullname() + "] GameObject " + Tk.Fullname(gameObject));
            return null;
        }
        var caseObject = Tk.FindChild(gameObject, CaseName);
        if (caseObject == null)
        {
            Debug.LogWarning("TkAudioSwitch doesn't have [" + CaseName + "] in [" + src.GetFullname() + "] GameObject " + Tk.Fullname(gameObject));
            return null;
        }
        var c = caseObject.GetComponent<TkIAudioClip>();
        if (!c)
        {
            Debug.LogWarning("TkIAudioClip Component is missing in " + caseObject.name);
            return null;
        }
        return c.GetSingleClip(previewInEditor);
    }

}
