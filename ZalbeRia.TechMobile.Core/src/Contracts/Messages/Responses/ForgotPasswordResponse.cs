/*
 * Carries only the server's ResponseDetails text for a password reset.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Responses
{
    public class ForgotPasswordResponse
    {
        public string ResponseDetails { get; set; }
    }
}
