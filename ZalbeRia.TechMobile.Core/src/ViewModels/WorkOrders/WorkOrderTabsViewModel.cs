/*
 * Tabs screen for the current work order, which closes itself when a close message names its type.
 */
using MvvmCross.Plugins.Messenger;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.ViewModels.Alerts;

namespace ZalbeRia.TechMobile.Core.ViewModels.WorkOrders
{
    public class WorkOrderTabsViewModel : ExpirableViewModel
    {
        /// <summary>
        /// Kept in a field because MvvmCross Messenger holds subscriptions weakly by default, and a
        /// dropped token would end the subscription.
        /// </summary>
        MvxSubscriptionToken _token;

        public string WorkOrderId
        {
			get { return AppContext.CurrentServerWorkOrderId; }			
        }

        public WorkOrderTabsViewModel()
        {
			// The message is handled on the main thread, and only messages whose Type is this view
			// model close it.
			_token = Messenger.SubscribeOnMainThread<OnCloseMessage>(x =>
			{
				if (x.Type == typeof(WorkOrderTabsViewModel))
				    Close(this);
			});           
		}
	}
}
