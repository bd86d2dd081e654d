/*
 * Uploads stored Log rows as they are, in a list, sent with the session token.
 */
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class SendLogsRequest : RequestBase
    {
        public TokenDto Token { get; set; }
        public List<Log> Logs { get; set; }
    }
}
