/*
 * Fetches the work order outline, and the token is the only field.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class GetWorkOrdersOutlineRequest : RequestBase
    {
        public TokenDto Token { get; set; }
    }
}
