/*
 * Sends a new technician's profile; at registration the token carries only the device id.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class RegisterTechnicianRequest : RequestBase
    {
        public TokenDto Token { get; set; }
        public TechnicianProfileDto TechnicianProfile { get; set; }
    }
}
