/*
 * Static properties that read and write player progress and counters straight through Unity
 * PlayerPrefs, one key per property, so values last across sessions. Each getter falls back to its
 * own default. Most counters default to 0, ConsecutiveDailyPlay starts at 1 and LastDailyPlayDate
 * reads "None" until first set.
 */
using UnityEngine;

public class DataManager
{
    public static string LastDailyPlayDate
    {
        get => PlayerPrefs.GetString("LastDailyPlayDate", "None");
        set => PlayerPrefs.SetString("LastDailyPlayDate", value);
    }

    public static int ConsecutiveDailyPlay
    {
        get => PlayerPrefs.GetInt("ConsecutiveDailyPlay", 1);
        set => PlayerPrefs.SetInt("ConsecutiveDailyPlay", value);
    }

    public static int UnlockedSkinCount
    {
        get => PlayerPrefs.GetInt("UnlockedSkinCount", 0);
        set => PlayerPrefs.SetInt("UnlockedSkinCount", value);
    }

    public static int InterstitialAdCount
    {
        get => PlayerPrefs.GetInt("InterstitialAdCount", 0);
        set => PlayerPrefs.SetInt("InterstitialAdCount", value);
    }

    public static int RewardedAdCount
    {
        get => PlayerPrefs.GetInt("RewardedAdCount", 0);
        set => PlayerPrefs.SetInt("RewardedAdCount", value);
    }
        
    public static int TotalPlayCount
    {
        get => PlayerPrefs.GetInt("TotalPlayCount", 0);
        set => PlayerPrefs.SetInt("TotalPlayCount", value);
    }

    public static int TotalReviveCount
    {
        get => PlayerPrefs.GetInt("TotalReviveCount", 0);
        set => PlayerPrefs.SetInt("TotalReviveCount", value);
    }

    public static int TotalStartLongerCount
    {
        get => PlayerPrefs.GetInt("TotalStartLongerCount", 0);
        set => PlayerPrefs.SetInt("TotalStartLongerCount", value);
    }
}
