/*
 * Checks the tech in to the work order named by ReferenceID, sent with the session token.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class CheckInToWorkOrderRequest : RequestBase
    {
        public string ReferenceID { get; set; }
        public TokenDto Token { get; set; }
    }
}
