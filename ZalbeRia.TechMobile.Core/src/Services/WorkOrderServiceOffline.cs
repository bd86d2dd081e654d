/*
 * Serves work orders from the local repository and stores outgoing actions as OfflineQueue rows
 * instead of sending them. The caches stay empty until SynchronizeAsync loads the orders available
 * for sync into _workOrders and groups them into per-filter lists, which GetWorkOrders,
 * GetWorkOrdersByFilter and TotalOfflineWOs read. Check-in and check-out build the online
 * requests, then serialize and queue them. Accept, confirm, decline and lookup by database id
 * throw.
 */
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using System.Threading.Tasks;
using System.Linq;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using AutoMapper;
using MvvmCross.Platform;
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using Newtonsoft.Json;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using System.Threading;
using ZalbeRia.TechMobile.Core.Messages;
using MvvmCross.Plugins.Messenger;
using ZalbeRia.TechMobile.Core.Extensions;

namespace ZalbeRia.TechMobile.Core.Services
{
    public class WorkOrderServiceOffline : IWorkOrderService
    {
        private readonly IRepository _repository;
        private readonly IAppContext _appContext;
        private List<WorkOrder> _workOrders;
        /// <summary>
        /// Maps each filter name to its matching orders, sorted by service date; one order can
        /// appear under several filters.
        /// </summary>
        private Dictionary<string, List<WorkOrder>> _workOrdersByFilters;
        private readonly ICommunicationService _communicationService;

        public int OfflineSyncedCount { get; set; }

        /// <summary>
        /// Counts over the merged, de-duplicated list, so an order listed under several filters is
        /// counted once.
        /// </summary>
        public int TotalOfflineWOs
        {
            get { return GetWorkOrders().Count(x => x.IsAvailableForSync); }
        }

        public WorkOrderServiceOffline(IRepository repository, IAppContext appContext, ICommunicationService communicationService)
        {
            _repository = repository;
            _appContext = appContext;
            _communicationService = communicationService;

            _workOrders = new List<WorkOrder>();
            _workOrdersByFilters = new Dictionary<string, List<WorkOrder>>();
        }

        /// <summary>
        /// Merges the filter lists and keeps the first order seen for each ServerWorkOrderId: order
        /// A under two filters plus order B under one gives [A, B]. Orders with empty Filters are
        /// in no list and are never returned. Any exception is swallowed, and whatever was merged
        /// so far is returned.
        /// </summary>
        public List<WorkOrder> GetWorkOrders()
        {
           List<WorkOrder> allWOs = new List<WorkOrder>();
           try
           {
                foreach (string filter in _workOrdersByFilters.Keys)
                      foreach (var workOrder in _workOrdersByFilters[filter])
                           if (!allWOs.All(x => x.ServerWorkOrderId != workOrder.ServerWorkOrderId)) continue;
                           else allWOs.Add(workOrder);
           }
           catch (System.Exception) {}
           
           return allWOs;
        }

        public async Task SynchronizeAsync()
        {
            // The dictionary is replaced rather than cleared, so lists that GetWorkOrdersByFilter
            // handed out earlier keep their old contents.
            _workOrdersByFilters = new Dictionary<string, List<WorkOrder>>();
            _workOrders = await _repository.GetAllWithChildrenAsync<WorkOrder>();
            _workOrders = _workOrders.Where(x => x.IsAvailableForSync).ToList();

            foreach (var filter in WorkOrdersOutlineFilterType.GetFiltersOffline())
            {
                // Contains is a substring test on the Filters text, so an order goes under every
                // filter whose name appears anywhere in that text.
                var filterList = _workOrders.Where(a => !string.IsNullOrEmpty(a.Filters) && a.Filters.Contains(filter)).OrderBy(x => x.ServiceDate).ToList();
                _workOrdersByFilters.Add(filter, filterList);

                _appContext.ViewBag.AddOrUpdate(filter, filterList.Count);
            }
        }

        /// <summary>
        /// Returns the cached list itself, so a caller's changes show up in later calls. An unknown
        /// filter gives a new empty list.
        /// </summary>
        public List<WorkOrder> GetWorkOrdersByFilter(string filter)
        {
            try
            {
                return _workOrdersByFilters[filter];
            }
            catch
            {
                return new List<WorkOrder>();
            }
        }

        /// <summary>
        /// Reloads the order by its local database Id and swaps it in _workOrders. The filter lists
        /// keep the old instance until SynchronizeAsync runs again.
        /// </summary>
        public async Task<WorkOrder> SyncWorkOrderByIdAsync(string id)
        {
            var oldWorkOrder = _workOrders.FirstOrDefault(a => a.ServerWorkOrderId == id);
            var adjustedWorkOrder = await _repository.GetWithChildrenAsync<WorkOrder>(oldWorkOrder.Id);
            _workOrders.Remove(oldWorkOrder);
            _workOrders.Add(adjustedWorkOrder);
            return adjustedWorkOrder;
        }

        public Task<WorkOrder> AcceptWorkOrder(string serverWorkOrderId)
        {
            throw new System.NotSupportedException(Translater.T(LocalizeKey.OperationDisallowedByLevel10));
        }

        public Task<WorkOrder> ConfirmWorkOrder(string serverWorkOrderId, string confirmationType)
        {
            throw new System.Exception(Translater.T(LocalizeKey.OperationDisallowedByLevel10));
        }

