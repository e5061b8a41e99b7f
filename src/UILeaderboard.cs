using UnityEngine;

/// <summary>
/// Leaderboard list of an online event.
/// </summary>
public class UILeaderboard : MonoBehaviour
{
    /// <summary>Which leaderboard list a server answer is for; passed through UCivNetwork's requests.</summary>
    public enum LeaderboardType
    {
        Brief,
        Full,
    }
}
