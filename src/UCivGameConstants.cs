public static class UCivGameConstants
{
    /// <summary>UCivType (including Infinity and Infinity_Team) to its avatar set, below UCivCivType.COUNT.</summary>
    public static int[] civMap =
    {
        0, 1, 2, 3, 4, 5, 0, 1, 2, 3, 4, 5, 0, 1, 2, 3, 4, 5, 0, 1, 2, 3,
        0, 0, 0,
    };
}
