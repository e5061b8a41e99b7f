// Stand-in for the Playhaven and AdX tracking SDKs (services not reachable here): they only log what is requested.
using UnityEngine;

public static class Playhaven
{
    public static void OpenRequest() { Debug.Log("[Playhaven] open request (not sent)"); }
    public static void ContentRequest(string placement) { Debug.Log("[Playhaven] content request " + placement + " (not sent)"); }
}

public static class AdXTracking
{
    public static void reportAppOpen(string clientId, string appId, string urlScheme)
    {
        Debug.Log("[AdX] app open " + clientId + " " + appId + " " + urlScheme + " (not sent)");
    }

    public static void SendAdXEvent(string clientId, string eventName, string value, string currency)
    {
        Debug.Log("[AdX] event " + eventName + " " + value + " " + currency + " (not sent)");
    }
}
