using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Services.Interfaces;

namespace ZalbeRia.TechMobile.Core.Services.Offline
{
    public class SyncServiceOffline : ISyncService
    {
        /// <summary>
        /// Nothing can be replayed offline; the queue waits for the online service.
        /// </summary>
        public Task SyncOfflineQueueAsync()
        {
            return Task.CompletedTask;
        }
    }
}
