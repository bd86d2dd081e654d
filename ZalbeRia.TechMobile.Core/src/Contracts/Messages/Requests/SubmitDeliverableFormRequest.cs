/*
 * Submits a filled custom form for the item in ReferenceID, along with the formComment text and
 * the token.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class SubmitDeliverableFormRequest : RequestBase
    {
        public CustomFormDto CustomForm { get; set; }
        public TokenDto Token { get; set; }
        public string ReferenceID { get; set; }
        public string formComment { get; set; }
    }
}
