/*
 * Starts or reactivates the Facebook SDK when the object wakes and each time the app resumes.
 * After activation it asks for app-link and deferred deep-link data, and when a link URL comes
 * back it sends an event to all three analytics backends. The initCalled flag is set while an
 * FB.Init call is pending, so a resume during that time does not start a second init.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

public class FacebookAnalytic : MonoBehaviour
{
    private bool initCalled;

    private void Awake()
    {
        if (FB.IsInitialized)
        {
            ActivateFacebook();
        }
        else
        {
            initCalled = true;
            FB.Init(
                () =>
                {
                    ActivateFacebook();
                    initCalled = false;
                }
            );
        }
    }

    /// <summary>
    /// Runs only on resume, when pauseStatus is false. An SDK that is already up is reactivated, so
    /// each resume logs an app activation.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (FB.IsInitialized)
            {
                ActivateFacebook();
            }
            else
            {
                if (!initCalled)
                {
                    initCalled = true;
                    FB.Init(
                        () =>
                        {
                            ActivateFacebook();
                            initCalled = false;
                        }
                    );
                }
            }
        }
    }

    private void ActivateFacebook()
    {
        FB.ActivateApp();

        FB.GetAppLink(GetAppLinkCallback);
        FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
    }

    public void LogEvent(string eventName, float? valToSum = null, Dictionary<string, object> parameters = null)
    {
        FB.LogAppEvent(eventName, valToSum, parameters);
    }

    /// <summary>
    /// A null or empty URL means the app was not opened through a deep link, so nothing is logged.
    /// </summary>
    private void DeepLinkCallback(IAppLinkResult result)
    {
        if (!string.IsNullOrEmpty(result.Url))
        {
            AnalyticManager.SendEvent("FromDeepLink");
            AnalyticManager.SendFirebaseEvent("FromDeepLink");
            AnalyticManager.SendFacebookEvent("FromDeepLink");
        }
    }

    private void GetAppLinkCallback(IAppLinkResult result)
    {
        if (!string.IsNullOrEmpty(result.Url))
        {
            AnalyticManager.SendEvent("GetLinkCallback");
            AnalyticManager.SendFirebaseEvent("GetLinkCallback");
            AnalyticManager.SendFacebookEvent("GetLinkCallback");
        }
    }
}
