/*
 * Identifies the calling device and its session token, together with the device's latitude and
 * longitude.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class TokenDto
    {
        public string DeviceId { get; set; }
        public string TokenId { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
