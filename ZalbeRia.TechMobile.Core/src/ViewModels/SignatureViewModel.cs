/*
 * Collects a customer signature for one deliverable. Init loads the deliverable by id. Accept
 * turns the signature bytes into Base64 on that deliverable and sends it through
 * IDeliverableService. After a successful send it opens the work order tabs with Signed set to
 * "true".
 */
using System;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Alerts;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Messages;
namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class SignatureViewModel : ExpirableViewModel
    {
        readonly ICommunicationService _communicationService;
        Deliverable _deliverableItem;
        readonly TokenDto _tokenDto;
        IMvxCommand _backCommand;

        /// <summary>
        /// Resolved from the container on every use, not stored.
        /// </summary>
        IDeliverableService _deliverableService => Mvx.Resolve<IDeliverableService>();


        public SignatureViewModel(
            IRepository repository
            , ICommunicationService communicationService)
        {
            _communicationService = communicationService;

            _tokenDto = AppContext.Token;
        }

        /// <summary>
        /// If loading fails, _deliverableItem stays null and Accept then only closes the screen.
        /// </summary>
        public async void Init(int id)
        {
            IsBusy = true;

            try
            {
                _deliverableItem = await _deliverableService.GetDeliverablesById(id);
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null, Translater.T(LocalizeKey.Error), "OK");
            }

            IsBusy = false;
        }

        public async void Accept(byte[] signArray)
        {
            // A null array means nothing was drawn, so the user is told and nothing is sent.
            if(signArray == null)
            {
                Mvx.Resolve<IUserInteraction>().Alert("Your signature is required.", null, "Attention", "OK");
                return;
            }
            if (_deliverableItem == null)
            {
                Close(this);
                return;
            }
            // The service sends the signature as a Base64 string in PhotoFormatBase64.
            _deliverableItem.PhotoFormatBase64 = Convert.ToBase64String(signArray);

            IsBusy = true;

            // A send failure is shown and keeps the user here, so the signature can be sent again.
            try
            {
                await _deliverableService.SendSignature(_deliverableItem);
            }
            catch(Exception ex)
            {
                IsBusy = false;
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null, Translater.T(LocalizeKey.Error), "OK");
                return;
            }

            IsBusy = false;

            // The tabs screen receives the "Signed" parameter with the value "true" so it can tell
            // that it was opened after a signature.
            var parameters = new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("Signed", "true");
            ShowViewModel<WorkOrderTabsViewModel>(parameters);
        }

        public IMvxCommand BackCommand => _backCommand ?? (_backCommand = new MvxCommand(Back));
        private void Back()
        {
            Close(this);
        }

    }
}
