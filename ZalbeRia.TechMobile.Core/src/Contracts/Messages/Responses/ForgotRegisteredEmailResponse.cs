/*
 * The server's answer, given as a reference type and a response string.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Responses
{
    public class ForgotRegisteredEmailResponse
    {
        public string ReferenceType { get; set; }
        public string Response { get; set; }
    }
}
