/*
 * A Response string and its details; the registration screen checks Response for the word error.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Responses
{
    public class ResultResponse
    {
        public string Response { get; set; }
        public string ResponseDetails { get; set; }
    }
}
