using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Alerts;
using ZalbeRia.TechMobile.Core.ViewModels.Base;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    /// <summary>
    /// News and alerts as the alert service last synchronized them; a tap opens the alert.
    /// </summary>
    public class AlertsViewModel : BaseViewModel
    {
        private IMvxCommand _tableCellTapCommand;

        public AlertsViewModel()
        {
            ScreenTitle = "News & Alerts";
        }

        public List<Alert> Alerts => Mvx.Resolve<IAlertService>().GetAlerts();

        public IMvxCommand TableCellTapCommand => _tableCellTapCommand ?? (_tableCellTapCommand = new MvxCommand<Alert>(alert => ShowViewModel<SingleAlertViewModel>(alert)));
    }
}
