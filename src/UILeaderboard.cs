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

    /// <summary>One row of a leaderboard answer, or the player's own rank (turns for tournaments, count for challenges).</summary>
    public class Entry
    {
        public int rank;
        public string player_id;
        public int score;
        public int turns;
        public int count;
    }

    /// <summary>A leaderboard answer: the rows asked for and how many there are in all.</summary>
    public class Page
    {
        public int total;
        public Entry[] entries;
    }
}
