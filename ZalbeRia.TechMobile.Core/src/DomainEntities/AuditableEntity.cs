/*
 * Adds a LastSyncTimeStamp date to the integer key inherited from BaseEntity.
 */
using SQLite.Net.Attributes;
using System;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    public class AuditableEntity : BaseEntity, IAuditableEntity
    {
        public DateTime LastSyncTimeStamp { get; set; }
    }
}
