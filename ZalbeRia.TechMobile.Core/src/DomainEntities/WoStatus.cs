/*
 * Groups work order status names as string constants for comparisons and filters.
 */
namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    // Core wrapper for some enum data
    public static class WoStatus
    {
        public const string New = "New";
        public const string Pending = "Pending";
        public const string Assigned = "Assigned";
        /// <summary>
        /// The stored text has a space, so it differs from the member name; CompletePd and ClosedPd
        /// likewise.
        /// </summary>
        public const string InProgress = "In Progress";
        public const string Complete = "Complete";
        public const string CompletePd = "Complete PD";
        public const string Closed = "Closed";
        public const string ClosedPd = "Closed PD";
        public const string Abort = "Abort";
        public const string Revisit = "Revisit";
    }
}
