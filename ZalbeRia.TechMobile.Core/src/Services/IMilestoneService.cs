/*
 * Declares asynchronous reads and sending of milestones tied to a server work order id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Services
{
    /// <summary>
    ///     Interface for the Milestone service.
    /// </summary>
    public interface IMilestoneService
    {
        Task<List<Milestone>> GetMilestonesByWorkOderId(string serverWorkOrderId);

        /// <summary>
        /// Milestone ids are strings here, while deliverable ids are ints.
        /// </summary>
        Task<Milestone> GetMilestoneById(string milestoneId);

        Task SendMilestone(Milestone milestone);
    }
}
