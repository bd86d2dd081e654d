/*
 * Registers the MvvmCross Messenger plugin by deriving the bootstrap action over that plugin's
 * loader.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.AndroidPhone.Bootstrap
{
    public class MessengerPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
