/*
 * Starts and stops the app's background Android services by name, using MvvmCross's current top
 * activity as the context. Run maps "SendLogs" and "MainMenuSync" to their service classes and
 * keeps both the intent and the activity in fields. Stop later uses those fields to stop the
 * service behind the intent kept last.
 */
using Android.App;
using Android.Content;
using ZalbeRia.TechMobile.Core.Services.Interfaces;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;

namespace ZalbeRia.TechMobile.AndroidPhone.LongRunningTasks
{
    public class LongRunningTaskService : ILongRunningTaskService
    {
        private Activity _topActivity;
        private Intent _intent;

        public void Run(string longRunningTaskName)
        {
            var iMvxCurrentTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
            _topActivity = iMvxCurrentTopActivity.Activity;

            switch (longRunningTaskName)
            {
                case "SendLogs":
                    _intent = new Intent(_topActivity, typeof(SendLogsLRT));
                    break;

                case "MainMenuSync":
                    _intent = new Intent(_topActivity, typeof(MainMenuSyncLRT));
                    break;

                // Unknown names return without starting anything. The earlier intent stays, so
                // Stop still targets the previous service, though the activity field has already
                // been replaced.
                default:
                    return;
            }

            if (_intent != null)
                _topActivity.StartService(_intent);
        }

        public void Stop()
        {
            // Stops the service the last known name started. Before any, this does nothing.
            if (_intent != null)
                _topActivity.StopService(_intent);
        }
    }
}
