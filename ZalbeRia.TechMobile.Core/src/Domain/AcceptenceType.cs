/*
 * String constants for the two acceptance actions; nameof makes each value equal its own member
 * name.
 */
namespace ZalbeRia.TechMobile.Core.Domain
{
    public class AcceptenceType
    {
        public const string Accept = nameof(Accept);
        public const string Decline = nameof(Decline);
    }
}
