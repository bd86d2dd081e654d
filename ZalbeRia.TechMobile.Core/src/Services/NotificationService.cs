/*
 * Reacts to OneSignal push notifications. It reads a message type and an id from the payload's
 * additional data and starts the matching sync: messages, the listed work orders or alerts.
 * Exceptions are caught, so a malformed payload or a failed sync does not escape the async void
 * handler.
 */
using Com.OneSignal.Abstractions;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Extensions;
using ZalbeRia.TechMobile.Core.Infrastructure.Logging;
using ZalbeRia.TechMobile.Core.Platform;
using MvvmCross.Platform;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ZalbeRia.TechMobile.Core.Services
{
    public class NotificationService : INotificationService
    {
        IMessagingService MessagingService => Mvx.Resolve<IMessagingService>();
        IWorkOrderService WorkOrderService => Mvx.Resolve<IWorkOrderService>();
        IAlertService AlertService => Mvx.Resolve<IAlertService>();
        IUserInteraction UserInteraction => Mvx.Resolve<IUserInteraction>();

        /// <summary>
        /// Callers cannot await this async void method or observe its exceptions, hence the
        /// catch-all. Both keys are read before the switch, so a missing messagetype or messageid
        /// ends handling silently for every type. Unknown types are ignored.
        /// </summary>
        public async void HandleNotificationReceived(OSNotification notification)
        {
            try
            {
                var data = notification.payload;
                string messageType = data.additionalData["messagetype"].ToString();
                string messageId = data.additionalData["messageid"].ToString();

                switch (messageType)
                {
                    case "Message":
                        await HandleMessages();
                        return;
                    case "WorkOrder":
                        await HandleWorkOrders(messageId);
                        return;
                    case "Alert":
                        await HandleAlertsAsync();
                        return;
                }
            }
            catch (Exception)
            {
            }
        }
        private async Task HandleMessages()
        {
            await MessagingService.SynchronizeMessagesAsync();
        }

        private async Task HandleWorkOrders(string workOrderIds)
        {
            // The id field may hold a comma-separated list; for example "12, 34" yields 12 and 34.
            // Each work order is synced separately, and a failure on one does not stop the others.
            var workOrders = workOrderIds.Split(',').Select(x => x.Trim());

            foreach (var workorderid in workOrders)
            {
                try
                {
                    await WorkOrderService.SyncWorkOrderByIdAsync(workorderid);
                }
                catch (Exception)
                { }
            }
        }
        private async Task HandleAlertsAsync()
        {
            await AlertService.SynchronizeAsync();

        }
    }
}
