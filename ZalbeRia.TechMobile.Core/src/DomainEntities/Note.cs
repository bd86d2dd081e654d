using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    /// <summary>
    /// Note attached to a work order; CreateDate is kept as text.
    /// </summary>
    [Table("Note")]
    public class Note : BaseEntity
    {
        public string Author { get; set; }
        public string Description { get; set; }
        public string CreateDate { get; set; }
        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(WorkOrder))]
        public int WorkOrderId { get; set; }
        [ManyToOne]
        public WorkOrder WorkOrder { get; set; }
    }
}
