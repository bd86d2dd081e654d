// Stand-in for MvvmCross.Localization, written from the app's calls.
using MvvmCross.Platform;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
        string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
    }

    /// <summary>Reads texts from the registered IMvxTextProvider, resolved on first use.</summary>
    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceName;
        private readonly string _typeName;
        private IMvxTextProvider _textProvider;

        public MvxLanguageBinder(string namespaceName = null, string typeName = null)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        public string GetText(string entryKey)
        {
            _textProvider = _textProvider ?? Mvx.Resolve<IMvxTextProvider>();
            return _textProvider.GetText(_namespaceName, _typeName, entryKey);
        }
    }
}
