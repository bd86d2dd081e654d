/*
 * Fetches one work order's full detail by ReferenceID, sent with the session token.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class GetWorkOrderDetailRequest : RequestBase
    {
        public TokenDto Token { get; set; }
        public string ReferenceID { get; set; }
    }
}
