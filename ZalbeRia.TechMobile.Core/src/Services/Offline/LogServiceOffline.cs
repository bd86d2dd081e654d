/*
 * Offline ILogService. Sending to the server does nothing and completes at once, while inserting
 * writes the log row through the repository.
 */
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Services.Interfaces;

namespace ZalbeRia.TechMobile.Core.Services.Offline
{
    /// <summary>
    /// Keeps the logs locally; they are sent by the online service.
    /// </summary>
    public class LogServiceOffline : ILogService
    {
        private readonly IRepository _repository;

        public LogServiceOffline(IRepository repository)
        {
            _repository = repository;
        }

        public Task SendLogsToServerAsync()
        {
            // A completed task lets callers await this without any network work.
            return Task.CompletedTask;
        }

        public Task InsertAsync(Log log)
        {
            return _repository.InsertAsync(log);
        }
    }
}
