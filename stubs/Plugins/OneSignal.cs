// Plain stand-in for the OneSignal push service plug-in, written from what the scripts call: it only logs that it started.
using UnityEngine;

public class OSNotificationOpenedResult
{
}

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public class UnityBuilder
    {
        public string appID;
        public NotificationOpened notificationOpenedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit()
        {
            Debug.Log("Push service started for app " + appID);
        }
    }

    public static UnityBuilder StartInit(string appID)
    {
        return new UnityBuilder { appID = appID };
    }
}
