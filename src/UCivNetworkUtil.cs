/*
 * Runs HTTP GET and JSON POST requests with Unity's WWW and delivers the response to a callback.
 * Each GetResponse only builds a coroutine; the caller must start it, for example with
 * StartCoroutine on instance. The coroutine yields until the request finishes, logs any error,
 * then calls the callback exactly once with the text or bytes, or with null on failure. The
 * generic overloads fold their extra arguments into a closure and reuse the string POST path.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// HTTP requests for UCivNetwork through WWW; each GetResponse is a coroutine that hands the body
/// (text or bytes) to its callback, or null when the request failed.
/// </summary>
public class UCivNetworkUtil : MonoBehaviour
{
    static UCivNetworkUtil _instance;

    /// <summary>Made on first use on its own object, which survives scene reloads.</summary>
    public static UCivNetworkUtil instance
    {
        get
        {
            // Unity's overloaded bool test treats a destroyed component as missing, so a new
            // object is made in that case too.
            if (!_instance)
            {
                GameObject go = new GameObject("UCivNetworkUtil");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<UCivNetworkUtil>();
            }
            return _instance;
        }
    }

    static WWW Post(string url, string jsonBody)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/json";
        // A null body is sent as an empty one; giving WWW a body makes the request a POST.
        return new WWW(url, Encoding.UTF8.GetBytes(jsonBody ?? string.Empty), headers);
    }

    static bool Succeeded(WWW www, string url)
    {
        // Success means only that WWW reported no error string; the body itself is not checked.
        if (string.IsNullOrEmpty(www.error))
        {
            return true;
        }
        Tk.Log("Request failed: " + url + " (" + www.error + ")");
        return false;
    }

    public IEnumerator GetResponse(string url, Action<string> cb)
    {
        WWW www = new WWW(url);
        yield return www;
        cb(Succeeded(www, url) ? www.text : null);
    }

    public IEnumerator GetResponse(string url, Action<byte[]> cb)
    {
        WWW www = new WWW(url);
        yield return www;
        cb(Succeeded(www, url) ? www.bytes : null);
    }

    public IEnumerator GetResponse(string url, string jsonBody, Action<string> cb)
    {
        WWW www = Post(url, jsonBody);
        yield return www;
        cb(Succeeded(www, url) ? www.text : null);
    }

    public IEnumerator GetResponse<T>(string url, string jsonBody, Action<string, T> cb, T arg)
    {
        // The extra argument is captured now and passed unchanged to the callback with the
        // response text.
        return GetResponse(url, jsonBody, (string text) => cb(text, arg));
    }

    public IEnumerator GetResponse<T1, T2>(string url, string jsonBody, Action<string, T1, T2> cb, T1 arg1, T2 arg2)
    {
        return GetResponse(url, jsonBody, (string text) => cb(text, arg1, arg2));
    }
}
