using Com.OneSignal.Abstractions;

namespace ZalbeRia.TechMobile.Core.Services
{
    public interface INotificationService
    {
        /// <summary>
        /// Called by OneSignal for each incoming push notification.
        /// </summary>
        void HandleNotificationReceived(OSNotification notification);
    }
}
