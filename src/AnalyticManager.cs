/*
 * Sends game and UI analytics to three backends: GameAnalytics design events, Firebase Analytics
 * and Facebook App Events. Most log methods build the same fields twice, once as a dictionary for
 * Facebook and once as a Firebase Parameter array, so a field added to one should be added to the
 * other. The Set methods turn a raw count into a named band and store it as a GameAnalytics custom
 * dimension and/or a Firebase user property. Bands are looked up by position in the static tables,
 * so each table must stay in ascending order. The class keeps no other state.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Firebase.Analytics;
using GameAnalyticsSDK;

public static class AnalyticManager
{
    /// <summary>
    /// Nothing in this class reads these button-name constants; they are public for callers.
    /// </summary>
    public static readonly string MainMenuPlayClassic = "UI_Button_MainMenu_PlayClassic";
    public static readonly string MainMenuShareGame = "UI_Button_MainMenu_ShareGameLink";
    public static readonly string MainMenuSkins = "UI_Button_MainMenu_Skins";
    public static readonly string MainMenuLeaderboard = "UI_Button_MainMenu_Leaderboard";
    public static readonly string MainMenuControl = "UI_Button_MainMenu_Control";
    public static readonly string MainMenuTutorialClassic = "UI_Button_MainMenu_TutorialClassic";
    public static readonly string MainMenuFacebook = "UI_Button_MainMenu_Facebook";
    public static readonly string MainMenuTwitter = "UI_Button_MainMenu_Twitter";
    public static readonly string MainMenuYoutube = "UI_Button_MainMenu_Youtube";
    public static readonly string MainMenuInstagram = "UI_Button_MainMenu_Instagram";

    public static readonly string SkinsFacebook = "UI_Button_SkinScreen_Facebook";
    public static readonly string SkinsTwitter = "UI_Button_SkinScreen_Twitter";
    public static readonly string SkinsYoutube = "UI_Button_SkinScreen_Youtube";
    public static readonly string SkinsInstagram = "UI_Button_SkinScreen_Instagram";

    /// <summary>
    /// Band labels for kills, read by position in listed order by SetGameAnalyticCustomDimension01.
    /// A count maps to the last label whose value is at most the count. Anything above the
    /// second-to-last value (50) maps to "Kills_Inf". The 100 on that last entry is only compared
    /// in the search loop and never shown. Example: 17 kills maps to "Kills_15".
    /// </summary>
    public static Dictionary<string, int> KillDimension = new Dictionary<string, int>()
    {
        {"Kills_0", 0},
        {"Kills_1", 1},
        {"Kills_2", 2},
        {"Kills_3", 3},
        {"Kills_4", 4},
        {"Kills_5", 5},
        {"Kills_6", 6},
        {"Kills_7", 7},
        {"Kills_8", 8},
        {"Kills_9", 9},
        {"Kills_10", 10},
        {"Kills_11", 11},
        {"Kills_12", 12},
        {"Kills_13", 13},
        {"Kills_14", 14},
        {"Kills_15", 15},
        {"Kills_20", 20},
        {"Kills_25", 25},
        {"Kills_50", 50},
        {"Kills_Inf", 100}
    };

    /// <summary>
    /// Score bands used by SetGameAnalyticCustomDimension02. The first label also covers everything
    /// below the second value, so 0, 25 and any negative score all map to "Score_20". A score of
    /// 130 maps to "Score_100". A score above 2500 maps to "Score_Inf".
    /// </summary>
    public static Dictionary<string, int> ScoreDimension = new Dictionary<string, int>()
    {
        {"Score_20", 20},
        {"Score_30", 30},
        {"Score_40", 40},
        {"Score_50", 50},
        {"Score_60", 60},
        {"Score_70", 70},
        {"Score_80", 80},
        {"Score_90", 90},
        {"Score_100", 100},
        {"Score_150", 150},
        {"Score_200", 200},
        {"Score_250", 250},
        {"Score_500", 500},
        {"Score_750", 750},
        {"Score_1000", 1000},
        {"Score_1250", 1250},
        {"Score_1500", 1500},
        {"Score_2000", 2000},
        {"Score_2500", 2500},
        {"Score_Inf", 5000}
    };

    /// <summary>
    /// Time bands used by SetGameAnalyticCustomDimension03. A time below 10, including 0, maps to
    /// "Time_5". A time of 47 maps to "Time_45". A time above 500 maps to "Time_Inf".
    /// </summary>
    public static Dictionary<string, int> TimeDimension = new Dictionary<string, int>()
    {
        {"Time_5", 5},
        {"Time_10", 10},
        {"Time_15", 15},
        {"Time_20", 20},
        {"Time_25", 25},
        {"Time_30", 30},
        {"Time_35", 35},
        {"Time_40", 40},
        {"Time_45", 45},
        {"Time_50", 50},
        {"Time_60", 60},
        {"Time_70", 70},
        {"Time_80", 80},
        {"Time_90", 90},
        {"Time_100", 100},
        {"Time_150", 150},
        {"Time_200", 200},
        {"Time_250", 250},
        {"Time_500", 500},
        {"Time_Inf", 1000}
    };

    /// <summary>
    /// Ascending thresholds for the Firebase "Rewarded" property. The reported value is the
    /// threshold's own number as text. Any count above 150 reports "250".
    /// </summary>
    public static List<int> RewardedList = new List<int>()
    {
        0, 1, 2, 3, 4, 5,
        10, 15, 20, 25, 30,
        35, 40, 45, 50, 60,
        75, 100, 150, 250
    };

    /// <summary>
    /// Same thresholds as RewardedList but kept as a separate list, so the interstitial bands can
    /// be changed on their own.
    /// </summary>
    public static List<int> InterstitialList = new List<int>()
    {
        0, 1, 2, 3, 4, 5,
        10, 15, 20, 25, 30,
        35, 40, 45, 50, 60,
        75, 100, 150, 250
    };

    /// <summary>
    /// Reaches GameAnalytics only. Firebase and Facebook need SendFirebaseEvent and
    /// SendFacebookEvent.
    /// </summary>
    public static void SendEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    /// <summary>
    /// The value goes with the design event to GameAnalytics only.
    /// </summary>
    public static void SendEvent(string eventName, float value)
    {
        GameAnalytics.NewDesignEvent(eventName, value);
    }

    public static void SendFirebaseEvent(string eventName)
    {
        FirebaseAnalytics.LogEvent(eventName);
    }

    public static void SendFacebookEvent(string eventName)
    {
        FB.LogAppEvent(eventName);
    }

    /// <summary>
    /// Logs a "UI_Button" event to Facebook and Firebase with screen and button names, plus one
    /// optional extra field.
    /// </summary>
    public static void LogUI_ButtonEvent(string screenType, string buttonName, AnalyticExtra extra = null)
    {
        var uiDictionary = new Dictionary<string, object>();
        uiDictionary.Add("ScreenType", screenType);
        uiDictionary.Add("ButtonName", buttonName);

        if (extra != null)
        {
            // The indexer is used instead of Add, so an extra named "ScreenType" or "ButtonName"
            // replaces that entry in the Facebook dictionary rather than throwing.
            uiDictionary[extra.name] = extra.value;
        }

        // Facebook Analytic
        FB.LogAppEvent("UI_Button", parameters: uiDictionary);

        // Firebase Analytic
        if (extra != null)
        {
            // A Firebase Parameter array has a fixed size, so the version with the extra field and
            // the one without are written out separately.
            FirebaseAnalytics.LogEvent("UI_Button", new Parameter[]
            {
                new Parameter("ScreenType", screenType),
                new Parameter("ButtonName", buttonName),
                new Parameter(extra.name, extra.value),
            });
        }
        else
        {
            FirebaseAnalytics.LogEvent("UI_Button", new Parameter[]
            {
                new Parameter("ScreenType", screenType),
                new Parameter("ButtonName", buttonName),
            });
        }
    }

    /// <summary>
    /// Same "UI_Button" event, but with the ad status and ad count as fixed fields in place of an
    /// optional extra.
    /// </summary>
    public static void LogUI_ButtonEvent(string screenType, string buttonName, string adStatus, int adCount)
    {
        var uiDictionary = new Dictionary<string, object>();
        uiDictionary.Add("ScreenType", screenType);
        uiDictionary.Add("ButtonName", buttonName);
        uiDictionary.Add("AdStatus", adStatus);
        uiDictionary.Add("AdCount", adCount);

        // Facebook Analytic
        FB.LogAppEvent("UI_Button", parameters: uiDictionary);

        // Firebase Analytic
        FirebaseAnalytics.LogEvent("UI_Button", new Parameter[]
        {
            new Parameter("ScreenType", screenType),
            new Parameter("ButtonName", buttonName),
            new Parameter("AdStatus", adStatus),
            new Parameter("AdCount", adCount),
        });
    }

    /// <summary>
    /// Extra defaults to an empty string, so both backends always get an "Extra" field.
    /// </summary>
    public static void LogUI_PopupEvent(string screenType, string extra = "")
    {
        var uiDictionary = new Dictionary<string, object>();
        uiDictionary.Add("ScreenType", screenType);
        uiDictionary.Add("Extra", extra);

        // Facebook Analytic
        FB.LogAppEvent("UI_Popup", parameters: uiDictionary);

        // Firebase Analytic
        FirebaseAnalytics.LogEvent("UI_Popup", new Parameter[]
        {
            new Parameter("ScreenType", screenType),
            new Parameter("Extra", extra),
        });
    }

    /// <summary>
    /// Logs "GD_Player" with a status, a stats string and a skin name to Facebook and Firebase.
    /// </summary>
    public static void LogGD_PlayerEvent(string statusType, string stats, string skinName)
    {
        var gameDictionary = new Dictionary<string, object>();
        gameDictionary.Add("StatusType", statusType);
        gameDictionary.Add("Stats", stats);
        gameDictionary.Add("SkinName", skinName);

        // Facebook Analytic
        FB.LogAppEvent("GD_Player", parameters: gameDictionary);

        // Firebase Analytic
        FirebaseAnalytics.LogEvent("GD_Player", new Parameter[]
        {
            new Parameter("StatusType", statusType),
            new Parameter("Stats", stats),
            new Parameter("SkinName", skinName),
        });
    }

    /// <summary>
    /// Same "GD_Player" event without a skin name.
    /// </summary>
    public static void LogGD_PlayerEvent(string statusType, string stats)
    {
        var gameDictionary = new Dictionary<string, object>();
        gameDictionary.Add("StatusType", statusType);
        gameDictionary.Add("Stats", stats);

        // Facebook Analytic
        FB.LogAppEvent("GD_Player", parameters: gameDictionary);

        // Firebase Analytic
        FirebaseAnalytics.LogEvent("GD_Player", new Parameter[]
        {
            new Parameter("StatusType", statusType),
            new Parameter("Stats", stats),
        });
    }

    /// <summary>
    /// The value is Facebook's valueToSum argument, not a dictionary entry. Firebase instead
    /// receives it as a "Value" parameter.
    /// </summary>
    public static void LogGD_PlayerEvent(string statusType, string stats, float value)
    {
        var gameDictionary = new Dictionary<string, object>();
        gameDictionary.Add("StatusType", statusType);
        gameDictionary.Add("Stats", stats);

        // Facebook Analytic
        FB.LogAppEvent("GD_Player", value, gameDictionary);

        // Firebase Analytic
        FirebaseAnalytics.LogEvent("GD_Player", new Parameter[]
        {
            new Parameter("StatusType", statusType),
            new Parameter("Stats", stats),
            new Parameter("Value", value),
        });
    }

    /// <summary>
    /// Finds the kill band and sets it both as GameAnalytics custom dimension 01 and as the
    /// Firebase "Kills" property. Anything above the second-to-last value is handled first, and the
    /// last label is returned directly.
    /// </summary>
    public static void SetGameAnalyticCustomDimension01(int kills)
    {
        // ReSharper disable once PossibleNullReferenceException
        if (kills > KillDimension.Values.ElementAt(KillDimension.Count - 2))
        {
            GameAnalytics.SetCustomDimension01(KillDimension.Keys.ElementAt(KillDimension.Count - 1));
            FirebaseAnalytics.SetUserProperty("Kills", KillDimension.Keys.ElementAt(KillDimension.Count - 1));
            return;
        }

        // Finds the first value greater than kills and uses the label before it. Example: kills =
        // 50 fails 50 < 50, passes 50 < 100 at i = 19, and yields "Kills_50". The loop starts at
        // 1, so a count below 1 yields "Kills_0".
        for (int i = 1; i < KillDimension.Count; i++)
        {
            // ReSharper disable once PossibleNullReferenceException
            if (kills < KillDimension.Values.ElementAt(i))
            {
                GameAnalytics.SetCustomDimension01(KillDimension.Keys.ElementAt(i - 1));
                FirebaseAnalytics.SetUserProperty("Kills", KillDimension.Keys.ElementAt(i - 1));
                break;
            }
        }
    }

    /// <summary>
    /// Same banding as dimension 01, applied to ScoreDimension, written to custom dimension 02 and
    /// the Firebase "Score" property.
    /// </summary>
    public static void SetGameAnalyticCustomDimension02(int score)
    {
        // ReSharper disable once PossibleNullReferenceException
        if (score > ScoreDimension.Values.ElementAt(ScoreDimension.Count - 2))
        {
            GameAnalytics.SetCustomDimension02(ScoreDimension.Keys.ElementAt(ScoreDimension.Count - 1));
            FirebaseAnalytics.SetUserProperty("Score", ScoreDimension.Keys.ElementAt(ScoreDimension.Count - 1));
            return;
        }

        for (int i = 1; i < ScoreDimension.Count; i++)
        {
            // ReSharper disable once PossibleNullReferenceException
            if (score < ScoreDimension.Values.ElementAt(i))
            {
                GameAnalytics.SetCustomDimension02(ScoreDimension.Keys.ElementAt(i - 1));
                FirebaseAnalytics.SetUserProperty("Score", ScoreDimension.Keys.ElementAt(i - 1));
                break;
            }
        }
    }

    /// <summary>
    /// Same banding applied to TimeDimension, written to custom dimension 03 and the Firebase
    /// "Time" property.
    /// </summary>
    public static void SetGameAnalyticCustomDimension03(int time)
    {
        // ReSharper disable once PossibleNullReferenceException
        if (time > TimeDimension.Values.ElementAt(TimeDimension.Count - 2))
        {
            GameAnalytics.SetCustomDimension03(TimeDimension.Keys.ElementAt(TimeDimension.Count - 1));
            FirebaseAnalytics.SetUserProperty("Time", TimeDimension.Keys.ElementAt(TimeDimension.Count - 1));
            return;
        }

        for (int i = 1; i < TimeDimension.Count; i++)
        {
            // ReSharper disable once PossibleNullReferenceException
            if (time < TimeDimension.Values.ElementAt(i))
            {
                GameAnalytics.SetCustomDimension03(TimeDimension.Keys.ElementAt(i - 1));
                FirebaseAnalytics.SetUserProperty("Time", TimeDimension.Keys.ElementAt(i - 1));
                break;
            }
        }
    }

    /// <summary>
    /// Passes a property straight to Firebase without banding.
    /// </summary>
    public static void SetFirebaseUserProperty(string name, string property)
    {
        FirebaseAnalytics.SetUserProperty(name, property);
    }

    /// <summary>
    /// Sets the Firebase "Rewarded" property to the band's threshold as text, for example 12 gives
    /// "10".
    /// </summary>
    public static void SetRewardedFirebaseAnalyticUserProperty(int rewardedCount)
    {
        // Above 150, the second-to-last entry, the count reports the last entry "250".
        if (rewardedCount > RewardedList[RewardedList.Count - 2])
        {
            FirebaseAnalytics.SetUserProperty("Rewarded", RewardedList[RewardedList.Count - 1].ToString());
            return;
        }

        // Finds the first threshold above the count and reports the one before it. A count of 0
        // reports "0".
        for (int i = 1; i < RewardedList.Count; i++)
        {
            if (rewardedCount < RewardedList[i])
            {
                FirebaseAnalytics.SetUserProperty("Rewarded", RewardedList[i - 1].ToString());
                break;
            }
        }
    }

    /// <summary>
    /// Same banding as the rewarded property, over InterstitialList, written to "Interstitial".
    /// </summary>
    public static void SetInterstitialFirebaseAnalyticUserProperty(int interstitialCount)
    {
        if (interstitialCount > InterstitialList[InterstitialList.Count - 2])
        {
            FirebaseAnalytics.SetUserProperty("Interstitial", InterstitialList[InterstitialList.Count - 1].ToString());
            return;
        }

        for (int i = 1; i < InterstitialList.Count; i++)
        {
            if (interstitialCount < InterstitialList[i])
            {
                FirebaseAnalytics.SetUserProperty("Interstitial", InterstitialList[i - 1].ToString());
                break;
            }
        }
    }
}
