/*
 * SQLite "Alert" row that points to another record by reference type and ID. It holds a title, a
 * body, the Epiration string, and the Acknowledged and IsLook flags.
 */
using SQLite.Net.Attributes;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    [Table("Alert")]
    public class Alert : AuditableEntity
    {
        public string ReferenceType { get; set; }

        public string ReferenceID { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public string Epiration { get; set; }

        public bool Acknowledged { get; set; }

        public bool IsLook { get; set; }
    }
}
