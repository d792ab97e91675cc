// Stands in for the OneSignal push-notification SDK: records the app id it is given; no notification arrives.
using System;

public class OneSignal
{
    public enum OSInFocusDisplayOption { Notification }

    public static OSInFocusDisplayOption inFocusDisplayType;

    /// <summary>The app id passed to the last init that ended (a record for tests).</summary>
    public static string AppId { get; private set; }

    public static UnityBuilder StartInit(string appID) => new UnityBuilder(appID);

    public class UnityBuilder
    {
        private readonly string _appId;

        internal UnityBuilder(string appId)
        {
            _appId = appId;
        }

        public UnityBuilder HandleNotificationOpened(Action<OSNotificationOpenedResult> inNotificationOpenedDelegate)
        {
            return this;
        }

        public void EndInit()
        {
            AppId = _appId;
        }
    }
}

public class OSNotificationOpenedResult
{
}
