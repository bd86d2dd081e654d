/*
 * A file tied to a reference type and id, with Base64 data and a Url field.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class TechFileDigestDto
    {
        public string ReferenceType { get; set; }
        public string ReferenceID { get; set; }
        public string FileName { get; set; }
        public string DataBase64 { get; set; }
        public string Url { get; set; }
    }
}
