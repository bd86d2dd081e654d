/*
 * A message as carried on the wire, all as strings: id, type, sender, subject, body, status and
 * time stamp.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class MessageDto
    {
        public string MessageId { get; set; }
        public string MessageType { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
        public string MessageBody { get; set; }
        public string Status { get; set; }
        public string TimeStamp { get; set; }
    }
}
