/*
 * Submits a filled check-out form for the item in ReferenceID. It also sends any overages, the
 * minutes onsite as a whole number, a status string, and the token.
 */
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class SubmitCheckOutFormRequest : RequestBase
    {
        public CustomFormDto CustomForm { get; set; }
        public TokenDto Token { get; set; }
        public List<OverageDto> Overages { get; set; }
        public int TimeOnsiteMinutes { get; set; }
        public string Status { get; set; }
        public string ReferenceID { get; set; }
    }
}
