/*
 * Supplies the menu's two entries and handles taps on them: refreshing opens a new root screen,
 * and logging off ends the session and returns to the login screen.
 */
using System;
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.Services.Interfaces;
using ZalbeRia.TechMobile.Core.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class MainMenuViewModel : BaseViewModel
    {
		private IAccountService _accountService { get { return Mvx.Resolve<IAccountService>(); } }

        public MainMenuViewModel()
        {
			// The Title strings are also the keys in MainMenuCellTapCommandHandler, so renaming
			// one here needs the same change there.
			MenuItems = new List<MainMenuItem>
			{
				new MainMenuItem {Title = "Refresh WOs", ImgFName = "refresh_25px.png", Enable = true},
				new MainMenuItem {Title = "Logoff", ImgFName = "logout_25px.png", Enable = true}
			};
        }

        public override string ScreenTitle
		{
			get
			{
				return "Main menu";
			}
		}

		private List<MainMenuItem> _menuItems;
		public List<MainMenuItem> MenuItems 
		{
			get { return _menuItems; }
			set { SetProperty(ref _menuItems, value); }
		}

        IMvxCommand _mainMenuCellTapCommand;
        public IMvxCommand MainMenuCellTapCommand
        {
            get
            {
                return _mainMenuCellTapCommand ?? (_mainMenuCellTapCommand = new MvxCommand<MainMenuItem>(MainMenuCellTapCommandHandler));
            }
        }

        /// <summary>
        /// Matches on the exact title text; an unknown title does nothing, and Enable is not
        /// checked here.
        /// </summary>
        void MainMenuCellTapCommandHandler(MainMenuItem item)
        {
            switch (item.Title)
            {
				case "Refresh WOs":
					// Opening a new root screen builds and starts a new WorkOrdersViewModel in its
					// constructor.
					ShowViewModel<MainMenuRootViewModel>();
					break;
				case "Logoff":
					LogOff();
					break;
            }
        }

        public async void LogOff()
        {
            // Navigation to login waits for the logout call; if the call throws, the user stays on
            // this screen.
            await _accountService.LogOutAsync();
            ShowViewModel<LoginViewModel>();
		}
    }

    /// <summary>
    /// One menu row: the display title, an image file name and an enabled flag.
    /// </summary>
    public class MainMenuItem
    {
        public string Title { get; set; }
        public string ImgFName { get; set; }
        public bool Enable { get; set; }
    }
}
