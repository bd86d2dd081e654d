/*
 * Serves account requests when the device is offline. Every operation that needs the server throws
 * an exception with the localized "not available in offline mode" text. The remaining operations
 * work only against the local repository. Logout and table dropping rebuild the local database,
 * and automatic login reads back a user already stored there, so a session can resume without
 * signing in.
 */
using System.Linq;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Localization;
using System;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Services
{
  public class AccountServiceOffline : IAccountService
  {
    private readonly IRepository _repository;
    private IAppContext _appContext;

    public AccountServiceOffline(IRepository repository, IAppContext appContext)
    {
      _appContext = appContext;
      _repository = repository;
    }
    public Task<bool> LoginAsync(string userName, string password)
    {
      throw new Exception(Translater.T(LocalizeKey.FunctionNotAvailableInOfflineMode));
    }

    /// <summary>
    /// Stored users are deleted before the database is rebuilt, so AutoLoginAsync finds no user
    /// with a token afterwards. The result is true whenever both awaits finish without throwing.
    /// </summary>
    public async Task<bool> LogOutAsync()
    {
      await _repository.DeleteAllAsync<User>();
      await _repository.ReCreateBb();
      return true;
    }

    public Task<string> ForgotPasswordAsync(string email, string accessCode)
    {
      throw new Exception(Translater.T(LocalizeKey.FunctionNotAvailableInOfflineMode));
    }

    public Task<string> ForgotRegisteredEmailAsync(string techId)
    {
      throw new Exception(Translater.T(LocalizeKey.FunctionNotAvailableInOfflineMode));
    }

    public Task<bool> IsAccountRegistered(string userName)
    {
      throw new Exception(Translater.T(LocalizeKey.FunctionNotAvailableInOfflineMode));
    }

    public Task<bool> SendStoreUserAppDeviceAsync(string deviceId)
    {
      throw new Exception(Translater.T(LocalizeKey.FunctionNotAvailableInOfflineMode));
    }

    public async Task<bool> DropAllTables()
    {
      await _repository.ReCreateBb();
      return true;
    }

    /// <summary>
    /// Every technician is reported as "active"; none of the arguments are used and no network call
    /// is made.
    /// </summary>
    public Task<string> GetTechStatusAsync(string userName, string password, string deviceId)
    {
      return Task.Run(() =>
      {
        return "active";
      });
    }

    /// <summary>
    /// Loads all stored users with their children and returns the first one whose Token is
    /// non-empty. Returns null when no user has a token or the table is empty.
    /// </summary>
    public async Task<User> AutoLoginAsync()
    {
      return (await _repository.GetAllWithChildrenAsync<User>(null)).FirstOrDefault(x => !string.IsNullOrEmpty(x.Token));
    }

    public Task<string> GetAccessCode(string userEmail)
    {
      throw new Exception(Translater.T(LocalizeKey.FunctionNotAvailableInOfflineMode));
    }
  }
}
