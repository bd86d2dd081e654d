/*
 * Android service that, on each start command, asks the log service to send logs to the server.
 * The call's result is neither awaited nor kept, and any exception thrown while starting it is
 * swallowed.
 */
using Android.App;
using Android.Content;
using Android.OS;
using ZalbeRia.TechMobile.Core.Services.Interfaces;
using MvvmCross.Platform;

namespace ZalbeRia.TechMobile.AndroidPhone.LongRunningTasks
{
    [Service]
    public class SendLogsLRT : Service
    {
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            try
            {
                Mvx.Resolve<ILogService>().SendLogsToServerAsync();
            }
            catch
            {
            }

            return base.OnStartCommand(intent, flags, startId);
        }
    }
}
