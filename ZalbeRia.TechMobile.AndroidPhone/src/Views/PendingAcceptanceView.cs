/*
 * Shows pending work orders in an expandable list, along with a title and a submit button, all
 * wired through bindings once the widgets are found. The adapter's items, the tap command and the
 * title come from the view model. Two properties whose getters always return false act as binding
 * targets: IsNeedReload refreshes the list when it receives true and then resets the view model
 * flag, and SubmitButtonEnabled enables or disables the button and recolors it.
 */
using Android.App;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.AndroidPhone.Views.UniversalWorkOrders;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using AndroidWidget = Android.Widget;
using Android.Graphics;
using Android.OS;
using MvvmCross.Platform;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "PendingAcceptanceView")]
    public class PendingAcceptanceView : BaseMvxActivity<PendingAcceptanceViewModel>
    {
        PendingAcceptanceAdapter _listAdapter;
        MvxExpandableListView _listView;
        AndroidWidget.TextView _ordersTitle;
        AndroidWidget.Button _submitButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PendingAcceptanceView);
            _ordersTitle = FindViewById<AndroidWidget.TextView>(Resource.Id.PendingAcceptanceView_ordersTitle);
            _submitButton = FindViewById<AndroidWidget.Button>(Resource.Id.PendingAcceptanceView_submitButton);
            _listView = FindViewById<MvxExpandableListView>(Resource.Id.PendingAcceptanceView_ordersList);

            _listAdapter = new PendingAcceptanceAdapter(this, (IMvxAndroidBindingContext)BindingContext);
            _listView.SetAdapter(_listAdapter);
            this.Bind();
        }
        /// <summary>
        /// The setter acts only on true: it redraws the rows and then sets Model.IsNeedReload back
        /// to false, so that a later true arrives as a new change.
        /// </summary>
        public bool IsNeedReload
        {
            get => false;
            set
            {
                if (!value)
                    return;

                _listAdapter.NotifyDataSetChanged(); 
                Model.IsNeedReload = false;
            }
        }
        /// <summary>
        /// Enabled gives the primary theme color and disabled gives light gray. The getter returns
        /// a fixed false, and the OneWay binding below keeps that value from being read back into
        /// the view model.
        /// </summary>
        public bool SubmitButtonEnabled
        {
            get => false;
            set {
                _submitButton.Enabled = value;
                Color color = value ? Resources.GetColor(Resource.Color.colorPrimary, Theme) : Color.LightGray;
                _submitButton.SetBackgroundColor(color);
            }
        }

        protected void Bind()
        {
            var set = this.CreateBindingSet<PendingAcceptanceView, PendingAcceptanceViewModel>();

            // The adapter's ItemsSource is bound in this set, not in OnCreate, so the list fills
            // when Apply runs.
            set.Bind(_listAdapter)
                .For(x => x.ItemsSource)
                .To(vm => vm.WorkOrders);

            set.Bind(_listView)
                .For(x => x.ItemClick)
                .To(vm => vm.TableCellTapCommand);

            set.Bind(_ordersTitle)
                .For(x => x.Text)
                .To(vm => vm.OrdersTitle);

            set.Bind(this)
                .For(x => x.IsNeedReload)
                .To(vm => vm.IsNeedReload);

            set.Bind(this)
                .For(x => x.SubmitButtonEnabled)
                .To(vm => vm.SubmitButtonEnabled)
                .OneWay();

            set.Apply();
        }
    }
}
