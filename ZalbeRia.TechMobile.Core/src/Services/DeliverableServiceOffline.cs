/*
 * Handles deliverables for work orders while offline. Local edits go straight to the repository.
 * Anything meant for the server is serialized into an OfflineQueue row keyed by the current server
 * work order id, instead of being sent. Deliverables are reached through the work order service,
 * which looks up the stored work order by its server id. Photo and signature uploads mark the
 * deliverable as submitted after queuing, while the checkout form is only queued.
 */
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Extensions;
using ZalbeRia.TechMobile.Core.Localization;
using MvvmCross.Platform;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using AutoMapper;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Services
{
    public class DeliverableServiceOffline : IDeliverableService
    {
        private readonly IRepository _repository;
        private readonly IAppContext _appContext;
        private readonly IWorkOrderService _workOrderService;
        private readonly ICommunicationService _communicationService;

        public DeliverableServiceOffline(IRepository repository,
            IAppContext appContext, 
            IWorkOrderService workOrderService,
            ICommunicationService communicationService)
        {
            _repository = repository;
            _appContext = appContext;
            _workOrderService = workOrderService;
            _communicationService = communicationService;
        }

        public async Task<Deliverable> AddDeliverableToWorkOrer(Deliverable deliverable, string serverWorkOrderId)
        {
            var workOrder = await _workOrderService.GetWorkOrderByIdAsync(serverWorkOrderId, false);
            // An Id of 0 means the work order has no local row, so nothing can be attached to it.
            if (workOrder.Id == 0)
            {
                throw new Exception("Work Order was not accepted or cheсked in.");
            }

            deliverable.WorkOrderId = workOrder.Id;
            deliverable.WorkOrder = workOrder;

            // Inserting with children stores the deliverable's related rows too; the work order is
            // then synced by its server id.
            await _repository.InsertWithChildrenAsync(deliverable);

            await _workOrderService.SyncWorkOrderByIdAsync(workOrder.ServerWorkOrderId);

            return deliverable;
        }

        public async Task<List<Deliverable>> GetDeliverablesByWorkOderId(string serverWorkOrderId)
        {
            var workOrder = await _workOrderService.GetWorkOrderByIdAsync(serverWorkOrderId, false);
						
						// Keeps deliverables without a custom form and form deliverables that have
						// no photo yet. For example, customFormID 0 is kept, 5 with an empty photo
						// is kept, 5 with a photo is dropped, and a negative id is dropped.
						return workOrder.Deliverables.Where(a => a.customFormID == 0 || (a.customFormID > 0 && string.IsNullOrEmpty(a.PhotoFormatBase64))).ToList();
		}

        public async Task<Deliverable> GetDeliverablesById(int deliverableId)
        {
            var deliverable = await _repository.GetWithChildrenAsync<Deliverable>(deliverableId);
            return deliverable;
        }

        public async Task<Deliverable> SaveDeliverable(Deliverable deliverable)
        {
            await _repository.UpdateWithChildrenAsync(deliverable);

            return deliverable;
        }

        public async Task SendDeliverable(Deliverable deliverable)
        {
            #region Send Image

            var request = new SetFileRequest
            {
                Token = _appContext.Token,
                ReferenceType = string.IsNullOrEmpty(deliverable.DeliverableID)? "WORKORDER": "DELIVERABLE",
                ReferenceID = string.IsNullOrEmpty(deliverable.DeliverableID)? _appContext.CurrentServerWorkOrderId : deliverable.DeliverableID,
                FileUpload = new FileUpload
                {
                    FileName = string.Format("PhotoDeliverable_ID{0}.jpg",
                        deliverable.DeliverableID),
                    Base64FileContent = deliverable.PhotoFormatBase64
                },
                FileComment = deliverable.Comment
            };


            // The request is serialized now, with the current token, and stored rather than sent.
            var serializedRequesr =_communicationService.PrepareSerializedRpcRequiest(request);

            // Every queued item is filed under the current work order, even when the file targets
            // a deliverable.
            var offlineQueueItem = new OfflineQueue
            {
                Endpoint = request.Endpoint,
                ServerEntityId = _appContext.CurrentServerWorkOrderId,
                EntityType = "WorkOrder",
                RequestPayload = serializedRequesr
            };

            await _repository.InsertAsync(offlineQueueItem);
            #endregion

            // The status changes only after the queue row is saved, so a failed insert leaves the
            // deliverable unsubmitted.
            deliverable.Status = Deliverable.SubmittedStatus;
            await _repository.UpdateWithChildrenAsync(deliverable);
        }

        public async Task SubmitCheckOutDeliverable(
            Deliverable deliverable,
            List<Domain.CheckOutFormElement> fields)
        {
            // The stored checkout form JSON is rebuilt into a form dto, and each field is appended
            // as a label/value pair. The deliverable's status is not changed by this method.
            var dto =
                Mapper.Map<GetCheckOutFormResponse, CustomFormDto>(
                    JsonConvert
                        .DeserializeObject<GetCheckOutFormResponse>(deliverable
                            .CheckOutData.GetCheckOutFormResponseJsonSerialized));

            foreach (var element in fields)
            {
                dto.FormValues.Add(new KeyVal(element.Label, element.Value));
            }

            var request = new SubmitDeliverableFormRequest { CustomForm = dto, Token = _appContext.Token, ReferenceID = deliverable.DeliverableID, formComment = "Deliverable Form Submission" };

            var serializedRequesr = _communicationService.PrepareSerializedRpcRequiest(request);

            var offlineQueueItem = new OfflineQueue
            {
                Endpoint = request.Endpoint,
                ServerEntityId = _appContext.CurrentServerWorkOrderId,
                EntityType = "WorkOrder",
                RequestPayload = serializedRequesr
            };

            await _repository.InsertAsync(offlineQueueItem);
        }

        public async Task SendSignature(Deliverable deliverable)
        {
            #region Send Image

            var request = new SetFileRequest
            {
                Token = _appContext.Token,
                ReferenceType = "WORKORDER",
                ReferenceID = _appContext.CurrentServerWorkOrderId,
                FileUpload = new FileUpload
                {
                    FileName = string.Format("PhotoSignature_ID{0}.jpg",
                        _appContext.CurrentServerWorkOrderId),
                    Base64FileContent = deliverable.PhotoFormatBase64
                },
                FileComment = "Signature Capture"
            };


            var serializedRequesr = _communicationService.PrepareSerializedRpcRequiest(request);

            var offlineQueueItem = new OfflineQueue
            {
                Endpoint = request.Endpoint,
                ServerEntityId = _appContext.CurrentServerWorkOrderId,
                EntityType = "WorkOrder",
                RequestPayload = serializedRequesr
            };

            await _repository.InsertAsync(offlineQueueItem);
            #endregion

            deliverable.Status = Deliverable.SubmittedStatus;
            await _repository.UpdateWithChildrenAsync(deliverable);
        }

        public Task SubmitUnsentDeliverables(string serverWorkOrderId)
        {
            // Always throws the localized OperationDisallowedByLevel10 message; this service never
            // submits deliverables directly.
            throw new Exception(Translater.T(LocalizeKey.OperationDisallowedByLevel10));
        }
    }
}
