/*
 * Maps a civ value to a team colour taken from a fixed table of eleven colours.
 */
using UnityEngine;

public static class UCiv
{
    static readonly Color[] colors =
    {
        new Color(0.8f, 0.1f, 0.1f), new Color(0.1f, 0.3f, 0.9f), new Color(0.1f, 0.7f, 0.2f),
        new Color(0.9f, 0.8f, 0.1f), new Color(0.6f, 0.2f, 0.8f), new Color(0.9f, 0.5f, 0.1f),
        new Color(0.1f, 0.8f, 0.8f), new Color(0.9f, 0.4f, 0.7f), new Color(0.5f, 0.3f, 0.1f),
        new Color(0.9f, 0.9f, 0.9f), new Color(0.2f, 0.2f, 0.2f),
    };

    /// <summary>Team colour of a civ; the special teams past COUNT are gray.</summary>
    public static Color civColor(UCivType civ)
    {
        // Valid values index the table modulo its length, so civ 11 would reuse colors[0];
        // negative values also fall to gray.
        return civ >= 0 && civ < UCivType.COUNT ? colors[(int)civ % colors.Length] : Color.gray;
    }
}
