using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Domain;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class GetWorkOrdersOutlineRequest : RequestBase
    {
        public TokenDto Token { get; set; }
        /// <summary>
        /// One of the filter names; null or empty asks for all.
        /// </summary>
        public string Filter { get; set; }
        public DateTimeRange DateRange { get; set; }
    }
}
