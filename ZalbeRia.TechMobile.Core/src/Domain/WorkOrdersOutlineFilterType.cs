using System.Collections.Generic;

namespace ZalbeRia.TechMobile.Core.Domain
{
    /// <summary>
    /// The work-order list filters. The names are also the ViewBag keys of the list counts.
    /// </summary>
    public static class WorkOrdersOutlineFilterType
    {
        public static IEnumerable<string> GetFilters()
        {
            return new[] { "Today", "Pending Confirmations", "Pending Acceptance", "All Active", "Payment Pending" };
        }

        /// <summary>
        /// Only these lists can be served from the local store.
        /// </summary>
        public static IEnumerable<string> GetFiltersOffline()
        {
            return new[] { "Today", "All Active" };
        }
    }
}
