/*
 * Hosts the work orders screen and the main menu together: the constructor creates both child view
 * models with new and calls Start on each itself, because they are not opened through navigation.
 */
using ZalbeRia.TechMobile.Core.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class MainMenuRootViewModel : BaseViewModel
    {
		private WorkOrdersViewModel _home;
		public WorkOrdersViewModel Home
		{
			get { return _home; }
			set
			{
				_home = value;
				RaisePropertyChanged(() => Home);
			}
		}

		private MainMenuViewModel _menu;
		public MainMenuViewModel Menu
		{
			get { return _menu; }
			set
			{
				_menu = value;
				RaisePropertyChanged(() => Menu);
			}
		}

		public MainMenuRootViewModel()
		{
			Home = new WorkOrdersViewModel();
			Menu = new MainMenuViewModel();

			Home.Start();
			Menu.Start();
		}
    }
}
