/*
 * Asks about a single email address, with no token attached.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class EmailRegisteredRequest : RequestBase
    {
        public string EmailAddress { get; set; }
    }
}
