// Stand-in for NGUI's UIWidget, UISprite, UITexture and UIAtlas (NGUI, not available here): widgets keep their values.
using System.Collections.Generic;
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
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); MarkAsChanged(); } }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sd = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
        if (sd == null) return;
        mWidth = Mathf.Max(2, sd.width);
        mHeight = Mathf.Max(2, sd.height);
        MarkAsChanged();
    }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; MarkAsChanged(); } }
}

[System.Serializable]
public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}

/// <summary>Sprite atlas asset: a name and the sprites it lists.</summary>
public class UIAtlas : ScriptableObject
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string spriteName)
    {
        foreach (UISpriteData sd in spriteList) if (sd != null && sd.name == spriteName) return sd;
        return null;
    }
}
