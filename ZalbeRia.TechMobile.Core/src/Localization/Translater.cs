/*
 * Extension methods on strings and LocalizeKey values that translate through the registered
 * IMvxLanguageBinder. A LocalizeKey is looked up by its ToString text, and one overload fills the
 * result in with string.Format.
 */
using MvvmCross.Platform;
using MvvmCross.Localization;

namespace ZalbeRia.TechMobile.Core.Localization
{
    public static class Translater
    {
        public static string T(this string key)
        {
            return Mvx.Resolve<IMvxLanguageBinder>().GetText(key);
        }

        public static string T(this LocalizeKey key)
        {
            return Mvx.Resolve<IMvxLanguageBinder>().GetText(key.ToString());
        }

        public static string T(this LocalizeKey key, params object[] paramStrings)
        {
            return string.Format(Mvx.Resolve<IMvxLanguageBinder>().GetText(key.ToString()), paramStrings);
        }
    }
}