        public Task<WorkOrder> DeclineWorkOrder(string serverWorkOrderId)
        {
            throw new System.NotSupportedException(Translater.T(LocalizeKey.OperationDisallowedByLevel10));
        }

        /// <summary>
        /// Reads from the repository, not the cache, and throws when no row has this server id. The
        /// result is marked ready for check-out and becomes the current work order.
        /// </summary>
        public async Task<WorkOrder> GetWorkOrderByIdAsync(string serverWorkOrderId, bool fromDetails = false)
        {
            var result = (await _repository.GetAllWithChildrenAsync<WorkOrder>(x => x.ServerWorkOrderId == serverWorkOrderId)).First();
            result.CanCheckOut = true;
            _appContext.CurrentWorkOrder = result;
            return result;
        }

        public Task<WorkOrder> GetWorkOrderByIdAsync(int dbWorkOrderId)
        {
            throw new System.Exception(Translater.T(LocalizeKey.OperationDisallowedByLevel10));
        }

        /// <summary>
        /// First throws unless the order is in the synchronized list. The check-in is applied in
        /// memory first, then the request is queued, and only then is the order saved.
        /// </summary>
        public async Task<WorkOrder> CheckInWorkOrder(string serverWorkOrderId)
        {
            var workOrder = _workOrders.First(a => a.ServerWorkOrderId == serverWorkOrderId);
            workOrder.IsCheckedIn = true;
            workOrder.StartServiceDate = System.DateTime.Now;

            CheckInToWorkOrderRequest checkInToWorkOrderRequest = new CheckInToWorkOrderRequest
            {
                ReferenceID = serverWorkOrderId,
                Token = _appContext.Token
            };
            // Serialized now with the current token, so the queued text can be sent later without
            // rebuilding the request.
            var checkInToWorkOrderRequestRpc = _communicationService.PrepareSerializedRpcRequiest(checkInToWorkOrderRequest);

            OfflineQueue offlineQueue = new OfflineQueue
            {
                Endpoint = checkInToWorkOrderRequest.Endpoint,
                ServerEntityId = serverWorkOrderId,
                EntityType = "WorkOrder",
                RequestPayload = checkInToWorkOrderRequestRpc
            };
            await _repository.InsertAsync(offlineQueue);

            await _repository.UpdateWithChildrenAsync(workOrder);
            return workOrder;
        }

        /// <summary>
        /// Rebuilds the check-out form from the response JSON stored on the order and appends each
        /// entered field as a label/value pair.
        /// </summary>
        public async Task CheckOutWorkOrder(WorkOrder workOrder, List<CheckOutFormElement> fields, List<OverageDto> overages)
        {
            var dto = Mapper.Map<GetCheckOutFormResponse, CustomFormDto>(JsonConvert.DeserializeObject<GetCheckOutFormResponse>(workOrder.CheckOutData.GetCheckOutFormResponseJsonSerialized));

            foreach (CheckOutFormElement checkElement in fields)
            {
                dto.FormValues.Add(new KeyVal(checkElement.Label, checkElement.Value));
            }

            var request = new SubmitCheckOutFormRequest
            {
                CustomForm = dto,
                Token = _appContext.Token,
                Overages = overages,
                TimeOnsiteMinutes = workOrder.TimeOnSite,
                Status = workOrder.CheckOutData.Status,
                ReferenceID = workOrder.ServerWorkOrderId
            };
            var rpc = _communicationService.PrepareSerializedRpcRequiest(request);

            // Keyed by the app context's current server id, while the request's ReferenceID uses
            // the order's own ServerWorkOrderId.
            OfflineQueue offlineQueue = new OfflineQueue
            {
                Endpoint = request.Endpoint,
                ServerEntityId = _appContext.CurrentServerWorkOrderId,
                EntityType = "WorkOrder",
                RequestPayload = rpc
            };
            await _repository.InsertAsync(offlineQueue);

            // Deletes the local row; the cached lists are not updated here.
            await Mvx.Resolve<IRepository>().DeleteAsync(workOrder);
        }

        public Task<List<WorkOrderFile>> GetDocumentsById(string serverWorkOrderId)
        {
            // The lookup runs before Task.Run, so the task only returns that order's stored file
            // list.
            var workOrder = _workOrders.FirstOrDefault(a => a.ServerWorkOrderId == serverWorkOrderId);
            return Task.Run(() =>
            {
                return workOrder.WorkOrderFiles;
            });
        }

        public async Task UpdateWorkOrderAsync(WorkOrder workOrder)
        {
            await _repository.UpdateAsync(workOrder);
            // Rebuilds _workOrders from the filter lists, so orders that match no filter drop out
            // of it.
            _workOrders = GetWorkOrders();
        }

        /// <summary>
        /// No database work happens here: the offline count is recorded and published as both
        /// values of a SyncWOEvent. The token only keeps the work from starting.
        /// </summary>
        public Task SynchronizeToDbAsync(CancellationToken token)
        {
            return Task.Run(() =>
            {
                OfflineSyncedCount = TotalOfflineWOs;
                Mvx.Resolve<IMvxMessenger>().Publish(new SyncWOEvent(OfflineSyncedCount, OfflineSyncedCount));
            }, token);
        }
    }
}
