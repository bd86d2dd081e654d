using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Services
{
    /// <summary>
    ///     Interface for the Alert service
    /// </summary>
    public interface IAlertService
    {
        /// <summary>
        /// Pulls alerts from the server into the local store.
        /// </summary>
        Task SynchronizeAsync();

        /// <summary>
        /// Reads alerts synchronously from the local store; it does not contact the server.
        /// </summary>
        List<Alert> GetAlerts();
    }
}
