/*
 * Menu page that requests the app link through the Facebook SDK. On mobile platforms it also
 * offers fetching deferred app link data, and both results go to HandleResult.
 */
using Facebook.Unity;
using UnityEngine;

namespace Facebook.Unity.Example
{
    internal class AppLinks : MenuBase
    {
        protected override void GetGui()
        {
            if (Button("Get App Link"))
            {
                FB.GetAppLink(HandleResult);
            }

            if (Constants.IsMobile)
            {
                if (Button("Fetch Deferred App Link"))
                {
                    FB.Mobile.FetchDeferredAppLinkData(HandleResult);
                }
            }
        }
    }
}
