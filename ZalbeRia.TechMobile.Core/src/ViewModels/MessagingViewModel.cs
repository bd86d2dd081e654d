/*
 * Shows the user's messages newest first and lets the user delete one after confirming. The list
 * loads when the screen starts, and again whenever a RefreshMessages message arrives between
 * Appearance and DisAppearance. Appearance subscribes and keeps the token; DisAppearance disposes
 * it and clears it, so the screen can appear again without stacking handlers. Loading and deleting
 * both set IsBusy while they run. Each turns any exception into an error alert instead of letting
 * it leave the async void method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Alerts;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class MessagingViewModel : ExpirableViewModel
    {
        #region Services

        /// <summary>
        /// Resolved from the container on every access rather than held in a field.
        /// </summary>
        private IMessagingService MessagingService => Mvx.Resolve<IMessagingService>();

        #endregion

	    /// <summary>
	    /// Non-null exactly while subscribed; the null check in Appearance relies on this so a
	    /// reappearing screen does not subscribe a second time.
	    /// </summary>
	    private MvxSubscriptionToken _refreshMessagesToken;

	    public override void Appearance()
	    {
		    if (_refreshMessagesToken == null)
		    {
			    // Delivered on the main thread, so the handler can set bound properties such as
			    // Messages and IsBusy directly.
			    _refreshMessagesToken = Messenger.SubscribeOnMainThread<RefreshMessages>(message => RefreshMessagesHandler());
		    }
		}

	    public override void DisAppearance()
	    {
		    _refreshMessagesToken?.Dispose();
			_refreshMessagesToken = null;
	    }

        #region Ctor
        public MessagingViewModel()
        {
            
        }

        #endregion

        #region Properties

        private List<Message> _messages;
        public List<Message> Messages
        {
            get { return _messages; }
            set
            {
                SetProperty(ref _messages, value);
            }
        }

		/// <summary>
		/// This is async void so Start and the messenger callback can fire it without awaiting. The
		/// result is sorted after the fetch: timestamps 10:00, 12:00 and 11:00 come out as 12:00,
		/// 11:00 and 10:00.
		/// </summary>
		private async void RefreshMessagesHandler()
		{
			IsBusy = true;
			try
			{
				Messages = await MessagingService.GetAllAsync();
				Messages = Messages.OrderByDescending(o => o.TimeStamp).ToList();
				RaisePropertyChanged(() => Messages);
			}
			catch (Exception ex)
			{
				Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null, Translater.T(LocalizeKey.Error), "OK");
			}

			// Reached after both success and failure, because the catch shows an alert and does
			// not rethrow.
			IsBusy = false;
		}

		public override void Start()
        {
            base.Start();
            ScreenTitle = "Messages";
            // Not awaited, so Start returns while the first load is still running.
            RefreshMessagesHandler();
        }

        private bool _isNeedReload;
        public bool IsNeedReload
        {
            get { return _isNeedReload; }
            set { SetProperty(ref _isNeedReload, value); }
        }

        #endregion

        #region Commands

        private MvxCommand<Message> _deleteMessageCommand;
        public MvxCommand<Message> DeleteMessageCommand
        {
            get
            {
                _deleteMessageCommand = _deleteMessageCommand ?? new MvxCommand<Message>(DeleteMessage);
                return _deleteMessageCommand;
            }
        }

        public async void DeleteMessage(Message message)
        {
	        IUserInteraction userInteraction = Mvx.Resolve<IUserInteraction>();
	        // Cancelling returns before IsBusy is touched and leaves the message in place.
	        if (!await userInteraction.ConfirmAsync("Are you sure you want to delete this message?", "Confirm Delete", "OK", "Cancel"))
	        {
		        return;
	        }

			IsBusy = true;
            try
            {
                // The acknowledgement runs only once the delete succeeded; the errors of both are
                // caught here.
                await MessagingService.DeleteAsync(message);
                await MessagingService.AckMessageAsync(message);
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null, Translater.T(LocalizeKey.Error), "OK");
            }

            IsBusy = false;
        }

        #endregion
    }
}
