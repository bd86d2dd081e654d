/*
 * Registers the MvvmCross PictureChooser plugin by deriving the bootstrap action over its loader.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.PictureChooser;

namespace ZalbeRia.TechMobile.AndroidPhone.Bootstrap
{
    public class PictureChooserPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
