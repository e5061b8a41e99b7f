using UnityEngine;

public static class Language
{
    static Font sFont;

    /// <summary>Puts the font of the language (Resources Fonts/&lt;UCivLanguage&gt;, else UCivGame.defaultFont) on every label.</summary>
    public static void ReplaceGameFont(int language)
    {
        Font font = Resources.Load("Fonts/" + (UCivLanguage)language, typeof(Font)) as Font;
        if (!font && UCivGame.instance)
        {
            font = UCivGame.instance.defaultFont;
        }
        if (!font)
        {
            return;
        }
        sFont = font;
        foreach (UILabel label in Resources.FindObjectsOfTypeAll(typeof(UILabel)))
        {
            label.trueTypeFont = font;
        }
    }

    /// <summary>Puts the language's font on the labels of an object loaded after the language was set.</summary>
    public static void ApplyGameFont(GameObject go)
    {
        if (!sFont)
        {
            return;
        }
        foreach (UILabel label in go.GetComponentsInChildren<UILabel>(true))
        {
            label.trueTypeFont = sFont;
        }
    }
}
