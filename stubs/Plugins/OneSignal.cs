// Stand-in for the OneSignal push SDK: keeps the app's handler, answers with the device's push id, and receives the pushes the phone delivers.
using System.Collections.Generic;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public class OSNotification
    {
        public OSNotificationPayload payload;
    }

    public class OSNotificationPayload
    {
        public Dictionary<string, object> additionalData;
    }

    public delegate void NotificationReceived(OSNotification notification);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);
}

namespace Com.OneSignal
{
    public interface IOneSignal
    {
        OneSignalImplementation.Builder StartInit(string appId);
        void IdsAvailable(IdsAvailableCallback callback);
    }

    public static class OneSignal
    {
        public static IOneSignal Current { get; } = new OneSignalImplementation();
    }

    public class OneSignalImplementation : IOneSignal
    {
        private volatile NotificationReceived _handler;

        /// <summary>The device's id with the push service, given to IdsAvailable callbacks.</summary>
        public string PushId { get; set; }

        public Builder StartInit(string appId) => new Builder(this);

        /// <summary>Answers at once with PushId; the push token is not known here.</summary>
        public void IdsAvailable(IdsAvailableCallback callback) => callback(PushId, null);

        /// <summary>Hands a received push to the handler kept by EndInit; nothing happens before that.</summary>
        public void Deliver(OSNotification notification) => _handler?.Invoke(notification);

        public class Builder
        {
            private readonly OneSignalImplementation _owner;
            private NotificationReceived _handler;

            internal Builder(OneSignalImplementation owner)
            {
                _owner = owner;
            }

            public Builder HandleNotificationReceived(NotificationReceived handler)
            {
                _handler = handler;
                return this;
            }

            public void EndInit() => _owner._handler = _handler;
        }
    }
}
