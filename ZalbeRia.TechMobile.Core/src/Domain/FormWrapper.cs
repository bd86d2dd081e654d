/*
 * Wraps a check-out form in a single CustomForm property.
 */
namespace ZalbeRia.TechMobile.Core.Domain
{
    public class FormWrapper
    {
        public CheckOutForm CustomForm { get; set; }
    }
}
