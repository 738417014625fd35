// Stand-in for the OneSignal push SDK (global class OneSignal, OSNotification types and
// OneSignalPush.MiniJSON.Json). The init builder stores the handlers; the host delivers a notification
// with OneSignal.Deliver(text): the received handler runs, then the opened one. Reports "[push] ..." lines.
using System;
using System.Collections.Generic;
using UnityEngine;

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public enum DisplayType { Notification, InAppAlert, None }

    public DisplayType displayType;
    public OSNotificationPayload payload;
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public class OneSignal
{
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public class UnityBuilder
    {
        internal string appId;
        internal NotificationReceived received;
        internal NotificationOpened opened;
        internal OSInFocusDisplayOption inFocus = OSInFocusDisplayOption.InAppAlert;

        public UnityBuilder HandleNotificationReceived(NotificationReceived handler) { received = handler; return this; }
        public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { opened = handler; return this; }
        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display) { inFocus = display; return this; }

        public void EndInit()
        {
            // In this stub EndInit only records the builder so that Deliver can reach its
            // handlers. The OneSignal SDK's EndInit starts the native service and registers the
            // device for push instead.
            started = this;
            Console.WriteLine("[push] init app=" + appId + " inFocus=" + inFocus);
        }
    }

    static UnityBuilder started;

    static OneSignal()
    {
        Engine.Resetting += () => started = null;
    }

    public static UnityBuilder StartInit(string appId, string googleProjectNumber = null)
    {
        return new UnityBuilder { appId = appId };
    }

    /// <summary>Host: a notification with this text arrives while the app runs, and the user opens it.</summary>
    public static void Deliver(string text)
    {
        var init = started;
        if (init == null)
        {
            Console.WriteLine("[push] notification dropped (OneSignal not initialised): " + text);
            return;
        }
        var notification = new OSNotification
        {
            displayType = (OSNotification.DisplayType)Enum.Parse(typeof(OSNotification.DisplayType), init.inFocus.ToString()),
            payload = new OSNotificationPayload { body = text },
        };
        Console.WriteLine("[push] received: " + text);
        if (init.received != null) init.received(notification);
        Console.WriteLine("[push] opened: " + text);
        if (init.opened != null) init.opened(new OSNotificationOpenedResult { notification = notification });
    }
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return System.Text.Json.JsonSerializer.Serialize(obj, new System.Text.Json.JsonSerializerOptions
                { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }
    }
}
