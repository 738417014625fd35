using OneSignalPush.MiniJSON;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets up OneSignal and reports app opens that come from a notification.
/// </summary>
public class NotificationHandler : MonoBehaviour
{
    private static string extraMessage;

    private static OneSignal.NotificationOpened notificationOpenedDelegate;

    void Start()
    {
        extraMessage = null;

        // With InFocusDisplaying set to None, notifications that arrive while the app is in the
        // foreground are not shown.
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER")
            .HandleNotificationOpened(HandleNotificationOpened)
            .HandleNotificationReceived(HandleNotificationReceived)
            .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
            .EndInit();
    }

    /* Callback method to handle incoming Notifications while the app is in focus */
    private static void HandleNotificationReceived(OSNotification notification)
    {
        OSNotificationPayload payload = notification.payload;
        string message = payload.body;
        print("GameControllerExample:HandleNotificationReceived: " + message);
        print("displayType: " + notification.displayType);
        extraMessage = "Notification received with text: " + message;

        Dictionary<string, object> additionalData = payload.additionalData;

        if (additionalData == null)
        {
            Debug.Log("[HandleNotificationReceived] Additional Data == null");
        }
        else
        {
            Debug.Log("[HandleNotificationReceived] message " + message + ", additionalData: " +
                      Json.Serialize(additionalData));
        }
    }

    /* Callback method to handle incoming Notifications while the app is not in focus */
    public static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        /* Nothing to do, just handle and create a analytic event in this line */

        AnalyticManager.SendEvent("ApplicationOpenedWithNotification");
        // Sends the same event to Firebase and Facebook as well as GameAnalytics.
        AnalyticManager.SendFirebaseEvent("ApplicationOpenedWithNotification");
        AnalyticManager.SendFacebookEvent("ApplicationOpenedWithNotification");
    }
}
