// Stand-in for NGUI's UIGrid, UIInput, UIImageButton and UICheckbox (NGUI, not available here).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool sorted = false;
    public bool hideInactive = true;
    bool mReposition;

    /// <summary>Lays the children out again on the next Update.</summary>
    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    void Start() { Reposition(); enabled = false; }

    void Update()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    /// <summary>Places the (active) children in cells, maxPerLine to a row (or column), sorted by name if asked.</summary>
    public void Reposition()
    {
        mReposition = false;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        int x = 0, y = 0;
        foreach (Transform t in list)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    string mDefaultText = "";

    /// <summary>Text shown by the label while nothing has been typed.</summary>
    public string defaultText
    {
        get { return mDefaultText; }
        set { mDefaultText = value; if (label != null) label.text = value; }
    }
}

public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string disabledSprite;

    /// <summary>Enables the collider and shows the normal or the disabled sprite.</summary>
    public bool isEnabled
    {
        get { Collider col = GetComponent<Collider>(); return col != null && col.enabled; }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col == null) return;
            col.enabled = value;
            if (target != null) target.spriteName = value ? normalSprite : disabledSprite;
        }
    }
}

public class UICheckbox : MonoBehaviour
{
    public UISprite checkSprite;
    public Transform radioButtonRoot;
    [SerializeField] bool mChecked;

    /// <summary>Sets the state even if unchanged; a checked radio button unchecks the others under its root.</summary>
    public bool forceIsChecked
    {
        get { return mChecked; }
        set
        {
            mChecked = value;
            if (checkSprite != null) checkSprite.alpha = value ? 1f : 0f;
            if (!value || radioButtonRoot == null) return;
            foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
                if (cb != this && cb.mChecked) cb.forceIsChecked = false;
        }
    }
}
