/*
 * A shipment's tracking number, its status link and its status text.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class TrackingInfoDto
    {
        public string TrackingNumber { get; set; }
        public string StatusLink { get; set; }
        public string Status { get; set; }
    }
}
