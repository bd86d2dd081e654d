/*
 * Same shape as ResultResponse: a Response string and its details.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Responses
{
    public class SubmitDeliverableFormResponse
    {
        public string Response { get; set; }
        public string ResponseDetails { get; set; }
    }
}
