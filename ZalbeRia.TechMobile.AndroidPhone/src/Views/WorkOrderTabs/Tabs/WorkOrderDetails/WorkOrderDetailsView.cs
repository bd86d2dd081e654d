/*
 * Android activity for the work order details tab. It loads a list and a buttons row, adds a
 * code-built buttons panel to that row, and binds itself and each panel button to the view model.
 * Two properties serve only as binding targets, and their getters return constants. A new item
 * list replaces the list adapter. A true reload flag applies the view model's panel visibility and
 * then clears the flag. The fields must be found in OnCreate before the binding set is applied,
 * because the setters use them.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;

namespace ZalbeRia.TechMobile.AndroidPhone.Views.WorkOrderTabs.Tabs.WorkOrderDetails
{
    /// <summary>
    /// First tab: the subject, the work order's sections and the action buttons the view model
    /// leaves visible.
    /// </summary>
    [Activity(Label = "WorkOrderDetailsView")]
    public class WorkOrderDetailsView : BaseMvxActivity<WorkOrderDetailsViewModel>
    {
        ListView _listView;
        LinearLayout _buttons;
        WorkOrderDetailsButtonsPanel _panel;

        /// <summary>
        /// Each new list gets a new adapter.
        /// </summary>
        public List<WorkOrderDetailsRepresentModel> WorkDetailsRepresenterItems
        {
            // Always null, because the property keeps no copy of the list.
            get => null;
            set
            {
                // A null list leaves the current adapter in place.
                if (value != null)
                    _listView.Adapter = new WorkOrderDetailsListAdapter(this, value);
            }
        }

        /// <summary>
        /// Trigger: a true from the view model shows or hides the buttons row, which has no change
        /// notification of its own, then resets the flag.
        /// </summary>
        public bool IsNeedReload
        {
            get => false;
            set
            {
                // The view model's own reset writes false back through the binding, and it stops
                // here.
                if (!value)
                    return;
                _buttons.Visibility = ViewModel.IsButtonsPanelVisible ? ViewStates.Visible : ViewStates.Gone;
                // Clearing the flag lets the next true register as a change again.
                ViewModel.IsNeedReload = false;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.WorkOrderDetailsView);

            _listView = FindViewById<ListView>(Resource.Id.detailsList);
            _buttons = FindViewById<LinearLayout>(Resource.Id.buttonsPanel);
            // The panel is built in code and added to the row, so its buttons exist before they
            // are bound.
            _panel = new WorkOrderDetailsButtonsPanel(this);
            _buttons.AddView(_panel);

            var set = this.CreateBindingSet<WorkOrderDetailsView, WorkOrderDetailsViewModel>();
            set.Bind(this).For(x => x.WorkDetailsRepresenterItems).To(vm => vm.WorkDetailsRepresenterItems);
            set.Bind(this).For(x => x.IsNeedReload).To(vm => vm.IsNeedReload);
            // Each button gets two bindings: its Hidden state and the command it runs.
            set.Bind(_panel.AcceptButton).For(x => x.Hidden).To(vm => vm.IsAcceptHidden);
            set.Bind(_panel.AcceptButton).To(vm => vm.AcceptCommand);
            set.Bind(_panel.DeclineButton).For(x => x.Hidden).To(vm => vm.IsDeclineHidden);
            set.Bind(_panel.DeclineButton).To(vm => vm.DeclineCommand);
            set.Bind(_panel.ConfirmScheduleButton).For(x => x.Hidden).To(vm => vm.IsConfirmScheduleHidden);
            set.Bind(_panel.ConfirmScheduleButton).To(vm => vm.ConfirmScheduleCommand);
            set.Bind(_panel.ConfirmAppointmentButton).For(x => x.Hidden).To(vm => vm.IsConfirmAppointmentHidden);
            set.Bind(_panel.ConfirmAppointmentButton).To(vm => vm.ConfirmAppointmentCommand);
            set.Bind(_panel.CheckInButton).For(x => x.Hidden).To(vm => vm.IsCheckInHidden);
            set.Bind(_panel.CheckInButton).To(vm => vm.CheckInCommand);
            set.Bind(_panel.CheckOutButton).For(x => x.Hidden).To(vm => vm.IsCheckOutHidden);
            set.Bind(_panel.CheckOutButton).To(vm => vm.CheckOutCommand);
            // Apply starts the bindings and can call the setters right away, so the fields above
            // must already be set.
            set.Apply();
        }
    }
}
