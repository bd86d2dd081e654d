using SQLite.Net.Attributes;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    /// <summary>
    /// A request made offline, kept as its serialized JSON-RPC envelope and sent in Id order once
    /// the app is online.
    /// </summary>
    [Table("OfflineQueue")]
    public class OfflineQueue : BaseEntity
    {
        public string Endpoint { get; set; }
        public string ServerEntityId { get; set; }
        public string EntityType { get; set; }
        public string RequestPayload { get; set; }
    }
}
