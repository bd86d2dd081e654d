/*
 * Serves alerts from local storage only: SynchronizeAsync reloads every stored Alert row into the
 * list that GetAlerts returns.
 */
using System;
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using System.Threading.Tasks;

namespace ZalbeRia.TechMobile.Core.Services
{
    public class AlertServiceOffline : IAlertService
    {
        private readonly IRepository _repository;
        private List<Alert> _alerts;

        public AlertServiceOffline(IRepository repository)
        {
            _repository = repository;
            _alerts = new List<Alert>();
        }

        public async Task SynchronizeAsync()
        {
            // Clear empties the list instance that earlier callers got from GetAlerts, before the
            // field is replaced with a new list.
            _alerts.Clear();
            _alerts = await _repository.GetAllAsync<Alert>();
        }

        public List<Alert> GetAlerts()
        {
            return _alerts;
        }
    }
}
