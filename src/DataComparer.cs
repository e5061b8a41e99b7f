/// <summary>
/// Orders two event results; a positive value means A is the better one. Score decides first.
/// </summary>
public static class DataComparer
{
    /// <summary>On equal scores more stars (or more challenges done) is better.</summary>
    public static int ChallengeDataCompare(int scoreA, int starA, int scoreB, int starB)
    {
        return scoreA != scoreB ? scoreA.CompareTo(scoreB) : starA.CompareTo(starB);
    }

    /// <summary>On equal scores fewer turns is better.</summary>
    public static int TournamentDataCompare(int scoreA, int turnsA, int scoreB, int turnsB)
    {
        return scoreA != scoreB ? scoreA.CompareTo(scoreB) : turnsB.CompareTo(turnsA);
    }
}
