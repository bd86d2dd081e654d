/*
 * Manages the deliverables of a work order. It attaches new deliverables to a locally stored work
 * order, reads and updates them through the repository, and uploads photos, signatures and
 * check-out form values to the server. Work orders are always looked up through the work order
 * service by their server id, and the local Id on the result decides whether a deliverable may be
 * attached. Photo and signature uploads both send a SetFileRequest with base64 content, and the
 * deliverable's new status is written back only after a non-null reply. SubmitUnsentDeliverables
 * replays SendDeliverable for stored deliverables that have a photo but are not yet submitted.
 */
using AutoMapper;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Extensions;
using ZalbeRia.TechMobile.Core.Localization;

namespace ZalbeRia.TechMobile.Core.Services
{
    /// <summary>
    /// Online implementation of IDeliverableService: every send goes straight to the server and the
    /// local record is marked "Submitted" only after the server answers.
    /// </summary>
    public class DeliverableServiceOnline : IDeliverableService
    {
        private readonly ICommunicationService _communicationService;
        private readonly IRepository _repository;
        private readonly IAppContext _appContext;
        private readonly IWorkOrderService _workOrderService;
        public DeliverableServiceOnline(IRepository repository, ICommunicationService communicationService, IAppContext appContext, IWorkOrderService workOrderService)
        {
            _communicationService = communicationService;
            _repository = repository;
            _appContext = appContext;
            _workOrderService = workOrderService;
        }
        /// <summary>
        /// A work order whose local Id is 0 is refused with an exception. Otherwise both the
        /// foreign key and the navigation property are set before the insert with children, so the
        /// relation is stored together with the deliverable.
        /// </summary>
        public async Task<Deliverable> AddDeliverableToWorkOrer(Deliverable deliverable, string serverWorkOrderId)
        {
            var workOrder = await _workOrderService.GetWorkOrderByIdAsync(serverWorkOrderId);

            if(workOrder.Id == 0)
                   throw new Exception("Work Order was not accepted or cheсked in.");

            deliverable.WorkOrderId = workOrder.Id;
            deliverable.WorkOrder = workOrder;

            await _repository.InsertWithChildrenAsync(deliverable);

            return deliverable;
        }

        /// <summary>
        /// Keeps deliverables without a custom form (customFormID 0) and form deliverables
        /// (customFormID above 0) that are not yet submitted. For example, a submitted form
        /// deliverable is dropped, while a plain photo deliverable stays whatever its status. A
        /// negative customFormID fails both tests and is dropped.
        /// </summary>
        public async Task<List<Deliverable>> GetDeliverablesByWorkOderId(string serverWorkOrderId)
        {
            return (await _workOrderService.GetWorkOrderByIdAsync(serverWorkOrderId))
                .Deliverables.Where(a => a.customFormID == 0 || (a.customFormID > 0 && a.Status != Deliverable.SubmittedStatus)).ToList();
        }

        public async Task<Deliverable> GetDeliverablesById(int deliverableId)
        {
            return await _repository.GetWithChildrenAsync<Deliverable>(deliverableId);
        }
        public async Task<Deliverable> SaveDeliverable(Deliverable deliverable)
        {
            await _repository.UpdateWithChildrenAsync(deliverable);
            return deliverable;
        }

        /// <summary>
        /// Without a DeliverableID the file goes to the current work order from the app context
        /// under type WORKORDER; otherwise it goes to the deliverable itself. The name embeds the
        /// type and a 32-hex-digit GUID, e.g. PhotoDELIVERABLE_ID_&lt;guid&gt;.jpg, so each upload
        /// gets a distinct name.
        /// </summary>
        public async Task SendDeliverable(Deliverable deliverable)
        {
            var refType = string.IsNullOrEmpty(deliverable.DeliverableID) ? "WORKORDER" : "DELIVERABLE";

            var request = new SetFileRequest
            {
                Token = _appContext.Token,
                ReferenceType = refType,
                ReferenceID = string.IsNullOrEmpty(deliverable.DeliverableID) ? _appContext.CurrentServerWorkOrderId : deliverable.DeliverableID,
                FileUpload = new FileUpload { FileName = $"Photo{refType}_ID_{Guid.NewGuid().ToString("N")}.jpg", Base64FileContent = deliverable.PhotoFormatBase64 },
                FileComment = deliverable.Comment
            };

            // GetAsync gives no reply when the connection fails.
            if (await _communicationService.GetAsync<SetFileRequest, SetFileResponse>(request) == null)
                throw new ServiceCustomException(Translater.T(LocalizeKey.ConnectivityProblem));

            // Status is set only after the upload is answered, so a failed upload leaves the
            // deliverable unsent and SubmitUnsentDeliverables will pick it up again.
            deliverable.Status = Deliverable.SubmittedStatus;
            await _repository.UpdateWithChildrenAsync(deliverable);
        }


