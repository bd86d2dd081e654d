/*
 * SQLite row for a deliverable: a name, content type, comment, status, custom form number and
 * optional base64 photo. SQLite-Net Extensions attributes link it many-to-one to a WorkOrder
 * through WorkOrderId and one-to-one to a CheckOutData through CheckOutDataId.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    [Table("Deliverable")]
    public class Deliverable : BaseEntity
    {
        public string DeliverableID { get; set; }
        public string Name { get; set; }
        public string ContentType { get; set; }
        public string Comment { get; set; }
        public const string SubmittedStatus = "Submitted";
        public string Status { get; set; }
        public int customFormID { get; set; }

        public string PhotoFormatBase64 { get; set; }

        #region WorkOrder
        /// <summary>
        /// The work order's server-side id, kept apart from the local integer key in WorkOrderId.
        /// </summary>
        public string ServerWorkOrderId { get; set; }
        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(WorkOrder))]
        public int WorkOrderId { get; set; }
        [ManyToOne]
        public WorkOrder WorkOrder { get; set; }

        #endregion WorkOrder

        [ForeignKey(typeof(CheckOutData))]
        public int CheckOutDataId { get; set; }
        /// <summary>
        /// CascadeOperation.All carries recursive reads, inserts and deletes of a deliverable
        /// through to its CheckOutData row.
        /// </summary>
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public CheckOutData CheckOutData { get; set; }
    }
}
