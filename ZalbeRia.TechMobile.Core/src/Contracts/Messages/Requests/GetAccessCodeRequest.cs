/*
 * Requests an access code for a user email from a device, giving the device's position but no
 * token.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class GetAccessCodeRequest : RequestBase
    {
        public string DeviceId { get; set; }
        public string UserEmail { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
