using System;
using SQLite.Net.Attributes;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    /// <summary>
    /// An e-mail lookup made for a Tech ID; another may be made a day later.
    /// </summary>
    [Table("TechIdRequest")]
    public class TechIdRequest : BaseEntity
    {
        public string TechId { get; set; }
        public DateTime RequestDateUtc { get; set; }

        [Ignore]
        public bool IsAvailableRequest => RequestDateUtc.AddDays(1) <= DateTime.UtcNow;
    }
}
