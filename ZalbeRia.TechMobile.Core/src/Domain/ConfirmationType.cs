/*
 * Display strings for the confirmation choices: a 24-hour confirmation, a 4-hour confirmation, or
 * none.
 */
namespace ZalbeRia.TechMobile.Core.Domain
{
    public class ConfirmationType
    {
        public const string Confirm24 = "Confirm 24hrs";
        public const string Confirm4 = "Confirm 4hrs";
        public const string None = "None";
    }
}
