/*
 * Stores an app id against a device id for the session in the token.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class StoreUserAppDeviceRequest : RequestBase
    {
        public TokenDto Token { get; set; }
        public string AppId { get; set; }
        public string DeviceId { get; set; }
    }
}
