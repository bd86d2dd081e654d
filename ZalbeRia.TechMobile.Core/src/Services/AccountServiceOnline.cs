/*
 * Signs a technician in against the server and keeps the signed-in profile as the only User row in
 * local storage. The same class holds account helpers that are plain request/response calls.
 * LoginAsync gets a token, fetches the profile with it, replaces every stored User with that
 * profile and copies name, id and token into the shared app context. AutoLoginAsync later reads
 * the stored row back and checks its token against the server. Both sign-in paths then hand
 * IdsAvailable to OneSignal, which registers the push device with the server.
 */
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using AutoMapper;

namespace ZalbeRia.TechMobile.Core.Services
{
    public class AccountServiceOnline : IAccountService
    {
        private readonly IRepository _repository;
        private readonly ICommunicationService _communicationService;
        /// <summary>
        /// Both sign-in paths write UserName, UserId, TokenId and UserEmail into this context, as
        /// well as reading DeviceId from it.
        /// </summary>
        private IAppContext _appContext;

        public AccountServiceOnline(IRepository repository, ICommunicationService communicationService, IAppContext appContext)
        {
            _repository = repository;
            _communicationService = communicationService;
            _appContext = appContext;
        }

        public async Task<bool> LoginAsync(string userName, string password)
        {
            // Null or empty credentials return false without any server call.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return false;
            }
            try
            {
                // A token reply containing "error" makes GetLoginTokenAsync throw, and the catch
                // below rethrows it. Rejected credentials therefore reach the caller as an
                // exception rather than as false.
                var token = await GetLoginTokenAsync(userName, password,_appContext.DeviceId);
                var userProfile = await GetUserProfileAsync(token, _appContext.DeviceId);

                // A null mapped profile returns false before anything is stored or written to the
                // context.
                if (userProfile == null)
                {
                    return false;
                }
                // The user name serves as both login and email.
                userProfile.Login = userName;
                userProfile.PassHash = password;
                userProfile.Email = userName;
                userProfile.Token = token;
                userProfile.LastSyncDateUtc = DateTime.UtcNow;

                // Deleting before inserting leaves the new profile as the only User row, which is
                // the row AutoLoginAsync reads back.
                await _repository.DeleteAllAsync<User>();
                await _repository.InsertAsync<User>(userProfile);

                _appContext.UserName = userName;
                _appContext.UserId = userProfile.Id;
                _appContext.TokenId = token;
                _appContext.UserEmail = userName;
                

                // OneSignal calls IdsAvailable once its ids are known, and this method returns
                // true without waiting for that registration.
                Com.OneSignal.OneSignal.Current.IdsAvailable(this.IdsAvailable);
            }
            catch (Exception ex)
            {
                throw;
            }

            return true;
        }
        

        public async Task<bool> LogOutAsync()
        {
            // Only the User rows are removed; the values in the app context are left as they were.
            await _repository.DeleteAllAsync<User>();
            return true;
        }

        public async Task<User> AutoLoginAsync()
        {
            User user = null;

            try
            {

                var table = await _repository.AsQueryable<User>();


                // First throws when no stored User has a non-empty token. The catch turns that,
                // and any server failure, into a null result.
                user = table.First(x => !string.IsNullOrEmpty(x.Token));
                // The context is filled before the profile check, so it holds the stored user's
                // values even when the method returns null.
                _appContext.UserName = user.Login;
                _appContext.UserId = user.Id;
                _appContext.UserEmail = user.Email;
                _appContext.TokenId = user.Token;

                // The fetched profile only confirms that the token still works. Its data is not
                // saved, and the stored row keeps its old fields apart from the sync time.
                var userProfile = await GetUserProfileAsync(user.Token, _appContext.DeviceId);
                if (userProfile == null) 
                    return null;

                user.LastSyncDateUtc = DateTime.UtcNow;
                await _repository.UpdateAsync<User>(user);

                Com.OneSignal.OneSignal.Current.IdsAvailable(this.IdsAvailable);
            }
            catch (Exception ex)
            {
                return null;
            }

            return user;
        }

        public async Task<string> GetAccessCode(string userEmail)
        {
            GetAccessCodeRequest request = new GetAccessCodeRequest
            {
                DeviceId = _appContext.DeviceId,
                UserEmail = userEmail,
                Latitude = 0,
                Longitude = 0
            };

            return await _communicationService.GetAsync<GetAccessCodeRequest, string>(request);
        }

        public async Task<string> GetTechStatusAsync(string userName, string password, string deviceId)
        {
            GetTechStatusRequest request = new GetTechStatusRequest
            {
                UserName = userName,
                Password = password,
                DeviceId = deviceId
            };

            return await _communicationService.GetAsync<GetTechStatusRequest, string>(request);
        }

