/*
 * Summary of one work order as the server sends it. It holds ids and names for the order, tech and
 * project; text fields; flags for each step from assignment through check-out; service dates; pay
 * figures; support contacts; and timing limits for check-in and check-out.
 * GetWorkOrderDetailResponse inherits every member.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class WorkOrderDigestDto
    {
        public string WorkOrderID { get; set; }
        public string TechID { get; set; }
        public string TechName { get; set; }
        public string ProjectID { get; set; }
        public string ProjectName { get; set; }
        public string Category { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string DeliverableStatus { get; set; }
        public bool IsAssigned { get; set; }
        public bool IsAccepted { get; set; }
        public bool IsConfirmed24Hour { get; set; }
        public bool IsConfirmed4Hour { get; set; }
        public bool IsCheckedIn { get; set; }
        public bool IsCheckedOut { get; set; }
        public bool CanCheckOut { get; set; }
        /// <summary>
        /// The three service dates stay strings, because nothing in this type parses them.
        /// </summary>
        public string ServiceDate { get; set; }
        public string EarliestServiceDate { get; set; }
        public string LatestServiceDate { get; set; }
        public int ExpectedDurationMinutes { get; set; }
        public double EstimatedPay { get; set; }
        public double PayRateFlat { get; set; }
        public double PayRateTrip { get; set; }
        public double PayRateHourly { get; set; }
        public string SupportPhone { get; set; }
        public string SupportContact { get; set; }
        public string lVL10Email { get; set; }
        public string lVL10Contact { get; set; }
        /// <summary>
        /// The limits below are counted in minutes, as their names say, while DurationAlertOffset
        /// gives no unit.
        /// </summary>
        public int DurationAlertOffset { get; set; }
        public int EarlyCheckInLimitMinutes { get; set; }
        public int LateCheckInLimitMinutes { get; set; }
        public int LateCheckInAlertStartMinutes { get; set; }
        public int LateCheckOutLimitMinutes { get; set; }
        public int EarlyCheckOutLimitMinutes { get; set; }
    }
}
