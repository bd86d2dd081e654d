/*
 * Sends only a tech id, held as a string, with no token.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class ForgotRegisteredEmailRequest : RequestBase
    {
        public string TechId { get; set; }
    }
}
