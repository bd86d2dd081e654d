/*
 * Handles a push notification received through the OneSignal SDK as an OSNotification.
 */
using Com.OneSignal.Abstractions;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Services
{
    public interface INotificationService
    {
        void HandleNotificationReceived(OSNotification notification);
    }
}
