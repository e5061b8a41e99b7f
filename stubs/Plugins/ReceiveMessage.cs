// Stand-in for the Google Play / Facebook sign-in services (not available here): no one is ever
// signed in, the friend lists stay empty and every call reports "not signed in" through Debug.Log.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receiver of the platform social services: friends, achievements, Facebook and Google sign-in.
/// </summary>
public class ReceiveMessage
{
    public class Friend
    {
        public string playerID;
    }

    public static readonly ReceiveMessage instance = new ReceiveMessage();

    public static List<Friend> m_googleFriends = new List<Friend>();
    public static List<Friend> m_facebookFriends = new List<Friend>();

    void NotSignedIn(string what)
    {
        Debug.Log(what + ": not signed in");
    }

    public void UnlockAchievement(string achivID)
    {
        NotSignedIn("Unlock achievement " + achivID);
    }

    public void ShowFacebookAndroid()
    {
        NotSignedIn("Facebook");
    }

    public void OpenAchievement()
    {
        NotSignedIn("Google Play achievements");
    }

    public void GoogleLogin()
    {
        NotSignedIn("Google sign-in");
    }

    public void GoogleLogout()
    {
        NotSignedIn("Google sign-out");
    }
}
