/*
 * Base for screens that must not be used once the local data is too old. On appearing, it checks
 * how long ago the last sync happened and keeps warning until a fresh sync time is found or the
 * user cancels, which closes the app. It also navigates to the main menu root when a connectivity
 * change message arrives, or straight away when the main menu is not yet synced. The connectivity
 * subscription lives between Appearance and DisAppearance.
 */
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using ZalbeRia.TechMobile.Core.ViewModels.Base;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services;
using System.Linq;
using System.Threading.Tasks;

namespace ZalbeRia.TechMobile.Core.ViewModels.Alerts
{
  public class ExpirableViewModel : BaseViewModel
  {
    private MvxSubscriptionToken _connectivityStateMessageToken;

    #region Properties (injection)

    private IAccountService _accountService => Mvx.Resolve<IAccountService>();
    private IUserInteraction _userInteraction => Mvx.Resolve<IUserInteraction>();
    private IAppContext _appContext => Mvx.Resolve<IAppContext>();
    private IRepository _repository => Mvx.Resolve<IRepository>();
    #endregion

    #region Methods
    // for bug Sync-003 Internet connection timeout
    private async Task CheckLastSyncDateUtc()
    {
      // When the app context has no cached sync time, it is filled from the first stored user;
      // First throws if no user is stored.
      if (!_appContext.LastSyncDateUtc.HasValue)
      {
        var user = (await _repository.AsQueryable<Core.DomainEntities.User>()).First();
        _appContext.LastSyncDateUtc = user.LastSyncDateUtc;
      }

      // Data counts as expired 1.5 days (36 hours) after the last sync. For example, a sync 40
      // hours ago triggers the warning, while one 30 hours ago does not.
      if (_appContext.LastSyncDateUtc.Value.AddDays(1.5) < System.DateTime.UtcNow)
      {
        bool dialogResponse = true;
        while (dialogResponse)
        {
          dialogResponse = await Mvx.Resolve<IUserInteraction>().ConfirmAsync(Translater.T(LocalizeKey.Syn36),
            Translater.T(LocalizeKey.Warning), "OK", "Cancel");
          if (dialogResponse)
          {
            // Re-reads the stored user that has a token. If there is none, or its sync time is
            // still older than 1.5 days, the warning is shown again; otherwise the newer time is
            // cached and the loop ends.
            var user = await _accountService.AutoLoginAsync();

            if (user == null)
              continue;
            if (user.LastSyncDateUtc.AddDays(1.5) < System.DateTime.UtcNow)
              continue;
            _appContext.LastSyncDateUtc = user.LastSyncDateUtc;
            break;
          }
          else
          {
            // Cancel closes the app; dialogResponse is then false, so the loop ends as well.
            _userInteraction.CloseApp();
          }
        }
      }
    }
    #endregion

    #region Overrides of BaseViewModel
    public override async void Appearance()
    {
      base.Appearance();
      // for bug Sync-009 Internet connection is resumed while the app is loading
      _connectivityStateMessageToken = Messenger.SubscribeOnMainThread<ConnectivityStateMessage>(
        x => ShowViewModel<MainMenuRootViewModel>()
        );
      // for bug Sync-003 Internet connection timeout
      await CheckLastSyncDateUtc();

      // Runs only after the expiry check has completed, because the method awaits it first.
      if (!AppContext.IsMainMenuSynced) ShowViewModel<MainMenuRootViewModel>();
    }

    public override void DisAppearance()
    {
      base.DisAppearance();
      _connectivityStateMessageToken?.Dispose();
      _connectivityStateMessageToken = null;
    }

    #endregion
  }
}
