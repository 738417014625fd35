/*
 * Signs the player into the Google Play Games social platform and reports the best values kept by
 * ScoreManager to three leaderboards. A PlayerPrefs flag remembers a successful sign-in, so Start
 * signs in again on later launches, and pausing rewrites that flag from the current authentication
 * state. Score and achievement reports do nothing unless the local user is already authenticated.
 * ShowLeaderboard signs in first if needed, then pushes the stored best values before opening the
 * leaderboard UI.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class SocialPlatformsManager : MonoBehaviour {

    public static SocialPlatformsManager instance;

    [HideInInspector]
    private string leaderboardLongestSnix;
    private string leaderboardSurvivalTime;
    private string leaderboardKills;

    private bool IsAuthenticated {
        get { return Social.localUser.authenticated; }
    }

    public bool isLogedin {
        get { return PlayerPrefs.GetInt("SocialPlatformLoggedIn", 0) == 1; }
        set { PlayerPrefs.SetInt("SocialPlatformLoggedIn", value ? 1 : 0); }
    }

    private void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// On pause the flag records whether the user is signed in right now, so a session that has
    /// lost authentication stops Start from signing in on the next launch.
    /// </summary>
    private void OnApplicationPause(bool paused) {
        if (paused) {
            isLogedin = IsAuthenticated;
        }
    }

    private void Start() {
        PlayGamesPlatform.Activate();
        // The leaderboard ids are assigned here rather than in field initializers, so a report
        // made before Start runs uses null ids.
        leaderboardLongestSnix = "LEADERBOARD_LONGEST_ID";
        leaderboardSurvivalTime = "LEADERBOARD_SURVIVAL_TIME_ID";
        leaderboardKills = "LEADERBOARD_KILLS_ID";

        if (isLogedin) {
            Authenticate();
        }
    }

    /// <summary>
    /// Does nothing and never invokes the callback when already authenticated, and a failed attempt
    /// leaves the stored flag unchanged.
    /// </summary>
    public void Authenticate(Action<bool> callback = null) {
        if (!IsAuthenticated) {
            Social.localUser.Authenticate((bool success) => {
                if (success) {
                    isLogedin = true;
                }

                if (callback != null) {
                    callback(success);
                }
            });
        }
    }

    /// <summary>
    /// Each of the three report methods drops the score silently, without calling the callback,
    /// when the user is not authenticated.
    /// </summary>
    public void SendLongestSnix(int score, Action<bool> callback = null) {
        if (IsAuthenticated) {
            Social.ReportScore(score, leaderboardLongestSnix, (bool sended) => { if (callback != null) callback(sended); });
        }
    }

    public void SendBestSurviveTime(int surviveTime, Action<bool> callback = null) {
        if (IsAuthenticated) {
            Social.ReportScore(surviveTime, leaderboardSurvivalTime, (bool sended) => { if (callback != null) callback(sended); });
        }
    }

    public void SendBestKillCount(int killCount, Action<bool> callback = null) {
        if (IsAuthenticated) {
            Social.ReportScore(killCount, leaderboardKills, (bool sended) => { if (callback != null) callback(sended); });
        }
    }

    /// <summary>
    /// Both branches upload the best values before opening the UI, and if sign-in fails nothing is
    /// shown.
    /// </summary>
    public void ShowLeaderboard() {
        if (IsAuthenticated) {
            SendDatasToStore();
            Social.ShowLeaderboardUI();
        }
        else {
            Authenticate((bool authResult) => {
                if (authResult) {
                    SendDatasToStore();
                    Social.ShowLeaderboardUI();
                }
            });
        }
    }

    public void ReportProgress(string achievemetId, float progress) {
        if (IsAuthenticated) {
            Social.ReportProgress(achievemetId, progress, (bool sended) => {
                if (sended) {
                    Debug.Log("achivement progress : SUCCESS");
                }
                else {
                    Debug.Log("achivement progress : FAIL");
                }
            });
        }
    }

    public void SendDatasToStore() {
        SendLongestSnix(ScoreManager.BestTailLength);
        // The survive time is truncated toward zero, so 12.9 seconds is reported as 12.
        SendBestSurviveTime((int)ScoreManager.BestSurviveTime);
        SendBestKillCount(ScoreManager.BestKill);
    }

    /// <summary>
    /// Reports full progress for every achievement whose threshold is at or below count. For
    /// example, thresholds 10 and 50 with a count of 20 report only the first. Earlier-reached
    /// achievements are sent again on every call.
    /// </summary>
    private void ReportListedAchievements(Dictionary<string, int> dict, int count) {
        foreach (KeyValuePair<string, int> achievement in dict) {
            if (achievement.Value <= count) {
                ReportProgress(achievement.Key, 100f);
            }
        }
    }
}
