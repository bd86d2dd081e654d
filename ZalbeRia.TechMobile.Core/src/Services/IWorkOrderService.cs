using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Services
{
    /// <summary>
    ///     This services provides a logical abstraction for all work orders in the database and all operations that could be
    ///     done on them.
    /// </summary>
    public interface IWorkOrderService
    {
        /// <summary>
        /// How many orders the last offline sync pushed; it is settable so the sync code can reset
        /// it.
        /// </summary>
        int OfflineSyncedCount { get; set; }

        /// <summary>
        ///     Returns the specified workorders based on the work order id provided.
        /// </summary>
        /// <param name="fromDetails">true if request is coming from details - clear and set isDirty, false otherwisw</param>
        Task<WorkOrder> GetWorkOrderByIdAsync(string serverWorkOrderId, bool fromDetails = false);

        /// <summary>
        /// This overload takes the local database id, not the server id.
        /// </summary>
        Task<WorkOrder> GetWorkOrderByIdAsync(int dbWorkOrderId);

        /// <summary>
        ///     Returns WorkOrders
        /// </summary>
        List<WorkOrder> GetWorkOrders();

        /// <summary>
        ///     Returns WorkOrders with given Filter
        /// </summary>
        List<WorkOrder> GetWorkOrdersByFilter(string filter);

        /// <summary>
        ///     Synchronizes work orders with remote service. Will do a update or create on all work orders from remote.
        /// </summary>
        Task SynchronizeAsync();

        /// <summary>
        /// Fetches a single order from the server and updates its local copy.
        /// </summary>
        Task<WorkOrder> SyncWorkOrderByIdAsync(string id);

        /// <summary>
        ///     Accepts a work orders setting the status accordingly.
        /// </summary>
        Task<WorkOrder> AcceptWorkOrder(string serverWorkOrderId);

        /// <summary>
        ///     ConfirmWorkOrder  (when confirmationType == GFE, Washer, Dryer) sets response of the given order as accept and
        ///     sends to server.
        /// </summary>
        Task<WorkOrder> ConfirmWorkOrder(string serverWorkOrderId, string confirmationType);

        /// <summary>
        ///     Declines a work order, marking it as decline and removing all artifacts from device.
        /// </summary>
        Task<WorkOrder> DeclineWorkOrder(string serverWorkOrderId);

        /// <summary>
        ///     Assign check in time to the work order.
        /// </summary>
        Task<WorkOrder> CheckInWorkOrder(string serverWorkOrderId);

        /// <summary>
        ///     Assign check out time to the work order.
        /// </summary>
        Task CheckOutWorkOrder(WorkOrder workOrder, List<CheckOutFormElement> fields, List<OverageDto> overages);


        /// <summary>
        ///     Gets the documents from a serverWorkOrderId.
        /// </summary>
        Task<List<WorkOrderFile>> GetDocumentsById(string serverWorkOrderId);

        /// <summary>
        /// Persists the order's changes to the local database.
        /// </summary>
        Task UpdateWorkOrderAsync(WorkOrder workOrder);


        /// <summary>
        /// Writes the server's work orders into the local database; the token lets a long sync stop
        /// part way through.
        /// </summary>
        Task SynchronizeToDbAsync(CancellationToken token);

        /// <summary>
        /// The number of orders that were changed offline and are still waiting to reach the
        /// server.
        /// </summary>
        int TotalOfflineWOs { get; }
    }
}
