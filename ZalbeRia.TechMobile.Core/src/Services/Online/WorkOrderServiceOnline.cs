using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Contracts.Messages;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Extensions;
using ZalbeRia.TechMobile.Core.Messages;

namespace ZalbeRia.TechMobile.Core.Services.Online
{
    /// <summary>
    /// Work orders from the server. The outline is held in memory; an order kept for offline work
    /// (IsAvailableForSync) is also stored locally, with its children, each time its detail is read.
    /// </summary>
    public class WorkOrderServiceOnline : IWorkOrderService
    {
        private readonly IRepository _repository;
        private readonly IAppContext _appContext;
        private readonly ICommunicationService _communicationService;
        // Detail reads of several screens overlap; their local writes go one at a time.
        private readonly SemaphoreSlim _storeLock = new SemaphoreSlim(1, 1);
        private List<WorkOrder> _workOrders;
        private Dictionary<string, List<WorkOrder>> _workOrdersByFilters;

        public int OfflineSyncedCount { get; set; }

        public int TotalOfflineWOs
        {
            get { return GetWorkOrders().Count(x => x.IsAvailableForSync); }
        }

        public WorkOrderServiceOnline(IRepository repository, IAppContext appContext, ICommunicationService communicationService)
        {
            _repository = repository;
            _appContext = appContext;
            _communicationService = communicationService;

            _workOrders = new List<WorkOrder>();
            _workOrdersByFilters = new Dictionary<string, List<WorkOrder>>();
        }

        public List<WorkOrder> GetWorkOrders()
        {
            return _workOrders;
        }

        public List<WorkOrder> GetWorkOrdersByFilter(string filter)
        {
            List<WorkOrder> result;
            return filter != null && _workOrdersByFilters.TryGetValue(filter, out result) ? result : new List<WorkOrder>();
        }

        public async Task SynchronizeAsync()
        {
            var digests = await _communicationService.GetAsync<GetWorkOrdersOutlineRequest, List<WorkOrderDigestDto>>(
                new GetWorkOrdersOutlineRequest { Token = _appContext.Token });

            _workOrders = digests.Select(Mapper.Map<WorkOrderDigestDto, WorkOrder>).ToList();
            GroupByFilters();
        }

        public async Task<WorkOrder> SyncWorkOrderByIdAsync(string id)
        {
            return await LoadAsync(id);
        }

        public async Task<WorkOrder> AcceptWorkOrder(string serverWorkOrderId)
        {
            await SendAsync(new AcceptWorkOrderRequest { Token = _appContext.Token, ReferenceID = serverWorkOrderId, Acceptance = AcceptenceType.Accept });
            return await GetWorkOrderByIdAsync(serverWorkOrderId);
        }

        public async Task<WorkOrder> ConfirmWorkOrder(string serverWorkOrderId, string confirmationType)
        {
            await SendAsync(new ConfirmWorkOrderRequest { Token = _appContext.Token, ReferenceID = serverWorkOrderId, ConfirmationType = confirmationType });
            return await GetWorkOrderByIdAsync(serverWorkOrderId);
        }

        /// <summary>
        /// The declined order leaves the lists and the local store.
        /// </summary>
        public async Task<WorkOrder> DeclineWorkOrder(string serverWorkOrderId)
        {
            await SendAsync(new AcceptWorkOrderRequest { Token = _appContext.Token, ReferenceID = serverWorkOrderId, Acceptance = AcceptenceType.Decline });

            var workOrder = _workOrders.FirstOrDefault(x => x.ServerWorkOrderId == serverWorkOrderId);
            await _storeLock.WaitAsync();
            try
            {
                foreach (var local in await _repository.GetAllWithChildrenAsync<WorkOrder>(x => x.ServerWorkOrderId == serverWorkOrderId))
                    await _repository.DeleteAsync(local);
            }
            finally
            {
                _storeLock.Release();
            }
            Cache(serverWorkOrderId, null);
            return workOrder;
        }

        public async Task<WorkOrder> GetWorkOrderByIdAsync(string serverWorkOrderId, bool fromDetails = false)
        {
            var result = await LoadAsync(serverWorkOrderId);
            _appContext.CurrentWorkOrder = result;
            return result;
        }

        public Task<WorkOrder> GetWorkOrderByIdAsync(int dbWorkOrderId)
        {
            return _repository.GetWithChildrenAsync<WorkOrder>(dbWorkOrderId);
        }

        public async Task<WorkOrder> CheckInWorkOrder(string serverWorkOrderId)
        {
            await SendAsync(new CheckInToWorkOrderRequest { ReferenceID = serverWorkOrderId, Token = _appContext.Token });
            return await GetWorkOrderByIdAsync(serverWorkOrderId);
        }

