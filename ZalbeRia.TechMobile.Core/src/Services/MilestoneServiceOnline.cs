/*
 * Milestones are read from the work order that IWorkOrderService loads, and lookups by id only
 * search the current server work order named in IAppContext. SendMilestone maps the milestone to a
 * DTO, adds the app token and the work order's server id, and posts it through
 * ICommunicationService. The local UpdateWithChildrenAsync runs only after a reply without an
 * error, so the device never records a change the server refused. The caller must pass a milestone
 * whose WorkOrder is loaded.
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
using MvvmCross.Platform;

namespace ZalbeRia.TechMobile.Core.Services
{
    /// <summary>
    /// Online milestones: sends the update to the server and then saves it locally.
    /// </summary>
    public class MilestoneServiceOnline : IMilestoneService
    {
        private readonly ICommunicationService _communicationService;
        private readonly IRepository _repository;
        private readonly IWorkOrderService _workOrderService;
        private readonly IAppContext _appContext;
        public MilestoneServiceOnline(ICommunicationService communicationService, IRepository repository, IWorkOrderService workOrderService, IAppContext appContext)
        {
            _communicationService = communicationService;
            _repository = repository;
            _workOrderService = workOrderService;
            _appContext = appContext;
        }
        public async Task<List<Milestone>> GetMilestonesByWorkOderId(string serverWorkOrderId)
        {
            return (await _workOrderService.GetWorkOrderByIdAsync(serverWorkOrderId)).Milestones;
        }

        public async Task<Milestone> GetMilestoneById(string milestoneId)
        {
            // Only the current work order's milestones are searched; a milestone id found nowhere
            // there returns null.
            var workOrderMilestones = (await _workOrderService.GetWorkOrderByIdAsync(_appContext.CurrentServerWorkOrderId)).Milestones;
            var milsestone = workOrderMilestones.FirstOrDefault(a=>a.MilestoneId == milestoneId);
            return milsestone;
        }
        public async Task SendMilestone(Milestone milestone)
        {
            // The static AutoMapper Mapper is used, so the Milestone to ProjectMilestoneDto map
            // must be configured before this runs.
            var requestMilestone = Mapper.Map<Milestone, ProjectMilestoneDto>(milestone);

            // ReferenceID is read from milestone.WorkOrder, so a milestone without its WorkOrder
            // loaded throws here, before any request is sent.
            var request =  new SetMilestoneRequest
            {
                ReferenceID = milestone.WorkOrder.ServerWorkOrderId,
                Token       = _appContext.Token,
                Milestone   = requestMilestone
            };
            // The local save happens only once the server has taken the milestone; no reply (the
            // connection failed) or a reply holding "error" throws.
            var response = await _communicationService.GetAsync<SetMilestoneRequest, ResultResponse>(request);
            // The check ignores case, so a reply such as "Validation Error" fails while "OK"
            // passes. A failed reply with null ResponseDetails throws the localized connectivity
            // message instead.
            if (response?.Response == null || response.Response.ToLower().Contains("error"))
                throw new ServiceCustomException(response?.ResponseDetails ?? Translater.T(LocalizeKey.ConnectivityProblem));
            // When the server call throws, this line is never reached and the stored milestone
            // stays as it was.
            await _repository.UpdateWithChildrenAsync(milestone);
        }
    }
}
