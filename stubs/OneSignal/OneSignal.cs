// Stands in for the OneSignal push-notification SDK: records the app id and handler it is given; no notification arrives.
using System;

public class OneSignal
{
    public enum OSInFocusDisplayOption { Notification }

    public static OSInFocusDisplayOption inFocusDisplayType;

    /// <summary>The app id passed to the last init that ended (a record for tests).</summary>
    public static string AppId { get; private set; }

    /// <summary>The notification-opened handler of the last init that ended (a record for tests).</summary>
    public static Action<OSNotificationOpenedResult> NotificationOpenedHandler { get; private set; }

    public static UnityBuilder StartInit(string appID) => new UnityBuilder(appID);

    public class UnityBuilder
    {
        private readonly string _appId;
        private Action<OSNotificationOpenedResult> _opened;

        internal UnityBuilder(string appId)
        {
            _appId = appId;
        }

        public UnityBuilder HandleNotificationOpened(Action<OSNotificationOpenedResult> inNotificationOpenedDelegate)
        {
            _opened = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit()
        {
            AppId = _appId;
            NotificationOpenedHandler = _opened;
        }
    }
}

public class OSNotificationOpenedResult
{
}