        /// <summary>
        /// Maps the server profile onto a new User with AutoMapper; the callers fill in login,
        /// token and sync time themselves.
        /// </summary>
        private async Task<User> GetUserProfileAsync(string token, string deviceId)
        {
            var request = new GetProfileRequest
            {
                Token = new TokenDto
                {
                    DeviceId = deviceId,
                    TokenId = token,
                    Latitude = 0,
                    Longitude = 0
                }
            };

            var userDto = await _communicationService.GetAsync<GetProfileRequest, GetProfileResponse>(request);
            var user = Mapper.Map<GetProfileResponse, User>(userDto);

            return user;
        }

        private async Task<string> GetLoginTokenAsync(string userName, string password, string deviceId)
        {
            var request = new GetLoginTokenRequest
            {
                UserName = userName,
                Password = password,
                DeviceId = deviceId
            };

            var token = await _communicationService.GetAsync<GetLoginTokenRequest, string>(request);


            // The server reports failure inside the token string. Any reply containing "error" in
            // any letter case, for example "Error: invalid password", becomes the exception
            // message.
            if (token.ToLower().Contains("error"))
            {
                throw new Exception(token);
            }
            return token;
        }

        /// <summary>
        /// Callback for OneSignal: its userID is passed on as the device id stored on the server,
        /// and pushToken is not used.
        /// </summary>
        async void IdsAvailable(string userID, string pushToken)
        {
            // The device registration is tried again at the next sign-in; a failure must not
            // escape this callback.
            try
            {
                await SendStoreUserAppDeviceAsync(userID);
            }
            catch (Exception)
            {
            }
        }

        public async Task<string> ForgotPasswordAsync(string email, string accessCode)
        {
            // Sent with an empty token id, so it does not depend on a signed-in user.
            var request = new ForgotPasswordRequest
            {
                Email = email,
                AccessCode = accessCode,
                Token = new TokenDto
                {
                    DeviceId = _appContext.DeviceId,
                    TokenId = "",
                    Latitude = 0,
                    Longitude = 0
                }
            };
            var response =
                await _communicationService.GetAsync<ForgotPasswordRequest, ForgotPasswordResponse>(request);
            // A null response yields an empty string rather than null.
            return response?.ResponseDetails??"";
        }

        public async Task<string> ForgotRegisteredEmailAsync(string techId)
        {
            var requests = await _repository.GetAllAsync<TechIdRequest>();

            // Any stored request for the same Tech ID whose IsAvailableRequest is false blocks a
            // repeat. For example, after one recorded call for "T1", a second call for "T1" throws
            // before reaching the server.
            var isRequestExists = requests
                ?.Any(x => x.TechId == techId && !x.IsAvailableRequest) == true;
            if (isRequestExists)
            {
                throw new Exception($"You have already asked to retrieve an email address for Tech ID {techId}.");
            }

            var response =
                await _communicationService.GetAsync<ForgotRegisteredEmailRequest, ForgotRegisteredEmailResponse>(
                    new ForgotRegisteredEmailRequest
                {
                    TechId = techId
                });
            
            // Only replies whose ReferenceType lacks "error" are recorded, so a failed request can
            // be asked again.
            if(!response.ReferenceType.ToLower().Contains("error"))
                await _repository.InsertAsync(
                    new TechIdRequest
                    {
                        TechId = techId,
                        RequestDateUtc = DateTime.UtcNow
                    });


            return response.Response;
        }

        public Task<bool> IsAccountRegistered(string userName)
        {
            var request = new EmailRegisteredRequest()
            {
                EmailAddress = userName
            };
            // Returns the communication task directly, without awaiting it here.
            return _communicationService.GetAsync<EmailRegisteredRequest, bool>(request);
        }

        public async Task<bool> SendStoreUserAppDeviceAsync(string deviceId)
        {
            // Returns false instead of throwing when either dependency is missing.
            if (_appContext == null || _communicationService == null)
                return false;

            var request = new StoreUserAppDeviceRequest
            {
                Token = _appContext.Token,
                AppId = _appContext.OneSignalAppId,
                DeviceId = deviceId
            };

            var response = await _communicationService.GetAsync<StoreUserAppDeviceRequest, ResultResponse>(request);
            // Success is judged only by a non-empty ResponseDetails.
            return !string.IsNullOrEmpty(response.ResponseDetails);
        }


        public async Task<bool> DropAllTables()
        {
            // Delegates the whole reset to the repository's ReCreateBb and always reports true
            // once it completes.
            await _repository.ReCreateBb();
            return true;
        }
    }
}
