namespace ZalbeRia.TechMobile.Core.Services.Interfaces
{
    /// <summary>
    ///     Defines an interface for long running tasks to implement
    /// </summary>
    public interface ILongRunningTaskService
    {
        /// <summary>
        /// Starts the named background task; Stop ends the task that is running.
        /// </summary>
        void Run(string longRunningTaskName);

        void Stop();
    }
}
