/*
 * Registers the MvvmCross Visibility plugin by deriving the bootstrap action over that plugin's
 * loader.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Visibility;

namespace ZalbeRia.TechMobile.AndroidPhone.Bootstrap
{
    public class VisibilityPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
