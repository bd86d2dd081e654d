/*
 * Settings screen model with no members beyond BaseViewModel.
 */
using ZalbeRia.TechMobile.Core.ViewModels.Base;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
    }
}
