/*
 * Uploads one file with a comment, attached to the item given by reference type and id, sent under
 * the session token.
 */
using ZalbeRia.TechMobile.Core.Contracts.Dtos;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class SetFileRequest : RequestBase
    {
        public TokenDto Token { get; set; }
        public string ReferenceType { get; set; }
        public string ReferenceID { get; set; }
        public FileUpload FileUpload { get; set; }
        public string FileComment { get; set; }
    }
}
