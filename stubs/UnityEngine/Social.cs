// Stand-in for the Unity engine's social API: Social forwards to the active ISocialPlatform. The
// default platform is signed out and refuses sign-in until another platform is made Social.Active.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    /// <summary>No service behind it: signed out, sign-in and reports fail.</summary>
    internal sealed class NoSocialPlatform : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser => this;
        public bool authenticated => false;
        public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        public void ShowLeaderboardUI() { }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform active = new NoSocialPlatform();

        /// <summary>The platform the calls go to; setting null restores the default (signed-out) one.</summary>
        public static ISocialPlatform Active
        {
            get { return active; }
            set { active = value ?? new NoSocialPlatform(); }
        }

        public static ILocalUser localUser => active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => active.ReportScore(score, board, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => active.ReportProgress(achievementID, progress, callback);
        public static void ShowLeaderboardUI() => active.ShowLeaderboardUI();
    }
}
