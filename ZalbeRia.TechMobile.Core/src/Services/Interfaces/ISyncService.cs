/*
 * Declares one asynchronous operation that syncs the offline queue.
 */
using System.Threading.Tasks;

namespace ZalbeRia.TechMobile.Core.Services.Interfaces
{
    public interface ISyncService
    {
        Task SyncOfflineQueueAsync();
    }
}
