/*
 * Password reset request carrying the email, an access code and the device's token.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class ForgotPasswordRequest : RequestBase
    {
        public string Email { get; set; }
        public string AccessCode { get; set; }
        public TokenDto Token { get; set; }
    }
}
