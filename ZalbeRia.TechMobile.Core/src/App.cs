/*
 * Boots the MvvmCross app by creating the database, registering core services, starting a
 * work-order job, optionally starting OneSignal push, and choosing online or offline service
 * implementations from the connectivity state. Device connectivity events are compared with
 * IAppContext.IsOnline. Real changes are published as ConnectivityStateMessage and handled on the
 * main thread, where the context is updated, long-running tasks are stopped and the matching
 * service set is registered again. IAppContext is the shared state read and written along this
 * path.
 */
using AutoMapper;
using ZalbeRia.TechMobile.Core.Caching;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Infrastructure.Jobs;
using ZalbeRia.TechMobile.Core.Infrastructure.Logging;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.Services.Interfaces;
using ZalbeRia.TechMobile.Core.Services.Offline;
using ZalbeRia.TechMobile.Core.Services.Online;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Localization;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using Plugin.Connectivity;
using System;
using Com.OneSignal;

using System.Net.Http;
using Com.OneSignal.Abstractions;

namespace ZalbeRia.TechMobile.Core
{
    public class App : MvxApplication
    {
        private readonly string _oneSignalAppId;

        /// <summary>
        /// The token is held in a field because MvvmCross messenger subscriptions are weak by
        /// default and would otherwise be collected.
        /// </summary>
        private MvxSubscriptionToken _connectivityStateMessageToken;

        /// <summary>
        /// A null or empty id turns off OneSignal setup in Initialize.
        /// </summary>
        public App(string oneSignalAppId)
        {
            _oneSignalAppId = oneSignalAppId;
        }

        public override void Initialize()
        {
		    Op.Enable = false;

            new Database().Init();
            Mvx.RegisterType<ILogger, ConsoleLogger>();

            AutoMapper.Mapper.Initialize(config =>
            {
                config.AddProfile<AutoMapperProfile>();
            });

            Mvx.ConstructAndRegisterSingleton<IRepository, Repository>();
            Mvx.ConstructAndRegisterSingleton<ICommunicationService, RpcCommunicationService>();
            Mvx.ConstructAndRegisterSingleton<IAppContext, Domain.AppContext>();
            Mvx.ConstructAndRegisterSingleton<IMvxTextProvider, TextProvider>();

		    Mvx.ConstructAndRegisterSingleton<ICacheManager, MemoryCacheManager>();
            // This is a factory registration, so each Resolve returns a new JobManager, and only
            // the instance resolved below runs the job.
            Mvx.RegisterType<JobManager>(() => new JobManager());
			Mvx.RegisterSingleton<IMvxLanguageBinder>(new MvxLanguageBinder(null, null));
			Mvx.RegisterType<IDocumentService, Services.DocumentService>();

            Mvx.RegisterType<INotificationService, NotificationService>();

            var jobManager = Mvx.Resolve<JobManager>();
            jobManager.Run<CheckWorkOrdersJob>();

            if (!string.IsNullOrEmpty(_oneSignalAppId))
            {
                var notificationService = Mvx.Resolve<INotificationService>();
                // Incoming pushes are routed to a NotificationService instance resolved once here.
                OneSignal.Current.StartInit(_oneSignalAppId)
                    .HandleNotificationReceived(notificationService.HandleNotificationReceived)
                    .EndInit();

                Mvx.Resolve<IAppContext>().OneSignalAppId = _oneSignalAppId;
            }

            Mvx.RegisterType<HttpClient>(() => new HttpClient());

            _connectivityStateMessageToken = Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<ConnectivityStateMessage>(CurrentOnConnectivityChanged);
            CrossConnectivity.Current.ConnectivityChanged += (sender, args) =>
            {
                // Events are published only on a real change: if IsOnline is already true and
                // IsConnected is true, nothing is sent, so repeated events do not trigger service
                // swaps.
                if (Mvx.Resolve<IAppContext>().IsOnline != args.IsConnected)
                {
					Mvx.Resolve<IMvxMessenger>().Publish(new ConnectivityStateMessage(args.IsConnected));
                }
            };
            Mvx.Resolve<IAppContext>().IsOnline = CrossConnectivity.Current.IsConnected;

            // The handler is called directly rather than through the messenger so that the default
            // services are registered synchronously before the start view model is set.
            CurrentOnConnectivityChanged(new ConnectivityStateMessage(CrossConnectivity.Current.IsConnected));

            RegisterAppStart<LoginViewModel>();
						
        }

        private void CurrentOnConnectivityChanged(ConnectivityStateMessage message)
        {
            Mvx.Resolve<IAppContext>().IsOnline = message.IsOnline;
            // After any connectivity switch the main menu counts as unsynced.
            Mvx.Resolve<IAppContext>().IsMainMenuSynced = false;

            Mvx.Resolve<ILongRunningTaskService>().Stop();

            // Registering again replaces the earlier mapping for the same interfaces, so later
            // resolves get the new mode's implementation.
            RegisterDefaultTypes(message.IsOnline);
        }

        private void RegisterDefaultTypes(bool isOnline)
        {
            if (isOnline)
                OnlineServicesRegistration();
            else
                OfflineServicesRegistration();
        }

        /// <summary>
        /// ConstructAndRegisterSingleton builds its instance immediately, so these singletons are
        /// constructed again on every switch into online mode, while RegisterType entries are
        /// created on each resolve.
        /// </summary>
        private void OnlineServicesRegistration()
        {
            Mvx.RegisterType<IAccountService, AccountServiceOnline>();
            Mvx.ConstructAndRegisterSingleton<IWorkOrderService, WorkOrderServiceOnline>();
            Mvx.RegisterType<IDeliverableService, DeliverableServiceOnline>();
            Mvx.RegisterType<IMilestoneService, MilestoneServiceOnline>();
            Mvx.ConstructAndRegisterSingleton<IAlertService, AlertServiceOnline>();

            Mvx.ConstructAndRegisterSingleton<ISyncService, SyncServiceOnline>();
            Mvx.ConstructAndRegisterSingleton<IMessagingService, MessagingServiceOnline>();
            
            Mvx.RegisterType<ILogService, LogServiceOnline>();
        }

        /// <summary>
        /// This mirrors the online set interface for interface, so a switch in either direction
        /// replaces every service mode-dependent mapping.
        /// </summary>
        private void OfflineServicesRegistration()
        {
            Mvx.RegisterType<IAccountService, AccountServiceOffline>();
            Mvx.ConstructAndRegisterSingleton<IWorkOrderService, WorkOrderServiceOffline>();
            Mvx.RegisterType<IDeliverableService, DeliverableServiceOffline>();
            Mvx.RegisterType<IMilestoneService, MilestoneServiceOffline>();
            Mvx.ConstructAndRegisterSingleton<IAlertService, AlertServiceOffline>();
            Mvx.ConstructAndRegisterSingleton<ISyncService, SyncServiceOffline>();
            Mvx.ConstructAndRegisterSingleton<IMessagingService, MessagingServiceOffline>();
            
            Mvx.RegisterType<ILogService, LogServiceOffline>();
        }
    }
}
