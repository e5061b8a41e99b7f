// Stand-in for NGUI's UILabel (NGUI, not available here): text, its fitting into the widget, and the UILabel_Effect hook.
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
    /// <summary>
    /// Only six-digit hex colour codes and [-] are recognised here, and they are skipped rather
    /// than applied. NGUI also parses [RRGGBBAA], [b], [i], [u], [s], [url] and more, and colours
    /// the glyphs with them.
    /// </summary>
    static readonly Regex mCode = new Regex(@"\G\[([0-9a-fA-F]{6}|-)\]");

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] Font mTrueTypeFont;
    string mProcessedText;
    bool mShouldBeProcessed = true;
    int mPrintSize;
    BetterList<Vector3> mVerts = new BetterList<Vector3>();
    BetterList<Vector2> mUvs = new BetterList<Vector2>();
    BetterList<Color32> mCols = new BetterList<Color32>();

    public string text
    {
        get { return mText; }
        set
        {
            if (value == null) value = "";
            if (mText == value) return;
            mText = value;
            MarkAsChanged();
        }
    }

    public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; MarkAsChanged(); } }

    /// <summary>The text as printed: wrapped to the widget and shrunk to fit.</summary>
    public string processedText { get { if (mShouldBeProcessed) ProcessText(); return mProcessedText; } }

    public override int width { get { if (mShouldBeProcessed) ProcessText(); return mWidth; } set { base.width = value; } }
    public override int height { get { if (mShouldBeProcessed) ProcessText(); return mHeight; } set { base.height = value; } }

    public override void MarkAsChanged() { mChanged = true; mShouldBeProcessed = true; }

    /// <summary>
    /// In this stub every character below U+2E80 is half the font size wide and every other one is
    /// the full size. NGUI measures each glyph from the font.
    /// </summary>
    static float Advance(char c, int size) { return c < 0x2E80 ? size * 0.5f : size; }

    string Wrap(string s, int size, out int lines)
    {
        StringBuilder sb = new StringBuilder();
        lines = 1;
        float x = 0f;
        int lineStart = 0, lastSpace = -1;
        for (int i = 0; i < s.Length; ++i)
        {
            Match m = mCode.Match(s, i);
            if (m.Success) { sb.Append(m.Value); i += m.Length - 1; continue; }
            char c = s[i];
            if (c == '\n') { sb.Append(c); ++lines; x = 0f; lineStart = sb.Length; lastSpace = -1; continue; }
            float w = Advance(c, size);
            if (x + w > mWidth && sb.Length > lineStart)
            {
                if (lastSpace > lineStart && c != ' ') sb[lastSpace] = '\n';
                else sb.Append('\n');
                lineStart = sb[sb.Length - 1] == '\n' ? sb.Length : lastSpace + 1;
                ++lines;
                x = Measure(sb.ToString(lineStart, sb.Length - lineStart), size);
                lastSpace = -1;
                if (c == ' ') continue;
            }
            if (c == ' ') lastSpace = sb.Length;
            sb.Append(c);
            x += w;
        }
        return sb.ToString();
    }

    static float Measure(string line, int size)
    {
        float x = 0f;
        for (int i = 0; i < line.Length; ++i)
        {
            Match m = mCode.Match(line, i);
            if (m.Success) { i += m.Length - 1; continue; }
            x += Advance(line[i], size);
        }
        return x;
    }

    void ProcessText()
    {
        mShouldBeProcessed = false;
        int lines;
        mPrintSize = mFontSize;
        mProcessedText = Wrap(mText ?? "", mPrintSize, out lines);
        // Text is always shrunk one point at a time until the lines fit the height. NGUI does this
        // only when its overflow is ShrinkContent.
        while (mPrintSize > 1 && lines * mPrintSize > mHeight)
            mProcessedText = Wrap(mText ?? "", --mPrintSize, out lines);
    }

    void LateUpdate()
    {
        if (!mChanged) return;
        mChanged = false;
        if (mShouldBeProcessed) ProcessText();
        mVerts.Clear(); mUvs.Clear(); mCols.Clear();
        string[] lines = mProcessedText.Split('\n');
        Color32 col = mColor;
        float top = lines.Length * mPrintSize * 0.5f;
        for (int l = 0; l < lines.Length; ++l)
        {
            float x = -Measure(lines[l], mPrintSize) * 0.5f, y = top - l * mPrintSize;
            for (int i = 0; i < lines[l].Length; ++i)
            {
                Match m = mCode.Match(lines[l], i);
                if (m.Success) { i += m.Length - 1; continue; }
                float a = Advance(lines[l][i], mPrintSize);
                if (lines[l][i] != ' ')
                {
                    mVerts.Add(new Vector3(x, y - mPrintSize, 0f)); mVerts.Add(new Vector3(x, y, 0f));
                    mVerts.Add(new Vector3(x + a, y, 0f)); mVerts.Add(new Vector3(x + a, y - mPrintSize, 0f));
                    for (int k = 0; k < 4; ++k) { mUvs.Add(Vector2.zero); mCols.Add(col); }
                }
                x += a;
            }
        }
        // The project's label effects (UILabel_Effect in its scripts) reshape the filled geometry.
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            if (mb == null || !mb.enabled) continue;
            for (System.Type t = mb.GetType(); t != null; t = t.BaseType)
            {
                if (t.Name != "UILabel_Effect") continue;
                mb.GetType().GetMethod("ApplyEffect").Invoke(mb, new object[] { 0, mVerts, mUvs, mCols });
                break;
            }
        }
    }
}
