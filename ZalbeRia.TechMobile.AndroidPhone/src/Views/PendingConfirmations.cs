/*
 * Shows pending confirmations in an MvvmCross-bound expandable list, with a title label and a
 * submit button. OnCreate finds the views and attaches the adapter before calling Bind, so every
 * binding target already exists. Two write-only properties on the activity serve as binding
 * targets: IsNeedReload refreshes the list and clears the view model flag, and SubmitButtonEnabled
 * enables or disables the button and recolors it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using Android.Widget;
using MvvmCross.Binding.Droid.Views;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.ViewModels;
using Object = Java.Lang.Object;
namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "PendingConfirmations")]
	public class PendingConfirmations : BaseMvxActivity<PendingConfirmationsViewModel>
    {
      
        PendingConfirmationsListAdapter _listAdapter;

        MvxExpandableListView _listView;

        public TextView _lblOrdersTitle;

        Button _submitButton;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_pending_confirmations);
            _lblOrdersTitle = FindViewById<TextView>(Resource.Id.lblOrdersTitle);
            _listView = FindViewById<MvxExpandableListView>(Resource.Id.pendingConfirmationsList);
            _submitButton = FindViewById<Button>(Resource.Id.btnSubmitPendingConfirmations);
             
            // The adapter is given this activity's binding context, so its item views bind in the
            // same context as the screen.
            _listAdapter = new PendingConfirmationsListAdapter(this, (IMvxAndroidBindingContext)BindingContext); 
            _listView.SetAdapter(_listAdapter);
            Bind();
		}
        /// <summary>
        /// The getter always returns false, so only values pushed in from the view model have any
        /// effect.
        /// </summary>
        public bool IsNeedReload
        {
            get
            { 
                return false;
            }
            set
            {
                // A false value, such as the one sent back after the reset below, returns at once
                // without a refresh.
                if (!value)
                    return;
                _listAdapter.NotifyDataSetChanged();
                // Clearing the view model flag after the refresh marks this reload as handled.
                Model.IsNeedReload = false;
            }
        }

        public bool SubmitButtonEnabled
        {
            get
            {
                return false;
            }
            set
            {
                _submitButton.Enabled = value;
                // An enabled button gets the theme's teal color and a disabled one falls back to
                // light gray.
                var color = value ? Resources.GetColor(Resource.Color.teal_color, Theme) : Android.Graphics.Color.LightGray;
                _submitButton.SetBackgroundColor(color);
            }
        }

        protected void Bind()
        {
            var set = this.CreateBindingSet<PendingConfirmations, PendingConfirmationsViewModel>();
            set.Bind(_listAdapter).For(x => x.ItemsSource).To(vm => vm.WorkOrders);
            set.Bind(_listView).For(x => x.ItemClick).To(vm => vm.TableCellTapCommand);
            set.Bind(_lblOrdersTitle).For(x => x.Text).To(vm => vm.OrdersTitle);
            set.Bind(this).For(x => x.IsNeedReload).To(vm => vm.IsNeedReload);
            // The binding is one-way because the getter only returns a constant and has no real
            // state to read back.
            set.Bind(this).For(x => x.SubmitButtonEnabled).To(vm => vm.SubmitButtonEnabled).OneWay();
            set.Apply();
        }
    }
}
