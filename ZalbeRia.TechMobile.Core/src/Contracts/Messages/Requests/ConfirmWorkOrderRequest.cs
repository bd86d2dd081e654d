/*
 * Confirms a work order by ReferenceID, where ConfirmationType says which confirmation is meant,
 * sent with the token.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class ConfirmWorkOrderRequest : RequestBase
    {
        public TokenDto Token { get; set; }
        public string ReferenceID { get; set; }
        public string ConfirmationType { get; set; }
    }
}
