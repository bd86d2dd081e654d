/*
 * Edits a single milestone. After the layout and its sections are looked up, the view model's
 * Milestone is bound to this activity's Milestone property. That property's setter reveals the
 * section matching the milestone: an options selection, a checkbox switch or a text box for
 * tech-edit milestones, and a class section with the save button hidden for the rest. The switch
 * writes "1" or "0" back into the view model's milestone. While subscribed, error messages from
 * the messenger are shown as alert dialogs.
 */
using Android.App;
using Android.OS;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;
using Android.Widget;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.Messages;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugins.Messenger;
using System;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "WorkOrderTaskPerformanceDetail")]
    public class WorkOrderTaskPerformanceDetail : BaseMvxActivity<WorkOrderTaskPerformanceDetailViewModel>
    {
        /// <summary>
        /// Holds the error subscription; disposing it stops delivery.
        /// </summary>
        private MvxSubscriptionToken _errorMessageToken;
        LinearLayout _layoutText;
        LinearLayout _layoutSwith;
        LinearLayout _layoutSelection;
        LinearLayout _layoutClass;
        Button _submitButton;
        Switch _switch;
        Milestone _milestone;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.edit_milestone_item_layout1);


            _layoutText = FindViewById<LinearLayout>(Resource.Id.LayoutTextBox);
            _layoutSwith = FindViewById<LinearLayout>(Resource.Id.LayoutSwitch);
            _layoutClass = FindViewById<LinearLayout>(Resource.Id.LayoutClass);
            _layoutSelection = FindViewById<LinearLayout>(Resource.Id.LayoutSelection);
            _submitButton = FindViewById<Button>(Resource.Id.milestonesSaveButton);
            _switch = FindViewById<Switch>(Resource.Id.Switch);
            // The handler is attached before Binding, so the setter's first write to Checked
            // already flows back to the view model.
            _switch.CheckedChange += ToggleSwitch;

            // Binding must follow the lookups above, because applying it runs the Milestone
            // setter, which uses these views.
            Binding();


        }

        private void ToggleSwitch(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Checked maps to "1" and unchecked maps to "0"; this handler writes no other value.
            ViewModel.Milestone.MilestoneValue = e.IsChecked ? "1" : "0";
        }
        private void Binding()
        {
            var set = this.CreateBindingSet<WorkOrderTaskPerformanceDetail, WorkOrderTaskPerformanceDetailViewModel>();
            set.Bind(this)
                .For(x => x.Milestone)
                .To(vm => vm.Milestone);
            set.Apply();
        }

        /// <summary>
        /// Set by binding from the view model. For a tech-edit milestone, a non-empty Options wins,
        /// then a MilestoneType of "checkbox", and otherwise the text box. For example, empty
        /// Options with type "checkbox" shows the switch.
        /// </summary>
        public Milestone Milestone
        {
            get => _milestone;
            set
            {
                _milestone = value;
                if (_milestone.MilestoneClass == Milestone.TechEditClass)
                {
                    if (!String.IsNullOrEmpty(_milestone.Options))
                    {
                        _layoutSelection.Visibility = Android.Views.ViewStates.Visible;
                    }
                    else if (_milestone.MilestoneType == "checkbox")
                    {
                        _layoutSwith.Visibility = Android.Views.ViewStates.Visible;
                        // Only "1" counts as checked, so an empty value stays untouched. Setting
                        // Checked here also fires ToggleSwitch, which writes back "1" or "0".
                        _switch.Checked = _milestone.MilestoneValue == "1";
                    }
                    else
                    {
                        _layoutText.Visibility = Android.Views.ViewStates.Visible;
                    }
                }
                else
                {
                    _layoutClass.Visibility = Android.Views.ViewStates.Visible;
                    _submitButton.Visibility = Android.Views.ViewStates.Gone;
                }
            }
        }
        public override void Subscriber()
        {
            base.Subscriber();
            // Each message opens a new dialog titled with its Title and showing its Body. Delivery
            // runs on the main thread, where the dialog is built.
            _errorMessageToken = Messenger.SubscribeOnMainThread<ErrorMvxMessage>(message =>
            {
                var alert = new AlertDialog.Builder(this);
                alert.SetMessage(message.Body)
                    .SetTitle(message.Title);
                var dialog = alert.Create();
                dialog.Show();
            });
        }

        public override void UnSubscriber()
        {
            // The token is disposed before the base call and set to null, so a repeated call does
            // nothing.
            _errorMessageToken?.Dispose();
            _errorMessageToken = null;
            base.UnSubscriber();
        }
    }
}
