/*
 * Posts a system notification warning that work orders are close to expiring, built against the
 * current top activity. The text is composed from the orders' server ids, and the notification
 * uses sound and vibration. It is handed to the notification manager under a fixed id, so each new
 * warning replaces the previous one instead of stacking.
 */
using Android.App;
using Android.Content;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Platform;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using System.Collections.Generic;
using System.Linq;

namespace ZalbeRia.TechMobile.AndroidPhone.Platform
{
    public class LocalNotifier : ILocalNotifier
    {
        public void WarnWorkOrdersBeforeExpiration(IEnumerable<WorkOrder> orders)
        {
            var iMvxCurrentTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
            var context = iMvxCurrentTopActivity.Activity;

            var contentTitle = "Some of your work orders are going expire";
            var contentText = CreateContentText(orders);
            var notification = BuildNotification(context, contentTitle, contentText);

            Android.App.NotificationManager notificationManager = context.GetSystemService(Context.NotificationService) as Android.App.NotificationManager;

            var IdNotification = 1000;

            // If the service lookup yields no NotificationManager, the warning is dropped
            // silently.
            if (notificationManager != null)
            {
                notificationManager.Notify(IdNotification, notification);
            }
        }

        private static Notification BuildNotification(Activity context, string contentTitle, string contentText)
        {
            var iconResource = Resource.Drawable.ic_notification_small_icon;
            var defaults = NotificationDefaults.Sound | NotificationDefaults.Vibrate;

            var notificationBuilder = new Notification.Builder(context)
                .SetContentTitle(contentTitle)
                .SetContentText(contentText)
                .SetSmallIcon(iconResource)
                .SetDefaults(defaults);

            // Build the notification:
            var notification = notificationBuilder.Build();

            return notification;
        }


        private string CreateContentText(IEnumerable<WorkOrder> orders)
        {
            var text = "";

            // Count enumerates orders once, and Select or FirstOrDefault enumerates them again.
            // With zero orders the text stays empty.
            var count = orders.Count();
            if (count > 1)
            {
                IEnumerable<string> ids = orders.Select(x => x.ServerWorkOrderId);
                string commaSeparatedIds = string.Join(", ", ids);

                // For three orders with ids A1, B2 and C3, this gives "3 work orders are going to
                // expire: A1, B2, C3".
                text = string.Format("{0} work orders are going to expire: {1}", count, commaSeparatedIds);
            }
            else if (count == 1)
            {
                var id = orders.FirstOrDefault().ServerWorkOrderId;
                // A single order gives "Work order # A1 is going to expire".
                text = string.Format("Work order # {0} is going to expire", id);
            }
            return text;
        }
    }
}
