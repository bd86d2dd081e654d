using System;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    /// <summary>
    /// A document of a work order; LocalFilePath is set once it is downloaded.
    /// </summary>
    [Table("WorkOrderFile")]
    public class WorkOrderFile : BaseEntity
    {
        public string ReferenceType { get; set; }
        public string ReferenceId { get; set; }
        public string FileName { get; set; }
        public string DataBase64 { get; set; }
        public string Url { get; set; }
        public string LocalFilePath { get; set; }

        [Ignore]
        public string EncodedUrl => string.IsNullOrEmpty(Url) ? Url : Uri.EscapeUriString(Url);

        [ForeignKey(typeof(WorkOrder))]
        public int WorkOrderId { get; set; }
    }
}
