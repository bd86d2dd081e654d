/*
 * Repeating job that polls the server once a second while the app is offline. If the app context
 * already reports online, it cancels the token and stops. If a connectivity request returns a
 * non-empty string, it marks the context online, clears IsMainMenuSynced and publishes
 * ConnectivityStateMessage(true), then cancels. Exceptions are swallowed so polling goes on.
 */
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Services;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using System;
using System.Threading;
using ZalbeRia.TechMobile.Core.Data;

namespace ZalbeRia.TechMobile.Core.Infrastructure.Jobs
{
    public class ConnectivityJob : Job
    {
        /// <summary>
        /// Resolved again on every access instead of being cached.
        /// </summary>
        private ICommunicationService _communicationService => Mvx.Resolve<ICommunicationService>();

        public override string GetName()
        {
            return this.GetType().Name;
        }

        protected override void Execute(CancellationTokenSource cts)
        {
            try
            {
                if (Mvx.Resolve<IAppContext>().IsOnline)
                {
                    // Cancelling makes the delay in Job.ExecuteJob throw, which ends the repeat
                    // loop.
                    cts.Cancel(true);
                    return;
                }
                var request = new ConnectivityRequest();
                var taskCheck = _communicationService.GetAsync<ConnectivityRequest, string>(request);
                taskCheck.Wait();

                // A null or empty reply counts as still offline, and the job tries again after the
                // interval.
                if (!string.IsNullOrEmpty(taskCheck.Result))
                {
                    Mvx.Resolve<IAppContext>().IsOnline = true;
                    Mvx.Resolve<IAppContext>().IsMainMenuSynced = false;
                    Mvx.Resolve<IMvxMessenger>().Publish(new ConnectivityStateMessage(true));
                    cts.Cancel(true);
                }
            }
            catch (Exception)
            {
            }
        }

        public override bool IsRepeatable()
        {
            return true;
        }

        public override int GetRepetitionIntervalTime()
        {
            return 1000;
        }
    }
}
