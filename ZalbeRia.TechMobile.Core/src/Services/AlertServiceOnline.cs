/*
 * Fetches the current alerts from the server, merges them into the local Alert table and exposes
 * the whole table through GetAlerts. A server alert that matches a stored row by ReferenceID
 * updates that row but keeps its local Id and IsLook. Other server alerts are inserted, and stored
 * rows the server no longer sends are kept.
 */
using AutoMapper;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZalbeRia.TechMobile.Core.Services
{
    public class AlertServiceOnline : IAlertService
    {
        private readonly ICommunicationService _communicationService;
        private readonly IRepository _repository;
        private List<Alert> _alerts;

        /// <summary>
        /// Resolved from the container on every access, so each sync reads the current token.
        /// </summary>
        public IAppContext AppContext => Mvx.Resolve<IAppContext>();

        public AlertServiceOnline(ICommunicationService communicationService,
            IRepository repository)
        {
            _communicationService = communicationService;
            _repository = repository;
            _alerts = new List<Alert>();
        }

        public async Task SynchronizeAsync()
        {
            _alerts.Clear();

            var request = new GetAlertsRequest
            {
                Token = AppContext.Token
            };
            var incommingAlerts = await _communicationService
                .GetAsync<GetAlertsRequest, List<Contracts.Dtos.AlertDto>>(
                request);

            var serverAlerts = incommingAlerts
                .Select(Mapper.Map<Contracts.Dtos.AlertDto, Alert>)
                .ToList();

            var dbAlerts = await _repository.GetAllAsync<Alert>();

            foreach (var serverAlert in serverAlerts)
            {
                serverAlert.LastSyncTimeStamp = DateTime.Now;
                var dbAlert = dbAlerts
                    .FirstOrDefault(x => x.ReferenceID == serverAlert.ReferenceID);
                if (dbAlert != null)
                {
                    // Example: the store holds "A" with IsLook true and the server sends "A" and
                    // "B". A is updated with IsLook still true, and B is inserted.
                    serverAlert.IsLook = dbAlert.IsLook;
                    serverAlert.Id = dbAlert.Id;

                    await _repository.UpdateAsync(serverAlert);
                    continue;
                }
                await _repository.InsertAsync(serverAlert);
            }
            _alerts = await _repository.GetAllAsync<Alert>();
        }

        public List<Alert> GetAlerts()
        {
            return _alerts;
        }
    }
}