        /// <summary>
        /// The form is rebuilt from the stored form response with the entered values appended, as
        /// offline. Reading the order afterwards drops its local copy, since a checked-out order is
        /// not kept for offline work.
        /// </summary>
        public async Task CheckOutWorkOrder(WorkOrder workOrder, List<CheckOutFormElement> fields, List<OverageDto> overages)
        {
            var dto = Mapper.Map<GetCheckOutFormResponse, CustomFormDto>(JsonConvert.DeserializeObject<GetCheckOutFormResponse>(workOrder.CheckOutData.GetCheckOutFormResponseJsonSerialized));

            foreach (CheckOutFormElement checkElement in fields)
            {
                dto.FormValues.Add(new KeyVal(checkElement.Label, checkElement.Value));
            }

            await SendAsync(new SubmitCheckOutFormRequest
            {
                CustomForm = dto,
                Token = _appContext.Token,
                Overages = overages,
                TimeOnsiteMinutes = workOrder.TimeOnSite,
                Status = workOrder.CheckOutData.Status,
                ReferenceID = workOrder.ServerWorkOrderId
            });

            await LoadAsync(workOrder.ServerWorkOrderId);
        }

        public async Task<List<WorkOrderFile>> GetDocumentsById(string serverWorkOrderId)
        {
            return (await LoadAsync(serverWorkOrderId)).WorkOrderFiles;
        }

        public async Task UpdateWorkOrderAsync(WorkOrder workOrder)
        {
            await _repository.UpdateAsync(workOrder);
        }

        /// <summary>
        /// Stores every order of the outline that is kept for offline work, reporting the progress
        /// through SyncWOEvent, then drops local orders the outline no longer keeps.
        /// </summary>
        public async Task SynchronizeToDbAsync(CancellationToken token)
        {
            var available = GetWorkOrders().Where(x => x.IsAvailableForSync).ToList();
            OfflineSyncedCount = 0;

            foreach (var workOrder in available)
            {
                token.ThrowIfCancellationRequested();
                await LoadAsync(workOrder.ServerWorkOrderId);
                Mvx.Resolve<IMvxMessenger>().Publish(new SyncWOEvent(++OfflineSyncedCount, available.Count));
            }

            await _storeLock.WaitAsync();
            try
            {
                foreach (var local in await _repository.GetAllWithChildrenAsync<WorkOrder>())
                    if (available.All(x => x.ServerWorkOrderId != local.ServerWorkOrderId))
                        await _repository.DeleteAsync(local);
            }
            finally
            {
                _storeLock.Release();
            }
        }

        /// <summary>
        /// A reply whose Response holds "error" is a refusal, shown to the user with its details.
        /// </summary>
        private async Task SendAsync<TRequest>(TRequest request) where TRequest : RequestBase
        {
            var response = await _communicationService.GetAsync<TRequest, ResultResponse>(request);
            if (response.Response == null || response.Response.ToLower().Contains("error"))
                throw new ServiceCustomException(response.ResponseDetails);
        }

        /// <summary>
        /// Reads the order's detail and check-out forms and puts the order in the lists. An order
        /// kept for offline work is merged into its local copy, which is returned as read back; a
        /// local copy of any other order is deleted.
        /// </summary>
        private async Task<WorkOrder> LoadAsync(string serverWorkOrderId)
        {
            var detail = await _communicationService.GetAsync<GetWorkOrderDetailRequest, GetWorkOrderDetailResponse>(
                new GetWorkOrderDetailRequest { Token = _appContext.Token, ReferenceID = serverWorkOrderId });

            var workOrder = Mapper.Map<GetWorkOrderDetailResponse, WorkOrder>(detail);
            workOrder.ServiceLocation = Mapper.Map<LocationDto, Location>(detail.ServiceLocation);
            workOrder.Deliverables = Mapper.Map<List<Deliverable>>(detail.Deliverables);
            workOrder.Milestones = Mapper.Map<List<Milestone>>(detail.Milestones);
            workOrder.WorkOrderFiles = Mapper.Map<List<WorkOrderFile>>(detail.WorkOrderFiles);
            workOrder.CheckOutData = await GetCheckOutDataAsync("WORKORDER", serverWorkOrderId);
            foreach (var deliverable in workOrder.Deliverables.Where(x => x.customFormID > 0))
                deliverable.CheckOutData = await GetCheckOutDataAsync("DELIVERABLE", deliverable.DeliverableID);

            await _storeLock.WaitAsync();
            try
            {
                var local = (await _repository.GetAllWithChildrenAsync<WorkOrder>(x => x.ServerWorkOrderId == serverWorkOrderId)).FirstOrDefault();
                if (workOrder.IsAvailableForSync)
                {
                    await StoreAsync(workOrder, local);
                    workOrder = (await _repository.GetAllWithChildrenAsync<WorkOrder>(x => x.ServerWorkOrderId == serverWorkOrderId)).First();
                }
                else if (local != null)
                {
                    await _repository.DeleteAsync(local);
                }
            }
            finally
            {
                _storeLock.Release();
            }

            Cache(serverWorkOrderId, workOrder);
            return workOrder;
        }

