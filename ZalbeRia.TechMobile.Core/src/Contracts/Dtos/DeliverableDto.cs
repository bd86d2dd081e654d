/*
 * Wire shape of a deliverable: id, name, content type, status, custom form number, comment and the
 * server work order id.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class DeliverableDto
    {
        public string DeliverableID { get; set; }
        public string Name { get; set; }
        public string ContentType { get; set; }
        public string Status { get; set; }
        public int customFormID { get; set; }
        public string Comment { get; set; }
        public string ServerWorkOrderId { get; set; }
    }
}
