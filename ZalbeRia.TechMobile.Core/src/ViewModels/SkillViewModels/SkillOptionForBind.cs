/*
 * Binding row with one skill option's text and its checked state.
 */
namespace ZalbeRia.TechMobile.Core.ViewModels.SkillViewModels
{
    public class SkillOptionForBind
    {
        public string SkillOption { get; set; }

        public bool IsChecked { get; set; }
    }
}
