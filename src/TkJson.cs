using System;
using LitJson;

public static class TkJson
{
    public static string Encode(object obj)
    {
        return JsonMapper.ToJson(obj);
    }

    /// <summary>False, with obj default, when json is null or cannot be read as T.</summary>
    public static bool Decode<T>(out T obj, string json)
    {
        obj = default(T);
        if (string.IsNullOrEmpty(json))
        {
            return false;
        }
        try
        {
            obj = JsonMapper.ToObject<T>(json);
        }
        catch (Exception e)
        {
            Tk.LogWarning("TkJson.Decode<" + typeof(T).Name + "> failed: " + e.Message);
            return false;
        }
        return obj != null;
    }
}
