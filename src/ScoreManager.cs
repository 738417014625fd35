/*
 * Exposes player statistics as static properties that read and write PlayerPrefs directly, one key
 * per property, so the values persist between sessions without any instance. Each getter returns a
 * default when its key has never been written. Each setter stores whatever it is given, and
 * nothing here compares a last value with its best, so callers must do that before assigning a
 * best. The social manager reads the best tail length, survive time and kill count from here when
 * it reports to leaderboards.
 */
using UnityEngine;

public class ScoreManager  {
    
    #region global scores
    public static int LastScore {
        get { return PlayerPrefs.GetInt("LastScore", 0); }
        set { PlayerPrefs.SetInt("LastScore", value); }
    }

    public static int BestScore {
        get { return PlayerPrefs.GetInt("BestScore", 0); }
        set { PlayerPrefs.SetInt("BestScore", value); }
    }
    
    public static int LastTailLength
    {
        get { return PlayerPrefs.GetInt("LastTailLength", 0); }
        set { PlayerPrefs.SetInt("LastTailLength", value); }
    }

    public static int BestTailLength
    {
        get { return PlayerPrefs.GetInt("BestTailLength", 0); }
        set { PlayerPrefs.SetInt("BestTailLength", value); }
    }

    public static int LastKill
    {
        get { return PlayerPrefs.GetInt("LastKill", 0); }
        set { PlayerPrefs.SetInt("LastKill", value); }
    }

    public static int BestKill
    {
        get { return PlayerPrefs.GetInt("BestKill", 0); }
        set { PlayerPrefs.SetInt("BestKill", value); }
    }
    
    public static int TotalKillCount {
        get { return PlayerPrefs.GetInt("TotalKillCount", 0); }
        set { PlayerPrefs.SetInt("TotalKillCount", value); }
    }

    /// <summary>
    /// Ranks default to 1000 rather than 0 when nothing has been stored yet.
    /// </summary>
    public static int LastRank
    {
        get { return PlayerPrefs.GetInt("LastRank", 1000); }
        set { PlayerPrefs.SetInt("LastRank", value); }
    }

    public static int BestRank
    {
        get { return PlayerPrefs.GetInt("BestRank", 1000); }
        set { PlayerPrefs.SetInt("BestRank", value); }
    }

    /// <summary>
    /// Survive times are stored as floats, unlike the other statistics, and the leaderboard report
    /// truncates the best one to an int.
    /// </summary>
    public static float LastSurviveTime
    {
        get { return PlayerPrefs.GetFloat("LastSurviveTime", 0); }
        set { PlayerPrefs.SetFloat("LastSurviveTime", value); }
    }

    public static float BestSurviveTime
    {
        get { return PlayerPrefs.GetFloat("BestSurviveTime", 0); }
        set { PlayerPrefs.SetFloat("BestSurviveTime", value); }
    }
#endregion
}
