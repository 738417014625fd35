/// <summary>
/// Holds the string identifiers of three leaderboards as constants, so every caller uses the same
/// spelling.
/// </summary>
public static class GPGSIds {
    public const string leaderboard_longest_snix = "LEADERBOARD_ID_LONGEST";
    public const string leaderboard_survival_time = "LEADERBOARD_ID_SURVIVAL_TIME";
    public const string leaderboard_kills = "LEADERBOARD_ID_KILLS";
}
