using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Platform
{
    /// <summary>
    /// Raises local notifications on the device, as opposed to OneSignal push.
    /// </summary>
    public interface ILocalNotifier
    {
        /// <summary>
        /// Warns when WorkOrders are going to be Expire. according preferences/setting
        /// </summary>
        void WarnWorkOrdersBeforeExpiration(IEnumerable<WorkOrder> orders);
    }
}
