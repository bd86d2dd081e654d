/*
 * Runs sign-in in two steps: the entered name is first checked for registration, and only then is
 * the password field shown and a hashed password submitted. Start tries an automatic login for the
 * last user. Every login path must pass a remote technician-status check before OnLoginSucceeded
 * queues log sending and opens the main menu. Side flows look up a registered email by tech ID,
 * start registration on the demographics screen, or recover a password through an access code. The
 * Hidden and Enabled flags tell the view which fields and buttons belong to the current step.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using ZalbeRia.TechMobile.Core.AppEntities;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.Services.Interfaces;
using ZalbeRia.TechMobile.Core.Security;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
		/// <summary>
		/// Resolved from the container on every access instead of being stored, so each use gets
		/// whatever instance the container returns at that moment.
		/// </summary>
		private IAccountService _accountService { get { return Mvx.Resolve<IAccountService>(); } }
		private IAppContext _appContext { get { return Mvx.Resolve<IAppContext>(); } }

		private IDevice _device;

		public LoginViewModel(IDevice device)
        {
			// Starts busy; Start clears the flag once the auto-login attempt finishes.
			IsBusy = true;
			UserNameFieldEnabled = true;
			PasswordFieldHidden = true;
			RegisterBtnHidden = false;
			ForgotPasswordButtonHidden = true;

			_device = device;
        }

		/// <summary>
		/// A non-empty navigation value prefills the user name; null or empty leaves it unchanged.
		/// </summary>
		public void Init(string userName)
		{
			if(String.IsNullOrEmpty(userName))
				return;
			
			UserName = userName;
		}

		public override async void Start()
        {
			base.Start();

			// Must be set before any status check or password hashing, because both use the device
			// id.
			AppContext.DeviceId = _device.GetUDID();

            IsBusy = true;
			var lastLoginUser = await _accountService.AutoLoginAsync();

			// Auto-login also requires the status check, and it passes the stored PassHash without
			// rehashing; inactive or blocked users are handled inside the check and stay on this
			// screen.
			if (lastLoginUser != null && await IsTechStatusActiveAsync(lastLoginUser.Login, lastLoginUser.PassHash, AppContext.DeviceId))
            {
                OnLoginSucceeded();
            }
            

			IsBusy = false;
		}

		private string _userName;
		public string UserName
		{
			get { return _userName; }
			set { SetProperty(ref _userName, value); }
		}

		private string _password;
		public string Password
		{
			get { return _password; }
			set { SetProperty(ref _password, value); }
		}

		private string _email;
		public string Email
		{
			get { return _email; }
			set { SetProperty(ref _email, value); }
		}

		private string _techId;
		public string TechId
		{
			get { return _techId; }
			set { SetProperty(ref _techId, value); }
		}

		private bool _passwordFieldHidden;
		public bool PasswordFieldHidden
		{
			get { return _passwordFieldHidden; }
			set { SetProperty(ref _passwordFieldHidden, value); }
		}

        private bool _userNameFieldEnabled;
        public bool UserNameFieldEnabled
        {
            get { return _userNameFieldEnabled; }
            set { SetProperty(ref _userNameFieldEnabled, value); }
        }

		private bool _registerBtnHidden;
		public bool RegisterBtnHidden
		{
			get { return _registerBtnHidden; }
			set { SetProperty(ref _registerBtnHidden, value); }
		}

		private bool _forgotPasswordButtonHidden;
		public bool ForgotPasswordButtonHidden
		{
			get { return _forgotPasswordButtonHidden; }
			set { SetProperty(ref _forgotPasswordButtonHidden, value); }
		}

		private bool _forgotLoginButtonHidden;
		public bool ForgotLoginButtonHidden
		{
			get { return _forgotLoginButtonHidden; }
			set { SetProperty(ref _forgotLoginButtonHidden, value); }
		}

		IMvxCommand _loginCommand;
		public IMvxCommand LoginCommand
		{
			get { return _loginCommand ?? (_loginCommand = new MvxCommand(Login)); }
		}

		IMvxCommand _createAccountCommand;
		public IMvxCommand CreateAccountCommand
		{
			get { return _createAccountCommand ?? (_createAccountCommand = new MvxCommand(CreateAccount)); }
		}

		IMvxCommand _forgotLoginCommand;
		public IMvxCommand ForgotLoginCommand
		{
			get { return _forgotLoginCommand ?? (_forgotLoginCommand = new MvxCommand(ForgotRegisteredEmail)); }
		}

		IMvxCommand _forgotPasswordCommand;
		public IMvxCommand ForgotPasswordCommand
		{
			get { return _forgotPasswordCommand ?? (_forgotPasswordCommand = new MvxCommand(ForgotPassword)); }
		}

		async void Login()
		{
			// Both fields are required only once the password field is visible; in the first step
			// an empty name goes straight to the registration check.
			if (!PasswordFieldHidden && (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password)))
			{
				Mvx.Resolve<IUserInteraction>().Alert("Please fill all data.", title: Translater.T(LocalizeKey.Error));
				return;
			}

			// First step: a registered name reveals the password field, hides the register and
			// forgot-login buttons and shows forgot-password; an unknown name shows an explanation
			// and opens the tech-ID email lookup.
			if (PasswordFieldHidden)
			{
				try
				{
					IsBusy = true;

					var isRegistered = await _accountService.IsAccountRegistered(UserName);
					IsBusy = false;

					if (isRegistered)
					{
						PasswordFieldHidden = false;
						RegisterBtnHidden = true;
						ForgotPasswordButtonHidden = false;
						ForgotLoginButtonHidden = true;
					}
					else
					{
						await Mvx.Resolve<IUserInteraction>().AlertAsync("The username or email address entered cannot be found. Please enter your Tech ID below to retrieve your email address on file or press cancel to register with Contoso.", null, "Email Lookup");
						ForgotRegisteredEmail();
					}
				}
				catch (Exception exception)
				{
					FailedRequest(new Error { Exception = exception, Message = exception.Message, Title = Translater.T(LocalizeKey.Error) });
				}
			}
			else
			{
				IsBusy = true;

				try
				{
					// The same hash of password plus device id goes to the status check and then
					// to the login call, and login is tried only when the status is active; a
					// false login result shows no message here.
					if (await IsTechStatusActiveAsync(UserName, GetHashedPassword(Password, Mvx.Resolve<IAppContext>().DeviceId), _appContext.DeviceId))
					{
						if (await _accountService.LoginAsync(UserName, GetHashedPassword(Password, Mvx.Resolve<IAppContext>().DeviceId)))
						{
							OnLoginSucceeded();
						}
					}
				}
				catch (Exception exception)
				{
					FailedRequest(new Error { Exception = exception, Message = exception.Message, Title = Translater.T(LocalizeKey.Error) });
				}

				// Reached whether or not a call threw, because the catch does not rethrow.
				IsBusy = false;
			}
		}

		/// <summary>
		/// Queues the background task named "SendLogs" before navigating to the main menu.
		/// </summary>
		void OnLoginSucceeded()
		{
			Mvx.Resolve<ILongRunningTaskService>().Run("SendLogs");
			ShowViewModel<MainMenuRootViewModel>();
		}

		/// <summary>
		/// Compares the status case-insensitively: "Active" returns true; "inactive" logs out and
		/// deletes stored messages, and "blocked" drops all tables; both then offer to compose a
		/// support email and return false. Any other status returns false, and an exception is
		/// shown as an error and also returns false.
		/// </summary>
		private async Task<bool> IsTechStatusActiveAsync(string userName, string password, string deviceId)
        {
			try
			{
				var statusResult = await _accountService.GetTechStatusAsync(userName, password, deviceId);

				/// Status Active
				if (statusResult.ToLower() == "active")
				{
					return true;
				}

				/// Status inActive
				if (statusResult.ToLower() == "inactive")
				{
					// Logs out before clearing messages and before prompting, so the session has
					// ended whatever the user answers.
					await _accountService.LogOutAsync();
					await Mvx.Resolve<IRepository>().DeleteAllAsync<Message>();
					if (await Mvx.Resolve<IUserInteraction>().ConfirmAsync(Translater.T(LocalizeKey.UserInActiveText), Translater.T(LocalizeKey.UserInActiveTitle), "Email Now", "Cancel"))
					{
						Mvx.Resolve<IUserInteraction>().ShowEmailApplication(new Email()
						{
							To = "support@company.example",
							Subject = $"Inactive User {_appContext.UserName}"
						});
					}

					return false;
				}

				/// Status blocked
				if (statusResult.ToLower() == "blocked")
				{
					// A blocked user loses every local table, not just stored messages.
					await _accountService.DropAllTables();
					if (await Mvx.Resolve<IUserInteraction>().ConfirmAsync(Translater.T(LocalizeKey.UserBlockedText), Translater.T(LocalizeKey.UserBlockedTitle), "Email Now", "Cancel"))
					{
						Mvx.Resolve<IUserInteraction>().ShowEmailApplication(new Email()
						{
							To = "support@company.example",
							Subject = $"Blocked User {_appContext.UserName}"
						});
					}

					return false;
				}
			}
			catch (Exception exception)
			{
				FailedRequest(new Error { Exception = exception, Message = exception.Message, Title = Translater.T(LocalizeKey.Error) });
			}

			return false;
        }

		async void CreateAccount()
		{
			if (string.IsNullOrEmpty(UserName))
			{
				Mvx.Resolve<IUserInteraction>().Alert("Please fill all data.", title: Translater.T(LocalizeKey.Error));
				return;
			}

			if (!Regex.Match(UserName, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$").Success)
			{
				Mvx.Resolve<IUserInteraction>().Alert("Please enter correct email.", title: Translater.T(LocalizeKey.Error));
				return;
			}

			try
			{
				IsBusy = true;
				var isRegistered = await _accountService.IsAccountRegistered(UserName);
				IsBusy = false;

				// An already registered name produces no message and no navigation.
				if (!isRegistered)
				{
					// The anonymous object's email property reaches DemographicsViewModel.Init as
					// its email argument.
					ShowViewModel<DemographicsViewModel> (new { email = UserName });
				}
			}
			catch (Exception exception)
			{
				FailedRequest(new Error { Exception = exception, Message = exception.Message, Title = Translater.T(LocalizeKey.Error) });
			}
		}

		async void ForgotRegisteredEmail()
		{
			var inputResponse = await Mvx.Resolve<IUserInteraction>().InputAsync(Translater.T(LocalizeKey.ForgotMessage), Translater.T(LocalizeKey.ForgotHint), Translater.T(LocalizeKey.ForgotTitle));
			// Cancelling the prompt ends the flow without a request.
			if(!inputResponse.Ok) return;

			try
			{
				IsBusy = true;
				var message = await _accountService.ForgotRegisteredEmailAsync(inputResponse.Text);
				IsBusy = false;

				Mvx.Resolve<IUserInteraction>().Alert(message, title: "");
				// Puts the form back at the first step, so the name is checked for registration
				// again on the next login tap.
				UserNameFieldEnabled = true;
				PasswordFieldHidden = true;

			}
			catch (Exception exception)
			{
				FailedRequest(new Error { Exception = exception, Message = exception.Message, Title = Translater.T(LocalizeKey.Error) });
			}
		}

		async void ForgotPassword()
		{
			var email = "";

			// Prompts again until the user enters text or cancels; empty input shows an error and
			// loops.
			while (true)
			{
				var getInputResponse = await Mvx.Resolve<IUserInteraction>().InputAsync("Enter your registered email below and your password will be sent to that address.", "Email Address", "Password Retrieval");
                if (!getInputResponse.Ok) return;

                if (!string.IsNullOrEmpty(getInputResponse.Text))
                {
					email = getInputResponse.Text;
                    break;
                }
                else
                {
                    await Mvx.Resolve<IUserInteraction>().AlertAsync("Email Address is empty.", Translater.T(LocalizeKey.Error));
                }
			}

			try
			{
				IsBusy = true;
				var message = await _accountService.GetAccessCode(email);
				IsBusy = false;

				// Any reply containing "error", in any letter case, is treated as an unregistered
				// email and ends the flow.
				if (message.ToLower().Contains("error"))
				{
					message = "The email that you entered has not been registered.  Please use your registered email address.";
					await Mvx.Resolve<IUserInteraction>().AlertAsync(message, Translater.T(LocalizeKey.Error));
					return;
				}

				await Mvx.Resolve<IUserInteraction>().AlertAsync(message, "Info");

				var accessCode = "";
				// Same loop for the access code: cancel exits, and empty input shows an error and
				// prompts again.
				while (true)
				{
					var getInputResponse = await Mvx.Resolve<IUserInteraction>().InputAsync("Enter your Access Code.", "Access Code", "Access Code");
					if (!getInputResponse.Ok) return;

					if (!string.IsNullOrEmpty(getInputResponse.Text))
					{
						accessCode = getInputResponse.Text;
						break;
					}
				   await Mvx.Resolve<IUserInteraction>().AlertAsync("Access Code is empty.", Translater.T(LocalizeKey.Error));
				}

				IsBusy = true;
				var retString = await _accountService.ForgotPasswordAsync(email, accessCode);
				IsBusy = false;

				Mvx.Resolve<IUserInteraction>().Alert(retString, title: "Info");
				// Leaves the form at the password step with the name field locked.
				UserNameFieldEnabled = false;
				PasswordFieldHidden = false;
			}
			catch (Exception exception)
			{
				FailedRequest(new Error { Exception = exception, Message = exception.Message, Title = Translater.T(LocalizeKey.Error) });
			}
		}

		void FailedRequest(Error error)
		{
			// AlertAsync is not awaited, so IsBusy is cleared while the alert is still showing;
			// the message is passed through the localized error template.
			Mvx.Resolve<IUserInteraction>().AlertAsync(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, error.Message), error.Title);
			IsBusy = false;
		}

		/// <summary>
		/// Joins password and device id with no separator and returns MD5.GetHashString of that
		/// string in lower case; the same password therefore gives a different input string on each
		/// device.
		/// </summary>
		public string GetHashedPassword(string password, string deviceId)
		{
			var stringToHash = $"{password}{deviceId}";
			return MD5.GetHashString(stringToHash).ToLower();
		}
    }
}
