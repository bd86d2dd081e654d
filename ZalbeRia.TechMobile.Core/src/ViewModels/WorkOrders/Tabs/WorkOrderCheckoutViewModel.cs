/*
 * Shows and submits the check-out form of the current work order. Init may first receive a JSON
 * list of overages. Start then loads the work order by AppContext.CurrentServerWorkOrderId,
 * unpacks the form stored in its check-out data, and exposes the form's fields and title for
 * binding. On submit, required fields are checked first, then the work order, the edited fields
 * and the overages go to the work order service, and the app returns to the main menu on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalbeRia.TechMobile.Core.Data;
using MvvmCross.Platform;
using Newtonsoft.Json;

using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders;

namespace ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs
{
    public class WorkOrderCheckoutViewModel : ViewModels.Alerts.ExpirableViewModel
    {
        /// <summary>
        /// Resolved from the Mvx container on every access rather than held in a field.
        /// </summary>
        private IWorkOrderService _workOrderService => Mvx.Resolve<IWorkOrderService>();
        private WorkOrder _workOrder = null;

        #region Handlers

        private MvvmCross.Core.ViewModels.IMvxCommand _submitCheckOutFormCommand;

        #endregion

        public WorkOrderCheckoutViewModel()
        {
            // Starts as an empty list so the required-field check has nothing to block before
            // Start replaces it.
            Fields = new List<CheckOutFormElement>();
        }

        public MvvmCross.Core.ViewModels.IMvxCommand SubmitCheckOutFormCommand
        {
            get
            {
                _submitCheckOutFormCommand = _submitCheckOutFormCommand ?? new MvvmCross.Core.ViewModels.MvxCommand(SubmitCheckOutForm);
                return _submitCheckOutFormCommand;
            }
        }

        private List<CheckOutFormElement> _fields;

        public List<CheckOutFormElement> Fields
        {
            get { return _fields; }
            set { SetProperty(ref _fields, value); }
        }


        private double _overage;

        public double Overage
        {
            get { return _overage; }
            set { SetProperty(ref _overage, value); }
        }

        private List<OverageDto> _overages = new List<OverageDto>();

        /// <summary>
        /// Called by MvvmCross with the navigation parameter before Start. A null or empty string
        /// keeps the empty overage list; otherwise the deserialized array replaces it and is sent
        /// on submit.
        /// </summary>
        public void Init(string overages)
        {
              if(!string.IsNullOrEmpty(overages))

                _overages = JsonConvert.DeserializeObject<List<OverageDto>>(overages);
        }


        #region Overriden methods

        public override async void Start()
        {
            base.Start();

            IsBusy = true;
            try
            {
                _workOrder = await _workOrderService.GetWorkOrderByIdAsync(AppContext.CurrentServerWorkOrderId, false);


                // A failure here is caught below and shown in an alert, leaving Fields as it was.
                var formWrapper = JsonConvert.DeserializeObject<FormWrapper>(_workOrder.CheckOutData.FormJsonSerialized);

                var form = formWrapper.CustomForm;

                Fields = form.Fields;
                ScreenTitle = form.Title;
                
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null, Translater.T(LocalizeKey.Error), "OK");
            }
            // Reached after success and after the caught error alike, so the busy flag is always
            // cleared.
            IsBusy = false;
        }

        #endregion

        #region Action

        public async void SubmitCheckOutForm()
        {
            // Only a value equal to the empty string counts as missing. If any required field has
            // one, nothing is sent.
            if (Fields.Any(a => a.Required && a.Value == ""))
            {
                await Mvx.Resolve<IUserInteraction>().AlertAsync(Translater.T(LocalizeKey.AllRequired), Translater.T(LocalizeKey.Message), "OK");
                return;
            }

            SubmitCheckOutFormHandler();
        }

        private async void SubmitCheckOutFormHandler()
        {
            IsBusy = true;
            try
            {
                await _workOrderService.CheckOutWorkOrder(_workOrder, Fields, _overages);
                // Cleared before the awaited success alert so the busy indicator does not sit over
                // the dialog.
                IsBusy = false;
                await Mvx.Resolve<IUserInteraction>().AlertAsync(Translater.T(LocalizeKey.CheckoutFormSuccess), Translater.T(LocalizeKey.Message), "OK");

                // Runs only after the alert is dismissed; on failure the form stays open for
                // another attempt.
                ShowViewModel<MainMenuRootViewModel>();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await Mvx.Resolve<IUserInteraction>().AlertAsync(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), Translater.T(LocalizeKey.Error), "OK");
            }
        }
        #endregion
    }
}
