using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Services
{
    /// <summary>
    /// Handles sign-in and account state for the tech using the device.
    /// </summary>
    public interface IAccountService
    {
        Task<bool> LoginAsync(string userName, string password);

        Task<bool> LogOutAsync();

        /// <summary>
        /// Requires the access code obtained through GetAccessCode for the same email.
        /// </summary>
        Task<string> ForgotPasswordAsync(string email, string accessCode);

        Task<string> ForgotRegisteredEmailAsync(string techId);

        /// <summary>
        /// Checks whether the user name is already registered.
        /// </summary>
        Task<bool> IsAccountRegistered(string userName);


        /// <summary>
        /// Links this device id to the signed-in user, so the server can send push notifications to
        /// it.
        /// </summary>
        Task<bool> SendStoreUserAppDeviceAsync(string deviceId);

        /// <summary>
        /// Wipes the local tables, so any unsynced local data is lost.
        /// </summary>
        Task<bool> DropAllTables();

        /// <summary>
        ///     Gets a status of a Tech.
        /// </summary>
        /// <param name="userName">userName.</param>
        /// <param name="password">password.</param>
        /// <returns>active / blocked / inactive string value.</returns>
        Task<string> GetTechStatusAsync(string userName, string password, string deviceId);

        /// <summary>
        /// Auto log in, by last logged tech. 
        /// returns User Object when available otherwise returns null.
        /// </summary>
        /// <returns>User Object</returns>
        Task<User> AutoLoginAsync();
        /// <summary>
        /// Requests the code that ForgotPasswordAsync expects.
        /// </summary>
        Task<string> GetAccessCode(string userEmail);
    }
}
