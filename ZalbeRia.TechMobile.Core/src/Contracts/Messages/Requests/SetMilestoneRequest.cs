/*
 * Sets one milestone's value for the item in ReferenceID, sent with the session token.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class SetMilestoneRequest : RequestBase
    {
        public string ReferenceID { get; set; }
        public TokenDto Token { get; set; }
        public ProjectMilestoneDto Milestone { get; set; }
    }
}
