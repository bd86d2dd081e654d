/*
 * Fetches the tech's profile, and only the session token is sent.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class GetProfileRequest : RequestBase
    {
        public TokenDto Token { get; set; }
    }
}
