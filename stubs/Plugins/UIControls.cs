// Stand-in for NGUI's UIGrid, UIInput, UIImageButton and UICheckbox (NGUI, not available here).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    bool mReposition;

    /// <summary>Lays the children out again on the next Update.</summary>
    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    void Start() { Reposition(); enabled = false; }

    void Update()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    /// <summary>Places the active children in one row (or column) of cells.</summary>
    public void Reposition()
    {
        mReposition = false;
        int x = 0;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, 0f, z) : new Vector3(0f, -cellHeight * x, z);
            ++x;
        }
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    /// <summary>Text shown while nothing has been typed.</summary>
    public string defaultText { get; set; } = "";
}

public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string disabledSprite;

    /// <summary>Enables the collider and shows the normal or the disabled sprite.</summary>
    public bool isEnabled
    {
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
    public Transform radioButtonRoot;
    [SerializeField] bool mChecked;

    /// <summary>Sets the state even if unchanged; a checked radio button unchecks the others under its root.</summary>
    public bool forceIsChecked
    {
        get { return mChecked; }
        set
        {
            mChecked = value;
            if (!value || radioButtonRoot == null) return;
            foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
                if (cb != this && cb.mChecked) cb.forceIsChecked = false;
        }
    }
}
