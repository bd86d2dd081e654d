/*
 * An alert as carried on the wire: its reference type and id, title, body, the Epiration string
 * and an acknowledged flag.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class AlertDto
    {
        public string ReferenceType { get; set; }
        public string ReferenceID { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string Epiration { get; set; }
        public bool Acknowledged { get; set; }
    }
}
