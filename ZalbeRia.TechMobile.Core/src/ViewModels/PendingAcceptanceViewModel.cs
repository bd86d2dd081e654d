/*
 * Lists work orders for the pending-acceptance filter and lets the user pick several of them and
 * accept them in one confirmed step. Tapping a row toggles the order's selection flag and its
 * membership in SelectedOrders, and that count drives SubmitButtonEnabled. Submit asks for
 * confirmation, then AcceptWorkOrders calls the service for each selected order in turn. It
 * removes only the accepted orders from the selection and reloads the list. IsNeedReload is set to
 * true after each of these changes.
 */
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Messages;
using MvxCommand = MvvmCross.Core.ViewModels.MvxCommand;
using IMvxCommand = MvvmCross.Core.ViewModels.IMvxCommand;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
	public sealed class PendingAcceptanceViewModel : BaseWorkOrdersViewModel
	{
		/// <summary>
		/// Overrides the base class filter with this screen's name.
		/// </summary>
		protected override string Filter => "Pending Acceptance";

		public PendingAcceptanceViewModel()
		{
			ScreenTitle = "Pending Acceptance";

			// Starts empty, so TableCellTap and AcceptWorkOrders never see a null selection.
			SelectedOrders = new List<WorkOrder>();
		}

		private string _ordersTitle;
		public string OrdersTitle
		{
			get { return _ordersTitle; }
			set { SetProperty(ref _ordersTitle, value); }
		}

		private bool _isNeedReload;
		public bool IsNeedReload
		{
			get { return _isNeedReload; }
			set { SetProperty(ref _isNeedReload, value); }
		}

		private List<WorkOrder> _selectedOrders;
		public List<WorkOrder> SelectedOrders
		{
			get { return _selectedOrders; }
			set { SetProperty(ref _selectedOrders, value); }
		}

		private IMvxCommand _submitCommand;
		public IMvxCommand SubmitCommand
		{
			get
			{
				_submitCommand = _submitCommand ?? new MvxCommand(Submit);
				return _submitCommand;
			}
		}


		private async void Submit()
		{
			var isConfirmed = await Mvx.Resolve<IUserInteraction>().ConfirmAsync("By accepting this assignment you are agreeing to perform the scope as outlined in the work order to include scheduled date and time, deliverables and any associated Terms and Conditions.", "Confirmation", "OK", "Cancel");

			if (isConfirmed)
			{
				// Not awaited, so Submit returns while the accept loop is still running.
				AcceptWorkOrders();
			}
		}

		private async void AcceptWorkOrders()
		{
			// Successes are gathered in a separate list because SelectedOrders cannot be changed
			// while the foreach enumerates it.
			var acceptedWo = new List<WorkOrder>();

			foreach (var selectedOrder in SelectedOrders)
			{
				IsBusy = true;
				try
				{
					// Orders are accepted one at a time, so a failure on one order does not stop
					// the ones after it.
					await WorkOrderService.AcceptWorkOrder(selectedOrder.ServerWorkOrderId);

					acceptedWo.Add(selectedOrder);
				}
				catch (ServiceCustomException ex)
				{
					// Cleared before the alert is shown; the next iteration sets it again.
					IsBusy = false;
					await Mvx.Resolve<IUserInteraction>().AlertAsync(ex.Message, Translater.T(LocalizeKey.Error), "OK");
				}
				catch
				{
					// ignored
				}
			}

			// Only accepted orders leave the selection. For example, if A, B and C are selected
			// and B fails, SelectedOrders ends up holding just B.
			foreach (var wo in acceptedWo)
			{
				this.SelectedOrders.Remove(wo);
			}

			UpdateWorkOrders();
			this.IsNeedReload = true;
			this.IsBusy = false;
		}

		private void UpdateWorkOrders()
		{
			GetWorkOrdersOutline();
			RaisePropertyChanged(() => WorkOrders);
		}

		public void Init()
		{
			this.OrdersTitle = "Schedule for";
			GetWorkOrdersOutline();
			this.IsNeedReload = true;
		}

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
			// Selecting one order gives a count of 1 and enables Submit; tapping that order again
			// gives 0 and disables it.
			this.SubmitButtonEnabled = SelectedOrders.Count > 0;
			IsNeedReload = true;
		}

		private bool _submitButtonEnabled;
		public bool SubmitButtonEnabled
		{
			get { return _submitButtonEnabled; }
			set { SetProperty(ref _submitButtonEnabled, value); }
		}

	}
}
