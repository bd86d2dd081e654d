/*
 * Registers the MvvmCross File plugin by deriving the bootstrap action over that plugin's loader.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.File;

namespace ZalbeRia.TechMobile.AndroidPhone.Bootstrap
{
    public class FilePluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
