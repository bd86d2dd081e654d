/*
 * Lists the deliverables checkout fields. OnCreate inflates the checkout layout and attaches a
 * list adapter that shares the activity's binding context. Bind then ties the adapter's
 * ItemsSource to the view model's Fields, so the rows follow that collection. NoHistory drops the
 * activity from the back stack once the user leaves it.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;

namespace ZalbeRia.TechMobile.AndroidPhone.Views.WorkOrderTabs.Tabs.WorkOrderCheckouts
{
    [Activity(Label = "DeliverablesCheckoutView", NoHistory = true)]
    public class DeliverablesCheckoutView : BaseMvxActivity<DeliverablesCheckoutViewModel>
    {
        private DeliverablesCheckoutListAdapter _listAdapter;
        private ListView _listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.WorkOrderCheckoutView);

            _listView = FindViewById<ListView>(Resource.Id.listCheckout);
            // The adapter must exist and be attached before Bind runs, because the binding targets
            // this instance.
            _listAdapter = new DeliverablesCheckoutListAdapter(this, (IMvxAndroidBindingContext)BindingContext);
            _listView.Adapter = _listAdapter;

            Bind();
        }

        protected void Bind()
        {
            var set = this.CreateBindingSet<DeliverablesCheckoutView, DeliverablesCheckoutViewModel>();
            set.Bind(_listAdapter).For(x => x.ItemsSource).To(vm => vm.Fields);
            set.Apply();
        }
    }
}
