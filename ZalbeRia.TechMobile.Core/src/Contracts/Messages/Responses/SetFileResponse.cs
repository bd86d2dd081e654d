/*
 * Empty response for a file upload, with no fields to read.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Responses
{
    public class SetFileResponse
    {
    }
}
