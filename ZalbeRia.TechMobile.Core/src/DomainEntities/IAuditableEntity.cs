using System;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    /// <summary>
    ///     Defines an interface for entities that provide the ability to synchronize dirty tracked data.
    /// </summary>
    public interface IAuditableEntity : IBaseEntity
    {
        /// <summary>
        /// The time this entity was last synchronized with the server, used to find dirty-tracked
        /// changes.
        /// </summary>
        DateTime LastSyncTimeStamp { get; set; }
    }
}
