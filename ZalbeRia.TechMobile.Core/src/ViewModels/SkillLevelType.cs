/*
 * Skill levels ordered from Novice to Expert, with implicit values 0 to 3.
 */
namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public enum SkillLevelType
    {
        Novice,

        Competent,

        Proficient,

        Expert
    }
}
