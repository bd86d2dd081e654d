/*
 * Common base for the app's view models. It exposes the messenger and the app context, both
 * resolved from the container on each access, plus a busy flag that drives the platform loading
 * overlay and a screen title. Appearance subscribes to connectivity messages on the main thread
 * and shows a long toast saying online or offline. DisAppearance disposes that subscription, so
 * the two calls go in pairs.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Platform;

namespace ZalbeRia.TechMobile.Core.ViewModels.Base
{
  public abstract class BaseViewModel : MvxViewModel
  {
    public IMvxMessenger Messenger => Mvx.Resolve<IMvxMessenger>();

    public IAppContext AppContext => Mvx.Resolve<IAppContext>();

    #region IsBusy

    private MvxSubscriptionToken _connectivityToken;

    private void ConnectivityStateHandler(ConnectivityStateMessage stateMessage)
    {
      var userInteraction = Mvx.Resolve<IUserInteraction>();
      var message = stateMessage.IsOnline
        ? Translater.T(LocalizeKey.OnLine)
        : Translater.T(LocalizeKey.OffLine);
      userInteraction.ShowToast(message, ToastLength.Long);
    }

    private string _basyText;

    public string BasyText
    {
      get
      {
        return _basyText;
      }

      set
      {
        SetProperty(ref _basyText, value);
      }
    }

    private bool _isBusy;

    public bool IsBusy
    {
      get { return _isBusy; }
      set
      {
        // Returning early on an unchanged value keeps ShowLoading and HideLoading from being
        // called twice in a row. The overlay shows BasyText, or the localized Working text when
        // BasyText is null or empty.
        if (_isBusy == value)
          return;
        if (value)
        {
          Mvx.Resolve<IUserInteraction>().ShowLoading(string.IsNullOrEmpty(BasyText)
              ? Translater.T(LocalizeKey.Working)
              : BasyText);
        }
        else Mvx.Resolve<IUserInteraction>().HideLoading();
        SetProperty(ref _isBusy, value);
      }
    }

    #endregion

    private string _screenTitle;

    public virtual string ScreenTitle
    {
      get { return _screenTitle; }
      set
      {
        // Null or empty values are ignored and the old title is kept, yet a property change is
        // raised on every set.
        if (!string.IsNullOrEmpty(value) && _screenTitle != value)
        {
          _screenTitle = value;
        }
        RaisePropertyChanged(() => ScreenTitle);
      }
    }

    public virtual void Appearance()
    {
      _connectivityToken = Messenger.SubscribeOnMainThread<ConnectivityStateMessage>(ConnectivityStateHandler);
    }

    public virtual void DisAppearance()
    {
      _connectivityToken?.Dispose();
      _connectivityToken = null;
    }
  }
}
