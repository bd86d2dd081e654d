using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Base;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    /// <summary>
    /// Base of the work-order lists. A subclass names its filter and what a tap on a row does.
    /// </summary>
    public abstract class BaseWorkOrdersViewModel : BaseViewModel
    {
        private List<WorkOrder> _workOrders = new List<WorkOrder>();
        private IMvxCommand _tableCellTapCommand;

        protected IWorkOrderService WorkOrderService => Mvx.Resolve<IWorkOrderService>();

        protected abstract string Filter { get; }

        public List<WorkOrder> WorkOrders
        {
            get { return _workOrders; }
            set { SetProperty(ref _workOrders, value); }
        }

        public IMvxCommand TableCellTapCommand => _tableCellTapCommand ?? (_tableCellTapCommand = new MvxCommand<WorkOrder>(TableCellTap));

        protected abstract void TableCellTap(WorkOrder workOrder);

        /// <summary>
        /// Loads the filter's list as the service last synchronized it; the server is not asked.
        /// </summary>
        protected void GetWorkOrdersOutline()
        {
            WorkOrders = WorkOrderService.GetWorkOrdersByFilter(Filter);
        }
    }
}
