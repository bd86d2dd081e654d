using ZalbeRia.TechMobile.Core.Domain;

namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Responses
{
    /// <summary>
    /// The check-out form of a work order or deliverable. Its JSON parses as FormWrapper too.
    /// </summary>
    public class GetCheckOutFormResponse
    {
        public int CustomFormID { get; set; }
        public string ReferenceType { get; set; }
        public string ReferenceID { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Non-empty when the tech checks out by calling this number.
        /// </summary>
        public string PhoneNumber { get; set; }
        public string PhoneMessage { get; set; }
        public CheckOutForm CustomForm { get; set; }
    }
}
