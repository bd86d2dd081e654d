/*
 * String constants for the two acceptance outcomes; nameof makes each value equal its own member
 * name.
 */
namespace ZalbeRia.TechMobile.Core.Domain
{
    public class AcceptenceResultType
    {
        public const string Accepted = nameof(Accepted);
        public const string Declined = nameof(Declined);
    }
}
