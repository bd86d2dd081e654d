/*
 * Reads milestones from the work order returned by the work order service and queues milestone
 * updates instead of sending them. SendMilestone maps the milestone to a DTO, serializes a
 * SetMilestoneRequest, stores it as an OfflineQueue row and then saves the milestone locally with
 * its children. Every dependency is resolved from the container on each access.
 */
using AutoMapper;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using ZalbeRia.TechMobile.Core.Extensions;
using MvvmCross.Platform;

namespace ZalbeRia.TechMobile.Core.Services
{
    public class MilestoneServiceOffline : IMilestoneService
    {
        IRepository _repository => Mvx.Resolve<IRepository>();
        IWorkOrderService _workOrderService => Mvx.Resolve<IWorkOrderService>();
        IAppContext _appContext => Mvx.Resolve<IAppContext> ();
        ICommunicationService _communicationService => Mvx.Resolve<ICommunicationService>();

        public async Task<List<Milestone>> GetMilestonesByWorkOderId(string serverWorkOrderId)
        {
            return (await _workOrderService.GetWorkOrderByIdAsync(serverWorkOrderId)).Milestones;
        }

        /// <summary>
        /// Searches only the work order currently set in the app context and returns null when none
        /// of its milestones has the given id.
        /// </summary>
        public async Task<Milestone> GetMilestoneById(string milestoneId)
        {
            var workOrderMilestones = (await _workOrderService.GetWorkOrderByIdAsync(_appContext.CurrentServerWorkOrderId)).Milestones;
            var milsestone = workOrderMilestones.FirstOrDefault(a => a.MilestoneId == milestoneId);
            return milsestone;
        }
        public async Task SendMilestone(Milestone milestone)
        {
            var requestMilestone = Mapper.Map<Milestone, ProjectMilestoneDto>(milestone);

            var request = new SetMilestoneRequest
            {
                ReferenceID = milestone.WorkOrder.ServerWorkOrderId,
                Token = _appContext.Token,
                Milestone = requestMilestone
            };
            var requestSerialized = _communicationService.PrepareSerializedRpcRequiest(request);
            // The queue row is keyed by the current work order id from the app context with entity
            // type "WorkOrder". The request's ReferenceID comes from the milestone's own work
            // order.
            var offlineQueue = new OfflineQueue
            {
                Endpoint = request.Endpoint,
                ServerEntityId = _appContext.CurrentServerWorkOrderId,
                EntityType = "WorkOrder",
                RequestPayload = requestSerialized
            };

            await _repository.InsertAsync(offlineQueue);
            await _repository.UpdateWithChildrenAsync(milestone);
        }
    }
}
