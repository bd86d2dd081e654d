/*
 * The tracking number, status link and status text of one shipment, the same fields as
 * TrackingInfoDto.
 */
namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    public class Shipment
    {
        public string TrackingNumber { get; set; }
        public string StatusLink { get; set; }
        public string Status { get; set; }
    }
}
