/*
 * Has the same fields as the login token request: user name, password and device id.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class GetTechStatusRequest : RequestBase
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DeviceId { get; set; }
    }
}
