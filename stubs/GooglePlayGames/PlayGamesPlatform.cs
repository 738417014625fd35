// Stand-in for the Google Play Games plugin (namespace GooglePlayGames): PlayGamesPlatform.Activate()
// makes it UnityEngine.Social.Active. Sign-in succeeds locally; it keeps each leaderboard's best
// reported score, and ShowLeaderboardUI reports them. Reports "[social] ..." lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static PlayGamesPlatform instance;

        bool signedIn;
        readonly SortedDictionary<string, long> best = new SortedDictionary<string, long>(StringComparer.Ordinal);

        static PlayGamesPlatform()
        {
            Engine.Resetting += () =>
            {
                if (instance != null && Social.Active == instance) Social.Active = null;
                instance = null;
            };
        }

        public static PlayGamesPlatform Activate()
        {
            if (instance == null) instance = new PlayGamesPlatform();
            Social.Active = instance;
            return instance;
        }

        static void Report(string text)
        {
            Console.WriteLine("[social] " + text);
        }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return signedIn; } }

        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            Report("signed in as Player");
            if (callback != null) callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!signedIn)
            {
                Report("score " + board + "=" + score + " refused: not signed in");
                if (callback != null) callback(false);
                return;
            }
            // Any board id is accepted, and only a higher score replaces the kept one. On the real
            // service an unknown leaderboard id fails, and a leaderboard set so that lower is
            // better keeps the smaller score.
            long old;
            if (!best.TryGetValue(board, out old) || score > old) best[board] = score;
            Report("score " + board + "=" + score + " best=" + best[board]);
            if (callback != null) callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Report("achievement " + achievementID + " progress=" + progress.ToString(CultureInfo.InvariantCulture)
                + (signedIn ? "" : " refused: not signed in"));
            if (callback != null) callback(signedIn);
        }

        public void ShowLeaderboardUI()
        {
            if (!signedIn) Report("leaderboards not shown: not signed in");
            else if (best.Count == 0) Report("leaderboards: no scores");
            else Report("leaderboards:" + string.Concat(best.Select(b => " " + b.Key + "=" + b.Value)));
        }
    }
}