        /// <summary>
        /// Rebuilds the check-out form from the JSON kept in the deliverable's CheckOutData and
        /// maps it to a CustomFormDto. It then appends one label/value pair per field, in the given
        /// order, and posts the form under the deliverable's id. Unlike the file uploads, this
        /// leaves the deliverable's status unchanged.
        /// </summary>
        public async Task SubmitCheckOutDeliverable(Deliverable deliverable, List<Domain.CheckOutFormElement> fields  )
        {
            var form = Mapper.Map<GetCheckOutFormResponse, CustomFormDto>(JsonConvert.DeserializeObject<GetCheckOutFormResponse>(deliverable.CheckOutData.GetCheckOutFormResponseJsonSerialized));
            foreach(var field  in fields)
                form.FormValues.Add(new KeyVal(field.Label, field.Value));

            var request = new SubmitDeliverableFormRequest()
            {
                CustomForm = form,
                Token      = _appContext.Token,
                ReferenceID = deliverable.DeliverableID,
                formComment = "Deliverable Form Submission"
            };



            var response = await _communicationService.GetAsync<SubmitDeliverableFormRequest, SubmitDeliverableFormResponse>(request);

            // A missing Response, or one containing "error" in any letter case, counts as failure.
            // The message uses ResponseDetails when present, otherwise a fixed text, followed by
            // the work order number.
            if (response.Response == null || response.Response.ToLower().Contains("error"))
                throw new ServiceCustomException((string.IsNullOrEmpty(response.ResponseDetails) ? "Response is empty" : response.ResponseDetails)  + $" CheckOut Deliverable form for work order number {deliverable.ServerWorkOrderId} was not Submited.");
        }

        /// <summary>
        /// The signature always goes to the current work order from the app context. Its file name
        /// uses that work order id instead of a GUID, so every signature for one work order carries
        /// the same name.
        /// </summary>
        public async Task SendSignature(Deliverable deliverable)
        {

            var request = new SetFileRequest
            {
                Token = _appContext.Token,
                ReferenceType = "WORKORDER",
                ReferenceID = _appContext.CurrentServerWorkOrderId,
                FileUpload = new FileUpload
                {
                    FileName =  $"PhotoSignature_ID{_appContext.CurrentServerWorkOrderId}.jpg",
                    Base64FileContent = deliverable.PhotoFormatBase64
                },
                FileComment = "Signature Capture",
            };

            if (await _communicationService.GetAsync<SetFileRequest, SetFileResponse>(request) == null)
                throw new ServiceCustomException(Translater.T(LocalizeKey.ConnectivityProblem));

            deliverable.Status = Deliverable.SubmittedStatus;
            await _repository.UpdateWithChildrenAsync(deliverable);
        }

        /// <summary>
        /// Deliverables without photo content are skipped because there is nothing to upload. Each
        /// remaining one is sent and awaited in turn, so the first connectivity failure throws out
        /// of the loop and leaves the rest unsent for a later call.
        /// </summary>
        public async Task SubmitUnsentDeliverables(string serverWorkOrderId)
        {
            var deliverables = (await _workOrderService.GetWorkOrderByIdAsync(serverWorkOrderId))
                .Deliverables.Where(x => x.Status != Deliverable.SubmittedStatus && !String.IsNullOrEmpty(x.PhotoFormatBase64));

            foreach (var deliverable in deliverables ?? new List<Deliverable>())
                await SendDeliverable(deliverable);
        }

    }
}
