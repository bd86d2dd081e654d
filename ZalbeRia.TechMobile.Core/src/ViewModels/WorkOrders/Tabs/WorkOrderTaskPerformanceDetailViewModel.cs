/*
 * Edits and submits one milestone of the current work order. Init loads the milestone by id. The
 * switch, text and table-cell commands each write MilestoneValue as a string and then raise a
 * change on Milestone, because the object is mutated rather than replaced. A switch writes "1" or
 * "0", a text field writes its raw text and a tapped option writes its Value. Submit requires the
 * current work order to be checked in and the milestone to have a non-zero Id. It then sends the
 * milestone and closes the view, reporting a send failure through the messenger rather than an
 * alert.
 */
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Alerts;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using System;

namespace ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs
{
    public class WorkOrderTaskPerformanceDetailViewModel : ExpirableViewModel
    {
        private IMilestoneService _milestoneService
        {
            get { return Mvx.Resolve<IMilestoneService>(); }
        }

        /// <summary>
        /// Holds the milestone loaded by Init; the commands and Submit all read it, so they depend
        /// on that load having succeeded.
        /// </summary>
        private Milestone _milestone;

        public Milestone Milestone
        {
            get { return _milestone; }
            set { SetProperty(ref _milestone, value); }
        }

        /// <summary>
        /// Each command is created on first read and then kept.
        /// </summary>
        private IMvxCommand _submitCommand;
        private IMvxCommand _tableCellTapCommand;
        private IMvxCommand _textChangedCommand;
        private IMvxCommand _switchToggleCommand;

        public IMvxCommand SubmitCommand
        {
            get
            {
                _submitCommand = _submitCommand ?? new MvxCommand(Submit);
                return _submitCommand;
            }
        }

        public IMvxCommand TableCellTapCommand
        {
            get
            {
                _tableCellTapCommand = _tableCellTapCommand ?? new MvxCommand<Option>(TableCellTap);
                return _tableCellTapCommand;
            }
        }

        public IMvxCommand TextChangedCommand
        {
            get
            {
                _textChangedCommand = _textChangedCommand ?? new MvxCommand<string>(TextChanged);
                return _textChangedCommand;
            }
        }

        public IMvxCommand SwitchToggleCommand
        {
            get
            {
                _switchToggleCommand = _switchToggleCommand ?? new MvxCommand<bool>(SwitchToggle);
                return _switchToggleCommand;
            }
        }

        private void SwitchToggle(bool isOn)
        {
            Milestone.MilestoneValue = isOn ? "1" : "0";
            // Milestone is changed in place, so SetProperty would see the same reference and not
            // notify; this raise lets bindings update.
            RaisePropertyChanged(() => Milestone);
        }

        private void TextChanged(string text)
        {
            Milestone.MilestoneValue = text;
            RaisePropertyChanged(() => Milestone);
        }

        private void TableCellTap(Option option)
        {
            // The option's Value is stored unchanged as the milestone value.
            Milestone.MilestoneValue = option.Value;
            RaisePropertyChanged(() => Milestone);
        }

        public async void Init(string milestoneId)
        {
            IsBusy = true;
            try
            {
                // On failure Milestone keeps its previous value, which is null on first load.
                Milestone = await _milestoneService.GetMilestoneById(milestoneId);
            }
            catch (Exception exception)
            {
                Mvx.Resolve<IUserInteraction>()
                    .Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, exception.Message), null,
                        Translater.T(LocalizeKey.Error),
                        "OK");
            }

            IsBusy = false;
        }

        public bool SubmitButtonEnabled
        {
            // Read from AppContext on every access, so it reflects the check-in state at the time
            // of the call.
            get { return AppContext.CurrentWorkOrder.IsCheckedIn; }
        }

        public async void Submit()
        {
            // Check-in is tested before the Id, so a milestone that is not checked in always gets
            // this message first.
            if (!SubmitButtonEnabled)
            {
                await Mvx.Resolve<IUserInteraction>()
                    .AlertAsync("Check In required before Submitting Milestones", Translater.T(LocalizeKey.Message), "OK");
                return;
            }
            // An Id of 0 stops the submit with the WOAcceptCheckIn message.
            if (Milestone.Id == 0)
            {
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.WOAcceptCheckIn), null,
                    Translater.T(LocalizeKey.Message), "OK");
                return;
            }

            IsBusy = true;
            try
            {
                // The view closes only after the send succeeds, so on failure it stays open.
                await _milestoneService.SendMilestone(Milestone);
                Close(this);
            }
            catch (Exception ex)
            {
                // The error is published as an ErrorMvxMessage for subscribers to display,
                // carrying both the templated text and the raw message.
                Messenger.Publish(new ErrorMvxMessage(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), ex.Message));
            }
            // Reached on both paths, so the busy flag is cleared even after Close.
            IsBusy = false;
        }
    }
}
