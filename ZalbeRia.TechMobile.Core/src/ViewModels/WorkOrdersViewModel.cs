/*
 * Drives the main menu: a fixed list of entries showing counts of work orders, alerts and
 * messages, a search over work order ids, and a manual refresh entry. Start clears the synced
 * flag, so the first Appearance runs a full Sync before the counts are read; later appearances
 * skip the sync and only recount. While the screen is shown it subscribes to connectivity,
 * sync-progress and message-refresh events, and DisAppearance disposes all three tokens. Counts
 * flow from AppContext.ViewBag, the alert service and the messaging service into MenuItems, which
 * are addressed by position.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Extensions;
using ZalbeRia.TechMobile.Core.JsonRpc;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.Services.Interfaces;
using ZalbeRia.TechMobile.Core.ViewModels.Base;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using MvxCommand = MvvmCross.Core.ViewModels.MvxCommand;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class WorkOrdersViewModel : BaseViewModel
    {
        /// <summary>
        /// Each service property here resolves from the container on every access.
        /// </summary>
        private IWorkOrderService _workOrderService => Mvx.Resolve<IWorkOrderService>();
        private IMessagingService MessagingService => Mvx.Resolve<IMessagingService>();
        private IAlertService AlertService => Mvx.Resolve<IAlertService>();
        private ISyncService SyncService => Mvx.Resolve<ISyncService>();
        private const string TodaysWorkOrders = "Today's Work Orders";
        private const string PendingConfirmation = "Pending Confirmation";
        private const string PendingAcceptance = "Pending Acceptance";
        private const string AllActiveWorkOrders = "All Active Work Orders";
        private const string PaymentPending = "Pending Payment";
        private const string NewsAlerts = "News & Alerts";
		private const string Messages = "Messages";
		private const string SyncWorkOrders = "Refresh Work Orders";
	    private const string Logs = "Logs";
		/// <summary>
		/// The first placeholder is the synced count and the second the total, so 3 and 8 give
		/// "Synced Records: 3 from 8".
		/// </summary>
		private string _syncInfoTemplate = "Synced Records: {0} from {1}";

		/// <summary>
		/// Each token is null while unsubscribed; Appearance checks for null before subscribing, so
		/// repeated appearances don't add handlers.
		/// </summary>
		private MvxSubscriptionToken _refreshMessagesToken;
		private MvxSubscriptionToken _refreshSyncInfoToken;
		private MvxSubscriptionToken _connectivityStateMessageToken;

        public WorkOrdersViewModel()
        {
            // GetData, CountAlerts and CountMessagesAsync address items by index, so this
            // order must stay in step with those indexes (0 today through 6 messages).
            MenuItems = new ObservableCollection<WorkOrderMenuItem>
            {
                new WorkOrderMenuItem { Name = TodaysWorkOrders, CountWorkOrders = 0 },
                new WorkOrderMenuItem { Name = PendingConfirmation, CountWorkOrders = 0 },
                new WorkOrderMenuItem { Name = PendingAcceptance, CountWorkOrders = 0 },
                new WorkOrderMenuItem { Name = AllActiveWorkOrders, CountWorkOrders = 0 },
                new WorkOrderMenuItem { Name = PaymentPending, CountWorkOrders = 0 },
                new WorkOrderMenuItem { Name = NewsAlerts, CountWorkOrders = 0 },
                new WorkOrderMenuItem { Name = Messages, CountWorkOrders = 0 },
                new WorkOrderMenuItem { Name = SyncWorkOrders, DoNotShowCount = true, CountWorkOrders = 1 },
                new WorkOrderMenuItem { Name = Logs, DoNotShowCount = true, CountWorkOrders = 1 }
            };
        }

        public override void Start()
        {
            base.Start();
            BasyText = Translater.T(LocalizeKey.Sync);
            // Makes the next Appearance run a full sync, so each start of the menu syncs once.
            AppContext.IsMainMenuSynced = false;
        }

        public override async void Appearance()
        {
			base.Appearance();

			IsBusy = true;

	        // The flag is set before the await. An Appearance that re-enters while the sync is
	        // still running, such as one triggered by a connectivity message, therefore skips the
	        // sync.
	        if (!AppContext.IsMainMenuSynced)
	        {
		        AppContext.IsMainMenuSynced = true;
		        await Sync();
	        }

			// Alerts and ViewBag counts are read synchronously; only the message count is awaited.
			CountAlerts();
            GetData();
            await CountMessagesAsync();
            IsNeedReload = true;
            IsBusy = false;

	        if (_connectivityStateMessageToken == null)
	        {
		        // A connectivity change reruns the whole of Appearance, which refreshes the counts
		        // and the IsEnabled flags that depend on AppContext.IsOnline. The token is set by
		        // then, so no second subscription is made.
		        _connectivityStateMessageToken = Messenger.SubscribeOnMainThread<ConnectivityStateMessage>(message => Appearance());
	        }
			
			if (_refreshSyncInfoToken == null)
			{
				// Seeds the text once from the service counters; after that, each SyncWOEvent
				// replaces it.
				SyncInfo = string.Format(_syncInfoTemplate, _workOrderService.OfflineSyncedCount, _workOrderService.TotalOfflineWOs);
				_refreshSyncInfoToken = Messenger.SubscribeOnMainThread<SyncWOEvent>(x => SyncInfo = string.Format(_syncInfoTemplate, x.SyncedCount, x.TotaSyncCount));
			}
			
			if (_refreshMessagesToken == null)
			{
				_refreshMessagesToken = Messenger.SubscribeOnMainThread<RefreshMessages>(message => RefreshMessages());
			}
		}

	    public override void DisAppearance()
	    {
			base.DisAppearance();

		    _connectivityStateMessageToken?.Dispose();
		    _connectivityStateMessageToken = null;

		    _refreshSyncInfoToken?.Dispose();
		    _refreshSyncInfoToken = null;

		    _refreshMessagesToken?.Dispose();
		    _refreshMessagesToken = null;
		}

	    private string _searchString;

        public string SearchString
        {
            get
            {
                return _searchString;
            }
            set
            {
                _searchString = value;

                // A null or empty value hides the results but leaves the previous
                // FilteredWorkOrders in place.
                if (!string.IsNullOrEmpty(value))
                {
                    IsSearchResultHidden = false;
                    FilteredWorkOrders = new ObservableCollection<WorkOrder>();
                    foreach (var workOrder in _workOrderService.GetWorkOrders())
                    {
                        // This is a substring match on the server id: "12" matches both "4120" and
                        // "12".
                        if (workOrder.ServerWorkOrderId.Contains(value))
                        {
                            FilteredWorkOrders.Add(workOrder);
                        }

                        // Stops at the first ten matches, in the order the service returns them.
                        if (FilteredWorkOrders.Count == 10)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    IsSearchResultHidden = true;
                }

                // The setter assigns the field directly instead of using SetProperty, so these
                // raises are what notify the view.
                RaisePropertyChanged(() => SearchString);
                RaisePropertyChanged(() => FilteredWorkOrders);
                RaisePropertyChanged(() => IsSearchResultHidden);
            }
        }


        private bool _isNeedReload;
        public bool IsNeedReload
        {
            get { return _isNeedReload; }
            set { SetProperty(ref _isNeedReload, value); }
        }

		private bool _isSearchResultHidden = true;
		public bool IsSearchResultHidden
		{
			get { return _isSearchResultHidden; }
			set { SetProperty(ref _isSearchResultHidden, value); }
		}

        #region Properties

	    private string _syncInfo;
	    public string SyncInfo
	    {
		    get { return _syncInfo; }
		    set { SetProperty(ref _syncInfo, value); }
	    }

		private ObservableCollection<WorkOrderMenuItem> _menuItems;
        public ObservableCollection<WorkOrderMenuItem> MenuItems
        {
            get { return _menuItems; }
            set { SetProperty(ref _menuItems, value); }
        }

        private ObservableCollection<WorkOrder> _filteredWorkOrders;
        public ObservableCollection<WorkOrder> FilteredWorkOrders
        {
            get { return _filteredWorkOrders; }
            set { SetProperty(ref _filteredWorkOrders, value); }
        }

        #endregion

        #region Commands

        private IMvxCommand _goToWorkOrderListCommand;
        public IMvxCommand GoToWorkOrderListCommand
        {
            get
            {
                // A typed MvxCommand<WorkOrderMenuItem> sits behind the untyped interface, so the
                // view must pass the tapped menu item as the parameter.
                _goToWorkOrderListCommand = _goToWorkOrderListCommand ?? new MvxCommand<WorkOrderMenuItem>(GoToWoList);
                return _goToWorkOrderListCommand;
            }
        }

        private IMvxCommand _goToWorkOrderDetailsCommand;
        public IMvxCommand GoToWorkOrderDetailsCommand
        {
            get
            {
                _goToWorkOrderDetailsCommand = _goToWorkOrderDetailsCommand ?? new MvxCommand<WorkOrder>(GoToWorkOrderDetails);
                return _goToWorkOrderDetailsCommand;
            }
        }

        private void GoToWorkOrderDetails(WorkOrder workOrder)
        {
            // The selected order is handed over through AppContext.CurrentWorkOrder, not as a
            // navigation parameter.
            AppContext.CurrentWorkOrder = workOrder;
            ShowViewModel<WorkOrderTabsViewModel>();
        }
        #endregion

        #region Methods
        private async Task Sync()
        {
	        try
	        {
		        // The offline queue goes first, then alerts, work orders and messages. An
		        // exception in any step skips the remaining steps and the background task.
		        await SyncService.SyncOfflineQueueAsync(); 
				await AlertService.SynchronizeAsync();
				await _workOrderService.SynchronizeAsync();
				await MessagingService.SynchronizeMessagesAsync();

				// The background task starts only while IsBackgroundSyncStarted is false. The flag
				// is set before the task is run, so later syncs do not start it again.
				if (AppContext.IsBackgroundSyncStarted)
				{
					return;
				}

				AppContext.IsBackgroundSyncStarted = true;
				Mvx.Resolve<ILongRunningTaskService>().Run("MainMenuSync");
			}
	        catch (RpcClientUnknownException)
	        {
		        Mvx.Resolve<IUserInteraction>().ShowToast(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, Translater.T(LocalizeKey.ConnectivityProblem)), ToastType.Warning);
	        }
	        catch (Exception ex)
	        {
		        Mvx.Resolve<IUserInteraction>().ShowToast(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), ToastType.Warning);
	        }

		}

        private void GetData()
        {
            // The ViewBag keys differ from the menu names, except for Pending Acceptance, which is
            // why each key is written out here. Each value is cast to int.
            MenuItems[0].CountWorkOrders = (int)AppContext.ViewBag.GetSafety("Today", 0);
            MenuItems[1].CountWorkOrders = (int)AppContext.ViewBag.GetSafety("Pending Confirmations", 0);
            // Confirmations, acceptances and payments follow the online state, and GoToWoList
            // returns at once for a disabled item.
            MenuItems[1].IsEnabled = AppContext.IsOnline;
            MenuItems[2].CountWorkOrders = (int)AppContext.ViewBag.GetSafety(PendingAcceptance, 0);
            MenuItems[2].IsEnabled = AppContext.IsOnline;
            MenuItems[3].CountWorkOrders = (int)AppContext.ViewBag.GetSafety("All Active", 0);
            MenuItems[4].CountWorkOrders = (int)AppContext.ViewBag.GetSafety("Payment Pending", 0);
            MenuItems[4].IsEnabled = AppContext.IsOnline;
            RaisePropertyChanged(() => MenuItems);
            IsNeedReload = true;
        }

        private async void GoToWoList(WorkOrderMenuItem menuItem)
        {
            if (!menuItem.IsEnabled)
            {
                return;
            }
            // Entries with a count below 1 are ignored, except News & Alerts and Refresh Work
            // Orders. Messages with 0 is ignored, while Logs gets through because its count is
            // fixed at 1.
            if (menuItem.CountWorkOrders < 1 && !(menuItem.Name == NewsAlerts || menuItem.Name == SyncWorkOrders)) return;

            switch (menuItem.Name)
            {
                case TodaysWorkOrders:
                    // The anonymous object's properties are passed to the target view model as
                    // navigation parameters.
                    ShowViewModel<UniversalWorkOrdersViewModel>(new { filter = "Today", isToday = true });
                    break;
                case PendingConfirmation:
                    ShowViewModel<PendingConfirmationsViewModel>();
                    break;
                case PendingAcceptance:
                    ShowViewModel<PendingAcceptanceViewModel>();
                    break;
                case AllActiveWorkOrders:
                    ShowViewModel<UniversalWorkOrdersViewModel>(new { filter = "All Active" });
                    break;
                case PaymentPending:
                    ShowViewModel<UniversalWorkOrdersViewModel>(new { filter = "Payment Pending" });
                    break;
                case NewsAlerts:
                    ShowViewModel<AlertsViewModel>();
                    break;
				case Messages:
                    ShowViewModel<MessagingViewModel>();
					break;
				case SyncWorkOrders:
					try
					{
						Op.In("Database read WorkOrderService");
						IsBusy = true;
						// Syncs only work orders, not the offline queue, alerts or messages that
						// Sync covers, and then refreshes the ViewBag counts.
						await _workOrderService.SynchronizeAsync();
						IsBusy = false;
						GetData();

						// Each way out of here pairs Op.In with an Op.Out.
						if (AppContext.IsBackgroundSyncStarted)
						{
							Op.Out();
							break;
						}

						AppContext.IsBackgroundSyncStarted = true;
						Mvx.Resolve<ILongRunningTaskService>().Run("MainMenuSync");
						Op.Out();
					}
					catch (Exception ex)
					{
					    // Resets the busy state that the failed sync left set.
					    IsBusy = false;
					    Op.Out();
					    Mvx.Resolve<IUserInteraction>().ShowToast(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), ToastType.Warning);
					}
					break;
                case Logs:
					ShowViewModel<LogsViewModel>();
				    break;
            }
        }

	    private void CountAlerts()
	    {
		    var alerts = AlertService.GetAlerts();
		    // Index 5 is News & Alerts.
		    MenuItems[5].CountWorkOrders = alerts.Count;
	    }

	    private async Task CountMessagesAsync()
	    {
		    var messages = await MessagingService.GetAllAsync();
		    // A null result counts as zero messages.
		    MenuItems[6].CountWorkOrders = messages?.Count ?? 0;
		    RaisePropertyChanged(() => MenuItems);
	    }

		/// <summary>
		/// Runs as the RefreshMessages callback; it is async void because the messenger does not
		/// await its handlers.
		/// </summary>
		private async void RefreshMessages()
		{
			await CountMessagesAsync();
			IsNeedReload = true;
		}

        #endregion 
    }
}
