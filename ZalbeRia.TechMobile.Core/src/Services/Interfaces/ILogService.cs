/*
 * Stores log entries and sends the stored logs to the server, both asynchronously.
 */
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Services.Interfaces
{
    public interface ILogService
    {
        Task SendLogsToServerAsync();

        Task InsertAsync(Log log);
    }
}
