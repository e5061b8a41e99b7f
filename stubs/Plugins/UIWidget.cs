// Stand-in for NGUI's UIWidget, UISprite, UITexture and UIAtlas (NGUI, not available here): widgets keep their values.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    protected bool mChanged = true;

    public Color color { get { return mColor; } set { mColor = value; MarkAsChanged(); } }
    public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
    public int depth { get { return mDepth; } set { mDepth = value; MarkAsChanged(); } }
    public virtual int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); MarkAsChanged(); } }
    public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); MarkAsChanged(); } }

    public virtual void MarkAsChanged() { mChanged = true; }

    public virtual void MakePixelPerfect()
    {
        Transform t = transform;
        Vector3 p = t.localPosition;
        t.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
        Vector3 s = t.localScale;
        t.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
    }
}

public class UISprite : UIWidget
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;
    [SerializeField] float mFillAmount = 1f;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; MarkAsChanged(); } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; MarkAsChanged(); } }
    /// <summary>
    /// NGUI's sprite uses this only when its type is Filled. This stub has no sprite type.
    /// </summary>
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); MarkAsChanged(); } }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;

    /// <summary>
    /// This property is write-only here. NGUI's UITexture can also be read, and then falls back to
    /// its material's texture.
    /// </summary>
    public Texture mainTexture { set { mTexture = value; MarkAsChanged(); } }
}

/// <summary>Sprite atlas asset (a name only).</summary>
public class UIAtlas : ScriptableObject { }
