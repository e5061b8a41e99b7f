using System;

public static class TkString
{
    /// <summary>The part of s before its last suffix, or null when s has no suffix.</summary>
    public static string GetFromSuffix(string s, string suffix, bool ignoreCase)
    {
        if (s == null)
        {
            return null;
        }
        int i = s.LastIndexOf(suffix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        return i < 0 ? null : s.Substring(0, i);
    }
}
