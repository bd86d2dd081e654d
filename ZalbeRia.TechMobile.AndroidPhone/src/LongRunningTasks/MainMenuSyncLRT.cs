/*
 * Android service that runs the main-menu sync off the UI thread. Each start command launches a
 * task that syncs work orders to the database and then all documents. It logs any exception and in
 * every case clears the app context's background-sync flag. OnDestroy cancels the token source of
 * the latest start.
 */
using Android.App;
using Android.Content;
using Android.OS;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Infrastructure.Logging;
using ZalbeRia.TechMobile.Core.Services;
using MvvmCross.Platform;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZalbeRia.TechMobile.AndroidPhone.LongRunningTasks
{
    [Service]
    public class MainMenuSyncLRT : Service
    {
        private CancellationTokenSource _cts;

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // A new source for each start command. Only the last one is kept, so earlier runs can
            // no longer be cancelled.
            _cts = new CancellationTokenSource();
            Task.Run(() => 
            {
                try
                {
                    // Wait blocks the worker thread, so documents sync only after work orders
                    // finish. A failure here skips the document step.
                    Mvx.Resolve<IWorkOrderService>().SynchronizeToDbAsync(_cts.Token).Wait();
                    Mvx.Resolve<IDocumentService>().SyncronizeAllDocumentsAsync(_cts.Token).Wait();
                }
                catch (Exception ex)
                {
                    Mvx.Resolve<ILogger>().Exception(ex);
                }
                finally
                {
                    Mvx.Resolve<IAppContext>().IsBackgroundSyncStarted = false;
                }
            }, _cts.Token);

            return base.OnStartCommand(intent, flags, startId);
        }

        public override void OnDestroy()
        {
            if (_cts != null)
            {
                _cts.Token.ThrowIfCancellationRequested();
                _cts.Cancel();
            }

            base.OnDestroy();
        }
    }
}
