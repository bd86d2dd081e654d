using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Infrastructure.Logging;
using ZalbeRia.TechMobile.Core.JsonRpc;
using ZalbeRia.TechMobile.Core.Services.Interfaces;

namespace ZalbeRia.TechMobile.Core.Services.Online
{
    public class SyncServiceOnline : ISyncService
    {
        private readonly IRepository _repository;
        private readonly ICommunicationService _communicationService;

        public SyncServiceOnline(IRepository repository, ICommunicationService communicationService)
        {
            _repository = repository;
            _communicationService = communicationService;
        }

        /// <summary>
        /// Each row is removed once it went through. A request the server rejects is dropped too,
        /// as sending it again would not change the answer. A lost connection stops the replay,
        /// keeps the rest and switches offline, so the queue goes up once the server answers.
        /// </summary>
        public async Task SyncOfflineQueueAsync()
        {
            var queue = (await _repository.GetAllAsync<OfflineQueue>()).OrderBy(x => x.Id);

            foreach (var item in queue)
            {
                try
                {
                    await _communicationService.GetQueueAsync(item.Endpoint, item.RequestPayload);
                }
                catch (RpcCustomException exception)
                {
                    Mvx.Resolve<ILogger>().Exception(exception);
                }
                catch (RpcClientUnknownException)
                {
                    _communicationService.GoOffline();
                    return;
                }

                await _repository.DeleteAsync(item);
            }
        }
    }
}
