// Stand-in for the OneSignal push SDK: keeps the handlers; Deliver is the push service delivering a notification.
using System;
using System.Collections.Generic;

public class OneSignal
{
    public enum LOG_LEVEL
    {
        NONE,
    }

    public enum OSInFocusDisplayOption
    {
        None,
        Notification,
    }

    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    static Builder registered;

    public static void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel)
    {
        Console.WriteLine("[OneSignal] SetLogLevel " + logLevel + " " + visualLevel);
    }

    public static Builder StartInit(string appId)
    {
        Console.WriteLine("[OneSignal] StartInit " + appId);
        return new Builder();
    }

    // The notification is received (the app is open), then the user opens it.
    public static void Deliver(string body, Dictionary<string, object> additionalData, string actionID)
    {
        OSNotification notification = new OSNotification();
        notification.payload = new OSNotificationPayload { body = body, additionalData = additionalData };
        notification.displayType = registered.display;
        registered.received?.Invoke(notification);
        OSNotificationOpenedResult result = new OSNotificationOpenedResult { notification = notification };
        result.action.actionID = actionID;
        registered.opened?.Invoke(result);
    }

    public class Builder
    {
        internal NotificationReceived received;
        internal NotificationOpened opened;
        internal OSInFocusDisplayOption display;

        public Builder HandleNotificationReceived(NotificationReceived handler)
        {
            received = handler;
            return this;
        }

        public Builder HandleNotificationOpened(NotificationOpened handler)
        {
            opened = handler;
            return this;
        }

        public Builder InFocusDisplaying(OSInFocusDisplayOption option)
        {
            display = option;
            return this;
        }

        /// <summary>
        /// Here EndInit only keeps this builder for Deliver; the OneSignal SDK also starts its push
        /// service and registers the device.
        /// </summary>
        public void EndInit()
        {
            registered = this;
            Console.WriteLine("[OneSignal] EndInit");
        }
    }
}

public class OSNotification
{
    public OSNotificationPayload payload;
    public OneSignal.OSInFocusDisplayOption displayType;
}

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotificationAction
{
    public string actionID;
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
    public OSNotificationAction action = new OSNotificationAction();
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return global::MiniJSON.Json.Serialize(obj);
        }
    }
}
