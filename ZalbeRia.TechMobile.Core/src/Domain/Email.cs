/*
 * Holds the recipient, body and subject of an email message.
 */
namespace ZalbeRia.TechMobile.Core.Domain
{
    public class Email
    {
        public string To { get; set; }
        public string Body { get; set; }
        public string Subject { get; set; }
    }
}