        /// <summary>
        /// The form response is kept as the server sent it; it parses as a FormWrapper too.
        /// </summary>
        private async Task<CheckOutData> GetCheckOutDataAsync(string referenceType, string referenceId)
        {
            var json = await _communicationService.GetAsync<GetCheckOutFormRequest, JObject>(
                new GetCheckOutFormRequest { Token = _appContext.Token, ReferenceType = referenceType, ReferenceID = referenceId });
            var form = json.ToObject<GetCheckOutFormResponse>();
            var serialized = json.ToString(Formatting.None);

            return new CheckOutData
            {
                GetCheckOutFormResponseJsonSerialized = serialized,
                FormJsonSerialized = serialized,
                PhoneNumber = form.PhoneNumber,
                PhoneMessage = form.PhoneMessage,
                Status = form.Status
            };
        }

        /// <summary>
        /// Writes a fresh order over its local copy, keeping the ids of the rows that stay, so that
        /// ids screens hold remain valid. Supplemental items, photos and comments taken on the
        /// device, the notification flag and the paths of downloaded documents are kept.
        /// </summary>
        private async Task StoreAsync(WorkOrder workOrder, WorkOrder local)
        {
            if (local == null)
            {
                await _repository.InsertWithChildrenAsync(workOrder);
                return;
            }

            workOrder.Id = local.Id;
            workOrder.IsBeforeExpiredNotificatioinSent = local.IsBeforeExpiredNotificatioinSent;

            // The location and the check-out forms hold nothing of the device's, so they are
            // replaced.
            foreach (var old in new BaseEntity[] { local.ServiceLocation, local.CheckOutData }
                .Concat(local.Deliverables.Select(x => x.CheckOutData)).Where(x => x != null))
                await _repository.DeleteAsync(old);
            await _repository.InsertAsync(workOrder.ServiceLocation);
            await _repository.InsertAsync(workOrder.CheckOutData);
            foreach (var deliverable in workOrder.Deliverables.Where(x => x.CheckOutData != null))
            {
                await _repository.InsertAsync(deliverable.CheckOutData);
                deliverable.CheckOutDataId = deliverable.CheckOutData.Id;
            }

            workOrder.Deliverables.AddRange(local.Deliverables.Where(x => string.IsNullOrEmpty(x.DeliverableID)));
            await MergeAsync(workOrder.Deliverables, local.Deliverables, x => string.IsNullOrEmpty(x.DeliverableID) ? "#" + x.Id : x.DeliverableID, (old, item) =>
            {
                if (string.IsNullOrEmpty(old.PhotoFormatBase64)) return;
                item.PhotoFormatBase64 = old.PhotoFormatBase64;
                item.Comment = old.Comment;
            });
            await MergeAsync(workOrder.Milestones, local.Milestones, x => x.MilestoneId, null);
            await MergeAsync(workOrder.WorkOrderFiles, local.WorkOrderFiles, x => x.Url, (old, item) => item.LocalFilePath = old.LocalFilePath);
            await MergeAsync(workOrder.ProgressNotes, local.ProgressNotes, x => x.CreateDate + x.Author + x.Description, null);

            // Sets the keys of the one-to-one rows and of every child to this order.
            await _repository.UpdateWithChildrenAsync(workOrder);
        }

        /// <summary>
        /// A fresh row takes the id of the local row with the same key and is written over it; new
        /// rows are inserted and local rows with no fresh match are deleted.
        /// </summary>
        private async Task MergeAsync<T>(List<T> fresh, List<T> local, Func<T, string> key, Action<T, T> keep) where T : BaseEntity, new()
        {
            foreach (var item in fresh)
            {
                var old = local.FirstOrDefault(x => key(x) == key(item));
                if (old == null)
                {
                    await _repository.InsertAsync(item);
                    continue;
                }
                item.Id = old.Id;
                keep?.Invoke(old, item);
                await _repository.UpdateAsync(item);
            }

            foreach (var old in local.Where(x => fresh.All(f => key(f) != key(x))))
                await _repository.DeleteAsync(old);
        }

        private void Cache(string serverWorkOrderId, WorkOrder workOrder)
        {
            var workOrders = _workOrders.Where(x => x.ServerWorkOrderId != serverWorkOrderId).ToList();
            if (workOrder != null)
                workOrders.Add(workOrder);
            _workOrders = workOrders;
            GroupByFilters();
        }

        /// <summary>
        /// Rebuilds the lists from the orders' Filters and publishes each list's size in the
        /// ViewBag.
        /// </summary>
        private void GroupByFilters()
        {
            var workOrdersByFilters = new Dictionary<string, List<WorkOrder>>();
            foreach (var filter in WorkOrdersOutlineFilterType.GetFilters())
            {
                var filterList = _workOrders.Where(a => !string.IsNullOrEmpty(a.Filters) && a.Filters.Contains(filter)).OrderBy(x => x.ServiceDate).ToList();
                workOrdersByFilters.Add(filter, filterList);
                _appContext.ViewBag.AddOrUpdate(filter, filterList.Count);
            }
            _workOrdersByFilters = workOrdersByFilters;
        }
    }
}
