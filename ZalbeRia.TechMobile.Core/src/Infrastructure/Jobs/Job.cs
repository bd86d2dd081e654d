/*
 * Base for background jobs. ExecuteJob runs Execute once, or for repeatable jobs calls it again
 * and again, waiting GetRepetitionIntervalTime milliseconds between runs until the token source it
 * passes in is cancelled. Subclasses end the loop by cancelling that source. The cancellation, and
 * any exception escaping the loop, are swallowed, so ExecuteJob returns quietly.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.Infrastructure.Logging;

namespace ZalbeRia.TechMobile.Core.Infrastructure.Jobs
{
    public abstract class Job
    {
        public abstract string GetName();
        protected abstract void Execute(CancellationTokenSource token);
        public abstract bool IsRepeatable();
        public virtual object GetParameters()
        {
            return null;
        }
        public void ExecuteJob()
        {
            // One source per ExecuteJob call, shared by every Execute run so that a job can stop
            // its own loop.
            var cancellationTokenSource = new CancellationTokenSource();
            try
            {
                if (IsRepeatable())
                {
                    while (true)
                    {
                        if (cancellationTokenSource.Token.IsCancellationRequested)
                        {
                            cancellationTokenSource.Token.ThrowIfCancellationRequested();
                        }
                        try
                        {
                            Execute(cancellationTokenSource);
                        }
                        catch (Exception exception)
                        {
                            // A failed run is logged and the job runs again after the interval.
                            Mvx.Resolve<ILogger>().Exception(exception);
                        }
                        // The wait watches the token, so a cancel made inside Execute or during
                        // the delay throws OperationCanceledException, which the outer catch
                        // absorbs.
                        Task.Delay(GetRepetitionIntervalTime(), cancellationTokenSource.Token).Wait(cancellationTokenSource.Token);
                    }
                }
                else
                {
                    // An exception from a one-shot job is not logged; the outer catch discards it.
                    Execute(cancellationTokenSource);
                }
            }
            catch (Exception)
            {
            }
        }

        public abstract int GetRepetitionIntervalTime();
    }
}
