/*
 * Lists the work orders that wait for confirmation and lets the user confirm several at once.
 * Tapping a row toggles that order in SelectedOrders, and the submit button is enabled only while
 * that list is not empty. Submitting first asks the user to confirm. Each selected order is then
 * sent to WorkOrderService in turn, and a failure on one order does not stop the others. After the
 * run, only the orders the server accepted leave the selection, the outline is reloaded and
 * IsNeedReload tells the view to redraw.
 */
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.Platform;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public sealed class PendingConfirmationsViewModel : BaseWorkOrdersViewModel
    {
        int _acceptedWosCounter;
        string _ordersTitle;
        List<WorkOrder> _selectedOrders;
        IMvxCommand _submitCommand;
        bool _isNeedReload;
        bool _submitButtonEnabled;

        /// <summary>
        /// The base class uses this fixed filter to choose which orders appear in the list.
        /// </summary>
        protected override string Filter => "Pending Confirmations";

        public string OrdersTitle
        {
            get { return _ordersTitle; }
            set { SetProperty(ref _ordersTitle, value); }
        }

        public PendingConfirmationsViewModel()
        {
            ScreenTitle = OrdersTitle = "Pending Confirmations";
            SelectedOrders = new List<WorkOrder>();
        }

        public List<WorkOrder> SelectedOrders
        {
            get { return _selectedOrders; }
            set { SetProperty(ref _selectedOrders, value); }
        }

        public IMvxCommand SubmitCommand => _submitCommand ?? (_submitCommand = new MvxCommand(Submit));

        /// <summary>
        /// Runs only when the user answers yes in the dialog; a no leaves the selection as it is.
        /// </summary>
        async void Submit()
        {
            if (await Mvx.Resolve<IUserInteraction>().ConfirmAsync("Do you want to confirm all selected Work Orders?", "Confirmation"))
				ConfirmWorkOrders();
		}

		/// <summary>
		/// Orders are confirmed one at a time. A failed call shows an alert and the loop moves on,
		/// so the failed order stays selected and can be sent again.
		/// </summary>
		async void ConfirmWorkOrders()
		{
			var acceptedWo = new List<WorkOrder>();
			foreach (var selectedOrder in SelectedOrders)
			{
				// Set again on each pass because the catch blocks clear it before showing their
				// alert.
				IsBusy = true;
				try
				{
                    await WorkOrderService.ConfirmWorkOrder(selectedOrder.ServerWorkOrderId, selectedOrder.ConfirmationGroup);
                    acceptedWo.Add(selectedOrder);
                }
                catch(ServiceCustomException ex)
                {
                    IsBusy = false;
                    await Mvx.Resolve<IUserInteraction>().AlertAsync(ex.Message, Translater.T(LocalizeKey.Error), "OK");
                }
				catch (System.Exception ex)
				{
					IsBusy = false;
					await Mvx.Resolve<IUserInteraction>().AlertAsync(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), Translater.T(LocalizeKey.Error), "OK");
				}
			}

			// remove context after process all items
			foreach (var o in acceptedWo)
			{
				// Removal waits until the loop ends because changing SelectedOrders inside its own
				// foreach would throw. For example, if three orders are selected and the second
				// fails, one order stays selected and the button stays enabled.
				SelectedOrders.Remove(o);
			}
			SubmitButtonEnabled = SelectedOrders.Count > 0;

			UpdateWorkOrders();
			IsNeedReload = true;
			IsBusy = false;
		}      

        /// <summary>
        /// Reloads the outline from the base class and then raises WorkOrders so bound lists
        /// refresh.
        /// </summary>
        void UpdateWorkOrders()
        {
            GetWorkOrdersOutline();
            RaisePropertyChanged(() => WorkOrders);
        }

        public void Init()
        {
            GetWorkOrdersOutline();
        }

        /// <summary>
        /// Toggles the order's flag and its membership in SelectedOrders together, so the two stay
        /// in step. Tapping the same row twice leaves the selection as it was.
        /// </summary>
        protected override void TableCellTap(WorkOrder workOrder)
        {
            if (workOrder.IsPendingConfirmationSelected)
            {
                workOrder.IsPendingConfirmationSelected = false;

                SelectedOrders.Remove(workOrder);
            }
            else
            {
                workOrder.IsPendingConfirmationSelected = true;

                SelectedOrders.Add(workOrder);
            }

            RaisePropertyChanged(() => WorkOrders);

            SubmitButtonEnabled = SelectedOrders.Count > 0;

            IsNeedReload = true;
        }

		public bool IsNeedReload
		{
			get { return _isNeedReload; }
			set { SetProperty(ref _isNeedReload, value); }
		}

		public bool SubmitButtonEnabled
        {
            get { return _submitButtonEnabled; }
            set { SetProperty(ref _submitButtonEnabled, value); }
        }
	}
}
