/*
 * Collects a new account's personal details as a list of editable field entries, checks them when
 * the user moves on, and saves them as a User row before opening the skills screen. The
 * constructor builds the fixed list, Init copies the navigation email into the first entry, and
 * GoToNextScreen validates, calls SaveDataToDb, then navigates. The checks and the save both read
 * fields by their position in the list, so the order of entries in the constructor is a contract
 * between these methods.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using SQLiteNetExtensions.Extensions;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class DemographicsViewModel : BaseViewModel
	{
		readonly IRepository _repository;

		private string _email;

		public override string ScreenTitle
		{
			get
			{
				return "Personal Information";
			}
		}

		public DemographicsViewModel(IRepository repository)
		{
			_repository = repository;
			// Used as picker choices only by the State entry; every other entry gets an empty
			// picker list.
			var states = new List<string> {
				"AK", "AL", "AR", "AZ", "CA", "CO", "CT", "DE", "FL", "GA", "HI", "IA", "ID", "IL", "IN", "KS", "KY", "LA", "MA", "MD",
				"ME", "MI", "MN", "MO", "MS", "MT", "NC", "ND", "NE", "NH", "NJ", "NM", "NV", "NY", "OH", "OK", "OR", "PA", "RI", 
				"SC", "SD", "TN", "TX", "UT", "VA", "VT", "WA", "WI", "WV", "WY"};

			// Positions matter: 0 Email, 1–4 name and address, 5 State, 6 Postal Code, 7 Country,
			// 8 and 9 phone numbers, 10 miles, 11 rate. GoToNextScreen and SaveDataToDb index by
			// these numbers, so inserting or reordering an entry shifts every mapping.
			List = new List<DemographicsItem> {
				new DemographicsItem {Name = "Email", Value = "Sample Email", Type="string", Length = 50, Picker = new List<string>()},
				new DemographicsItem {Name = "First Name", Value = "", Type="string", Length = 50, Picker = new List<string>()},
				new DemographicsItem {Name = "Last Name", Value = "", Type="string", Length = 50, Picker = new List<string>()},
				new DemographicsItem {Name = "Street Address", Value = "", Type="string", Length = 50, Picker = new List<string>()},
				new DemographicsItem {Name = "City", Value = "", Type="string", Length = 50, Picker = new List<string>()},
				new DemographicsItem {Name = "State", Value = "", Picker = states, Type="string", Length = 50},
				new DemographicsItem {Name = "Postal Code", Value = "", Type="int", Length = 5, Picker = new List<string>()},
				new DemographicsItem {Name = "Country", Value = "USA", Type="string", Length = 50, Picker = new List<string>()},
				new DemographicsItem {Name = "Phone Number", Value = "", Type="phoneNumber", Length = 10, Picker = new List<string>()},
				new DemographicsItem {Name = "Alternate Phone Number", Value = "", Type="phoneNumber", Length = 10, Picker = new List<string>()},
				new DemographicsItem {Name = "Service Area Miles", Value = "", Type="int", Length = 3, Picker = new List<string>()},
				new DemographicsItem {Name = "Service Rate", Value = "", Type="double", Length = 3, Picker = new List<string>()}
			};
		}

		public void Init(string email)
		{
			// _email keys the user lookup in SaveDataToDb, so it keeps the navigation value even
			// if the user later edits the Email entry.
			_email = email; 
			// Replaces the "Sample Email" placeholder set in the constructor.
			_list [0].Value = _email;
		}

        private List<DemographicsItem> _list;

        public List<DemographicsItem> List
        {
            get { return _list; }
            set { SetProperty(ref _list, value); }
        }

		IMvxCommand _goToNextCommand;
		public IMvxCommand GoToNextCommand
		{
			get { return _goToNextCommand ?? (_goToNextCommand = new MvxCommand(GoToNextScreen)); }
		}

		async void GoToNextScreen()
		{
			var isError = false;
			// Every entry is required, including Country and Service Rate; the scan stops at the
			// first empty value.
			foreach (var item in _list)
			{
				if (String.IsNullOrEmpty(item.Value.ToString()))
				{
					isError = true;
					break;
				}
			}

			if (isError)
			{
				Messenger.Publish(new InfoMessage(Localization.Translater.T(Localization.LocalizeKey.Error), "Please fill all Fields"));
				return;
			}

			// Only a minimum is enforced: a 9-character number is rejected, while 10 or more
			// characters pass.
			if(_list[8].Value.ToString().Length < 10 ||
					_list[9].Value.ToString().Length < 10)
			{
				Messenger.Publish(new InfoMessage("Info", "The phone number should be 10 digits (area code plus number)."));
				return;
			}

			// Same minimum-only rule: "1234" is rejected, "12345" passes.
			if (_list[6].Value.ToString().Length < 5)
			{
				Messenger.Publish(new InfoMessage("Info", "The Postal Code should be 5 digits."));
				return;
			}

			// A failed save shows the exception text and keeps the user on this screen instead of
			// navigating.
			try
			{
				await SaveDataToDb();
			}
			catch (Exception exception)
			{
				Messenger.Publish(new InfoMessage(Localization.Translater.T(Localization.LocalizeKey.Error), exception.Message));
				return;
			}

			ShowViewModel<SkillsViewModel>();
		}

		async Task SaveDataToDb()
		{
			// Looks up the row by the email passed to Init, so saving again updates that row
			// instead of inserting a second one.
			var existingUser = await _repository.GetAsync<User>(x => x.Email == _email);
			var user = existingUser ?? new User();

			user.Email = _list[0].Value.ToString();
			user.FirstName = _list[1].Value.ToString();
			user.LastName = _list[2].Value.ToString();
			user.StreetAdress = _list[3].Value.ToString();
			user.City = _list[4].Value.ToString();
			user.PostalCode = _list[6].Value.ToString();
			user.State = _list[5].Value.ToString();
			user.Country = _list[7].Value.ToString();
			user.PhoneNumber = _list[8].Value.ToString();
			user.AlternatePhoneNumber = _list[9].Value.ToString();
			// Text that does not parse becomes 0: "abc" is saved as 0 and "25" as 25.
			user.ServiceAreaMiles = StringToInt(_list[10].Value.ToString());
			user.ServiceRate =  StringToDouble(_list[11].Value.ToString());

			if (existingUser == null)
			{
				await _repository.InsertAsync(user);
			}
			else
			{
				await _repository.UpdateAsync(user);
			}

			// The shared context changes only after the insert or update completes; Id is read
			// from the same user object after the write.
			AppContext.UserEmail = user.Email;
			AppContext.UserId = user.Id;
		}

		/// <summary>
		/// Returns 0 for null, empty or unparseable text, because TryParse sets the out value to 0
		/// when it fails.
		/// </summary>
		private int StringToInt(string value)
		{
			var result = 0;
			if (!string.IsNullOrEmpty(value))
			{
				int.TryParse(value, out result);
			}

			return result;
		}

		/// <summary>
		/// Works like StringToInt and returns 0.0 on failure; this TryParse overload uses the
		/// current culture, so whether "12,5" or "12.5" parses depends on device settings.
		/// </summary>
		private double StringToDouble(string value)
		{
			var result = 0.0;
			if (!string.IsNullOrEmpty(value))
			{
				double.TryParse(value, out result);
			}

			return result;

		}

    }

	/// <summary>
	/// One form row: a label, the current input, a type and length, and picker choices; Value is an
	/// object, but every reader converts it with ToString.
	/// </summary>
	public class DemographicsItem
	{
		public string Name { get; set; }
		public object Value { get; set; }
		public string Type { get; set; }
		public int Length { get; set; }
		public List<string> Picker { get; set; }
	}
}
