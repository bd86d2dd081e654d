/*
 * Declares asynchronous operations on deliverables tied to work orders: listing and adding them by
 * server work order id, loading one, saving, sending, sending a signature, submitting with
 * check-out form fields, and submitting all unsent ones for a work order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Services
{
    /// <summary>
    ///     Interface for the Deliverable service.
    /// </summary>
    public interface IDeliverableService
    {
        Task<List<Deliverable>> GetDeliverablesByWorkOderId(string serverWorkOrderId);

        Task<Deliverable> AddDeliverableToWorkOrer(Deliverable deliverable, string serverWorkOrderId);

        /// <summary>
        /// Takes a numeric deliverable id, unlike the string server work order ids used elsewhere.
        /// </summary>
        Task<Deliverable> GetDeliverablesById(int deliverableId);

        Task<Deliverable> SaveDeliverable(Deliverable deliverable);

        Task SendDeliverable(Deliverable deliverable);

        Task SubmitCheckOutDeliverable(Deliverable deliverable, List<CheckOutFormElement> fields);

        Task SendSignature(Deliverable deliverable);

        Task SubmitUnsentDeliverables(string serverWorkOrderId);
    }
}
