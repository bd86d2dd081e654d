/*
 * Loads a deliverable by id, parses the check-out form JSON stored on it into a list of form
 * fields for binding, and submits those fields back through the deliverable service. Init must
 * finish before a submit, because the handler passes on the deliverable that Init loads and reads
 * its Id. A submit with any field left as an empty string shows an alert and sends nothing. After
 * a successful send it navigates to the signature screen for the same deliverable. Load failures
 * show a generic error alert, while submit failures are split between the service's own exception
 * type and everything else.
 */
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Alerts;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.Platform;
using System;
using ZalbeRia.TechMobile.Core.Localization;

namespace ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs
{
    public class DeliverablesCheckoutViewModel : ExpirableViewModel
    {
        /// <summary>
        /// Resolved from the MvvmCross container on every access rather than stored.
        /// </summary>
        private IDeliverableService _deliverableService
        {
            get { return Mvx.Resolve<IDeliverableService>(); }
        }

        /// <summary>
        /// Set by Init and used by the submit handler for the service call and the navigation id,
        /// so it stays null if loading failed.
        /// </summary>
        private Deliverable _deliverableCheckOutForm;
        private List<CheckOutFormElement> _fields = new List<CheckOutFormElement>();

        public List<CheckOutFormElement> Fields
        {
            get { return _fields; }
            set { SetProperty(ref _fields, value); }
        }

        public async void Init(int id)
        {
            IsBusy = true;
            try
            {
                _deliverableCheckOutForm = await _deliverableService.GetDeliverablesById(id);
                // The JSON is read as a FormWrapper whose CustomForm carries the Fields list that
                // becomes the bound fields.
                var form = JsonConvert.DeserializeObject<FormWrapper>(_deliverableCheckOutForm.CheckOutData.FormJsonSerialized).CustomForm;
                Fields = form.Fields;
                // The setter notifies only when the reference changes, and this raise notifies
                // bindings regardless.
                RaisePropertyChanged(() => Fields);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing deliverable or malformed JSON, ends up here and
                // leaves Fields as it was.
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null, Translater.T(LocalizeKey.Error), "OK");
            }

            // Reached after both success and failure, so the busy flag is cleared either way.
            IsBusy = false;
        }

        private IMvxCommand _submitCheckOutFormCommand;
        public IMvxCommand SubmitCheckOutFormCommand
        {
            get
            {
                // Created on first read and then reused.
                _submitCheckOutFormCommand = _submitCheckOutFormCommand ??
                                             new MvxCommand(SubmitCheckOutForm);
                return _submitCheckOutFormCommand;
            }
        }

        public async void SubmitCheckOutForm()
        {
            // The check runs over every entry in Fields and blocks only values equal to the empty
            // string.
            if (Fields.Any(a => a.Value == ""))
            {
                await Mvx.Resolve<IUserInteraction>().AlertAsync("All required fields must be entered.", "Message",
                    "OK");
                return;
            }
            // SubmitCheckOutFormHandler is async void and is not awaited, so this method returns
            // while the submission is still running.
            SubmitCheckOutFormHandler();
        }

        /// <summary>
        /// Saved the form
        /// </summary>
        private async void SubmitCheckOutFormHandler()
        {
            IsBusy = true;
            try
            {
                await _deliverableService.SubmitCheckOutDeliverable(_deliverableCheckOutForm, Fields);
                IsBusy = false;
                // Navigation happens only after the service call completes without throwing, and
                // the busy flag is cleared just before it.
                ShowViewModel<SignatureViewModel>(new { id = _deliverableCheckOutForm.Id });
            }
            catch (Services.ServiceCustomException exception)
            {
                // ServiceCustomException is caught first so that its own message is shown as a
                // warning, and any other exception gets the generic error template.
                IsBusy = false;
                await Mvx.Resolve<IUserInteraction>().AlertAsync(exception.Message, Translater.T(LocalizeKey.Warning),
                    "OK");
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await Mvx.Resolve<IUserInteraction>().AlertAsync(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), Translater.T(LocalizeKey.Error), "OK");
            }
        }
    }
}
