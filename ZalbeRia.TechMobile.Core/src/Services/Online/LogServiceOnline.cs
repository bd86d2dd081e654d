using System.Linq;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Services.Interfaces;

namespace ZalbeRia.TechMobile.Core.Services.Online
{
    public class LogServiceOnline : ILogService
    {
        private readonly IRepository _repository;
        private readonly ICommunicationService _communicationService;
        private readonly IAppContext _appContext;

        public LogServiceOnline(IRepository repository, ICommunicationService communicationService, IAppContext appContext)
        {
            _repository = repository;
            _communicationService = communicationService;
            _appContext = appContext;
        }

        /// <summary>
        /// Sends the stored logs in one request and deletes them once the server has taken them.
        /// The logs of earlier uploads are deleted without being sent, as each holds the logs it
        /// sent.
        /// </summary>
        public async Task SendLogsToServerAsync()
        {
            var logs = await _repository.GetAllAsync<Log>();
            var request = new SendLogsRequest { Token = _appContext.Token };
            request.Logs = logs.Where(x => x.Method != request.Endpoint).ToList();

            var response = await _communicationService.GetAsync<SendLogsRequest, ResultResponse>(request);
            if (response.Response.ToLower().Contains("error"))
                return;

            foreach (var log in logs)
                await _repository.DeleteAsync(log);
        }

        public Task InsertAsync(Log log)
        {
            return _repository.InsertAsync(log);
        }
    }
}
