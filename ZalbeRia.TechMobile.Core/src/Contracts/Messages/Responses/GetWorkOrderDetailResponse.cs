/*
 * Full work order view. It adds to the inherited digest fields: terms, assign and reschedule
 * flags, start and end service dates, onsite and not-to-exceed minutes, the service location, and
 * lists of notes, deliverables, milestones, files and tracking entries.
 */
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Responses
{
    /// <summary>
    /// Every digest member plus the work order's details and children.
    /// </summary>
    public class GetWorkOrderDetailResponse : WorkOrderDigestDto
    {
        public string TermsAndConditions { get; set; }
        public bool IsAssignable { get; set; }
        public bool IsReschedulable { get; set; }
        public string StartServiceDate { get; set; }
        public string EndServiceDate { get; set; }
        public int OnsiteDurationMinutes { get; set; }
        public int DurationNotToExceedMinutes { get; set; }
        /// <summary>
        /// The lists and the location are null until assigned, because nothing here creates them.
        /// </summary>
        public List<TechNoteDto> ProgressNotes { get; set; }
        public LocationDto ServiceLocation { get; set; }
        public List<DeliverableDto> Deliverables { get; set; }
        public List<ProjectMilestoneDto> Milestones { get; set; }
        public List<TechFileDigestDto> WorkOrderFiles { get; set; }
        public List<TrackingInfoDto> TrackingInfo { get; set; }
    }
}
