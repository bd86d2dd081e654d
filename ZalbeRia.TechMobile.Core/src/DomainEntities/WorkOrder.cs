using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using ZalbeRia.TechMobile.Core.Domain;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    /// <summary>
    /// A work order with its children. The list filters, the confirmation group and the flags
    /// deciding which actions apply are computed from its state and the device clock.
    /// </summary>
    [Table("WorkOrder")]
    public class WorkOrder : BaseEntity
    {
        public string ServerWorkOrderId { get; set; }
        public string Status { get; set; }
        public string Category { get; set; }
        public string DeliverableStatus { get; set; }
        public string Description { get; set; }
        public string Subject { get; set; }
        public string TermsAndConditions { get; set; }
        public string ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string TechId { get; set; }
        public string TechName { get; set; }
        public string SupportPhone { get; set; }
        public string SupportContact { get; set; }
        public string lVL10Email { get; set; }
        public string lVL10Contact { get; set; }

        public DateTime ServiceDate { get; set; }
        public DateTime? EarliestServiceDate { get; set; }
        public DateTime? LatestServiceDate { get; set; }
        /// <summary>
        /// The check-in time.
        /// </summary>
        public DateTime? StartServiceDate { get; set; }
        public DateTime? EndServiceDate { get; set; }

        public double EstimatedPay { get; set; }
        public double PayRateFlat { get; set; }
        public double PayRateTrip { get; set; }
        public double PayRateHourly { get; set; }

        public int ExpectedDurationMinutes { get; set; }
        public int OnsiteDurationMinutes { get; set; }
        public int DurationNotToExceedMinutes { get; set; }
        /// <summary>
        /// Minutes before the expected end of the visit at which the tech is warned.
        /// </summary>
        public int DurationAlertOffset { get; set; }
        public int EarlyCheckInLimitMinutes { get; set; }
        public int LateCheckInLimitMinutes { get; set; }
        /// <summary>
        /// Minutes after the service time from which a missing check-in is shown as late.
        /// </summary>
        public int LateCheckInAlertStartMinutes { get; set; }
        public int LateCheckOutLimitMinutes { get; set; }
        public int EarlyCheckOutLimitMinutes { get; set; }

        public bool IsAssigned { get; set; }
        public bool IsAccepted { get; set; }
        public bool IsConfirmed24Hour { get; set; }
        public bool IsConfirmed4Hour { get; set; }
        public bool IsCheckedIn { get; set; }
        public bool IsCheckedOut { get; set; }
        public bool CanCheckOut { get; set; }
        public bool IsAssignable { get; set; }
        public bool IsReschedulable { get; set; }
        public bool IsBeforeExpiredNotificatioinSent { get; set; }

        [Ignore]
        public bool IsPendingConfirmationSelected { get; set; }

        [ForeignKey(typeof(Location))]
        public int ServiceLocationId { get; set; }
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public Location ServiceLocation { get; set; }

        [ForeignKey(typeof(CheckOutData))]
        public int CheckOutDataId { get; set; }
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public CheckOutData CheckOutData { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Deliverable> Deliverables { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Milestone> Milestones { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<WorkOrderFile> WorkOrderFiles { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Note> ProgressNotes { get; set; }

        #region Computed

        private static readonly string[] TerminalStatuses = { WoStatus.Complete, WoStatus.CompletePd, WoStatus.Closed, WoStatus.ClosedPd, WoStatus.Abort };

        private bool IsOpen => !TerminalStatuses.Contains(Status);

        private bool IsActive => IsAccepted && !IsCheckedOut && IsOpen;

        /// <summary>
        /// "Confirm 24hrs" while the unconfirmed visit is within the next 24 hours, "Confirm 4hrs"
        /// once that is confirmed and the visit is within the next 4 hours, else "None".
        /// </summary>
        [Ignore]
        public string ConfirmationGroup
        {
            get
            {
                var hoursToVisit = (ServiceDate - DateTime.Now).TotalHours;
                if (!IsActive || IsCheckedIn || hoursToVisit <= 0) return ConfirmationType.None;
                if (!IsConfirmed24Hour) return hoursToVisit <= 24 ? ConfirmationType.Confirm24 : ConfirmationType.None;
                return !IsConfirmed4Hour && hoursToVisit <= 4 ? ConfirmationType.Confirm4 : ConfirmationType.None;
            }
        }

        /// <summary>
        /// The names of the lists the order belongs to, comma-joined, e.g. "Today,All Active".
        /// </summary>
        [Ignore]
        public string Filters
        {
            get
            {
                var filters = new List<string>();
                if (IsActive && ServiceDate.Date == DateTime.Today) filters.Add("Today");
                if (ConfirmationGroup != ConfirmationType.None) filters.Add("Pending Confirmations");
                if (IsAssigned && !IsAccepted && IsOpen) filters.Add("Pending Acceptance");
                if (IsActive) filters.Add("All Active");
                if (IsCheckedOut && (Status == WoStatus.Complete || Status == WoStatus.Closed)) filters.Add("Payment Pending");
                return string.Join(",", filters);
            }
        }

        /// <summary>
        /// Accepted open orders are the ones kept for offline work.
        /// </summary>
        [Ignore]
        public bool IsAvailableForSync => IsActive;

        [Ignore]
        public bool IsAcceptable => IsAssigned && !IsAccepted;

        [Ignore]
        public bool IsConfirmable24 => ConfirmationGroup == ConfirmationType.Confirm24;

        [Ignore]
        public bool IsConfirmable4 => ConfirmationGroup == ConfirmationType.Confirm4;

        [Ignore]
        public bool IsCheckInable => IsAccepted && !IsCheckedIn && !IsCheckedOut;

        [Ignore]
        public bool IsCheckOutable => IsCheckedIn && !IsCheckedOut && CanCheckOut;

        /// <summary>
        /// Minutes since check-in, up to check-out; 0 before check-in.
        /// </summary>
        [Ignore]
        public int TimeOnSite => StartServiceDate == null ? 0 : (int)((EndServiceDate ?? DateTime.Now) - StartServiceDate.Value).TotalMinutes;

        /// <summary>
        /// A checked-in visit near its expected end, or an accepted one not checked in on time.
        /// </summary>
        [Ignore]
        public bool IsNearToExpire => IsCheckedIn
            ? !IsCheckedOut && StartServiceDate?.AddMinutes(ExpectedDurationMinutes - DurationAlertOffset) <= DateTime.Now
            : IsActive && ServiceDate.AddMinutes(LateCheckInAlertStartMinutes) <= DateTime.Now;

        [Ignore]
        public string TitleItem => $"{ServerWorkOrderId} - {ProjectName}";

        [Ignore]
        public string TitleItemDate => ServiceDate.ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture);

        [Ignore]
        public string InfoItem => Subject;

        [Ignore]
        public string GroupServiceDate => ServiceDate.ToString("dddd, MMMM d, yyyy", CultureInfo.InvariantCulture);

        #endregion
    }
}
