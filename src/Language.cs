using UnityEngine;

public static class Language
{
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
        foreach (UILabel label in Object.FindObjectsOfType(typeof(UILabel)))
        {
            label.trueTypeFont = font;
        }
    }
}
