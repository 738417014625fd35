/*
 * Menu page with one button that logs an unlocked-achievement app event with no value and a
 * description parameter. It then sets the status text and writes a log line naming where the
 * analytics for this app id can be viewed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    internal class AppEvents : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Log FB App Event"))
            {
                this.Status = "Logged FB.AppEvent";
                string logEvent = AppEventName.UnlockedAchievement;
                float? val = null;
                var parameters = new Dictionary<string, object>() { { AppEventParameterName.Description, "Clicked 'Log AppEvent' button" } };
                FB.LogAppEvent(logEvent, val, parameters);
                LogView.AddLog("You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
            }
        }
    }
}
