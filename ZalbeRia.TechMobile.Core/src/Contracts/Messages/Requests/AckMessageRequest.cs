/*
 * Acknowledges one message by id and type, on behalf of the device and session in the token.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class AckMessageRequest : RequestBase
    {
        public string MessageId { get; set; }
        public string MessageType { get; set; }
        public TokenDto Token { get; set; }
    }
}
