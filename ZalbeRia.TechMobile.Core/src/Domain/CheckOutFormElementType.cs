/*
 * Lists the input kinds a check-out form element can take.
 */
namespace ZalbeRia.TechMobile.Core.Domain
{
    public enum CheckOutFormElementType
    {
        TextArea,
        Text,
        Select,
        Info,
        Int,
        Bool,
        Date
    }
}
