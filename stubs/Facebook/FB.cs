// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): FB.Init, ActivateApp, app links,
// access token refresh and app events. It initialises at once, reports each call as a "[facebook] ..."
// line, and its app links carry the URL the host was started with (FB.LinkUrl, none by default).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
    }

    class Result : IAppLinkResult, IAccessTokenRefreshResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public string Url { get; set; }
    }

    public static class AppEventName
    {
        public const string UnlockedAchievement = "fb_mobile_achievement_unlocked";
    }

    public static class AppEventParameterName
    {
        public const string Description = "fb_description";
    }

    public static class FB
    {
        /// <summary>Host setting: the URL the app was opened with; null or empty means none (kept across Engine.Reset).</summary>
        public static string LinkUrl;

        public static string AppId = "FACEBOOK_APP_ID";
        public static bool IsInitialized { get; private set; }

        static FB()
        {
            Engine.Resetting += () => IsInitialized = false;
        }

        internal static void Report(string text)
        {
            Console.WriteLine("[facebook] " + text);
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            Report("Init app=" + AppId);
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Report(IsInitialized ? "ActivateApp" : "ActivateApp failed: not initialized");
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            callback(AppLink("GetAppLink"));
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            var line = "LogAppEvent " + logEvent;
            if (valueToSum.HasValue) line += " value=" + valueToSum.Value.ToString(CultureInfo.InvariantCulture);
            if (parameters != null)
                line += string.Concat(parameters.Select(p => " " + p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            if (!IsInitialized) line += " (dropped: not initialized)";
            Report(line);
        }

        static Result AppLink(string call)
        {
            var result = new Result();
            if (!IsInitialized)
            {
                result.Error = "FB is not initialized";
                result.Url = "";
            }
            else
            {
                result.Url = LinkUrl ?? "";
                var raw = new Dictionary<string, object> { { "url", result.Url } };
                result.RawResult = JsonSerializer.Serialize(raw, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            }
            Report(call + (result.Error != null ? " error=" + result.Error : " url=" + (result.Url == "" ? "(none)" : result.Url)));
            return result;
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback)
            {
                callback(AppLink("FetchDeferredAppLinkData"));
            }

            /// <summary>No user ever logs in here, so there is no token to refresh.</summary>
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
            {
                var result = new Result { Error = IsInitialized ? "no current access token: no user is logged in" : "FB is not initialized" };
                Report("RefreshCurrentAccessToken error=" + result.Error);
                callback(result);
            }
        }
    }
}

namespace Facebook.Unity.Example
{
    public static class Constants
    {
        public static bool IsMobile { get { return true; } }
    }

    public static class LogView
    {
        public static void AddLog(string log)
        {
            FB.Report("log: " + log);
        }
    }

    /// <summary>Base of the SDK's example menus: OnGUI lays out the menu's buttons with GUILayout.</summary>
    public abstract class MenuBase : MonoBehaviour
    {
        protected string Status { get; set; } = "Ready";

        protected abstract void GetGui();

        protected bool Button(string label)
        {
            return GUILayout.Button(label);
        }

        /// <summary>Records the result as the menu's status, and reports it with its raw response.</summary>
        protected void HandleResult(IResult result)
        {
            if (result == null) Status = "Error - Null Response";
            else if (!string.IsNullOrEmpty(result.Error)) Status = "Error - " + result.Error;
            else Status = "Success";
            string raw = result == null ? "" : result.RawResult ?? "";
            FB.Report("result: " + Status + (raw == "" ? "" : " " + raw));
        }

        protected void OnGUI()
        {
            GetGui();
        }
    }
}
