/*
 * A file sent to the server as a name plus its contents as Base64 text.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class FileUpload
    {
        public string FileName { get; set; }
        public string Base64FileContent { get; set; }
    }
}
