/*
 * Shows one filtered list of work orders and opens the tabs screen for the tapped order. Init
 * stores the filter that the base class reads and picks the titles. Start then loads the outline,
 * so the filter must be set before Start runs.
 */
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders;
using System;
using MvvmCross.Plugins.Messenger;
using ZalbeRia.TechMobile.Core.Messages;
namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class UniversalWorkOrdersViewModel : BaseWorkOrdersViewModel
    {
        string _ordersTitle;
        string _filter;

        protected override string Filter => _filter;

        public string OrdersTitle
        {
            get { return _ordersTitle; }
            set { SetProperty(ref _ordersTitle, value); }
        }

		public bool IsSectionsExpanded { get; set; }

		/// <summary>
		/// Titles are set only for the four known filters; any other value keeps the filter and
		/// leaves both titles unchanged.
		/// </summary>
		public void Init(string filter, bool isSectionsExpanded = true)
		{
			_filter = filter;
			IsSectionsExpanded = isSectionsExpanded;
            switch (filter)
            {
                case "All Active":
                    ScreenTitle = "All Active Work Orders";
                    OrdersTitle = "Schedule for";
                    break;
                case "Pending Acceptance":
                    ScreenTitle = "Pending Acceptance";
                    OrdersTitle = "Unaccepted Work Orders";
                    break;
                case "Today":
                    ScreenTitle = "Today's Work Order";
                    OrdersTitle = "Schedule for";
                    break;
                case "Payment Pending":
                    ScreenTitle = "Pending Payment";
                    OrdersTitle = "Unpaid Work Orders";
                    break;
                default:
                    break;
            }
        }

        public override void Start()
        {
            base.Start();
            
            GetWorkOrdersOutline();
        }

        protected override void TableCellTap(WorkOrder workOrder)
        {
            // Stored in the shared context before navigating because the tabs screen gets no
            // parameters here.
            AppContext.CurrentWorkOrder = workOrder;
            ShowViewModel<WorkOrderTabsViewModel>();
        }
    }
}
