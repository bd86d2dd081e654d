/*
 * Lists the work order checkout fields. OnCreate inflates the checkout layout and attaches a list
 * adapter built on the activity's binding context. Bind ties the adapter's ItemsSource to the view
 * model's Fields, so the list follows that collection. Without NoHistory, this activity stays on
 * the back stack.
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
    [Activity(Label = "WorkOrderCheckoutView")]
    public class WorkOrderCheckoutView : BaseMvxActivity<WorkOrderCheckoutViewModel>
    {
        private WorkOrderCheckoutListAdapter _listAdapter;
        private ListView _listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.WorkOrderCheckoutView);

            _listView = FindViewById<ListView>(Resource.Id.listCheckout);
            // It is created before Bind because the ItemsSource binding targets this exact adapter
            // instance.
            _listAdapter = new WorkOrderCheckoutListAdapter(this, (IMvxAndroidBindingContext)BindingContext);
            _listView.Adapter = _listAdapter;
           
            Bind();
        }

        protected void Bind()
        {
            var set = this.CreateBindingSet<WorkOrderCheckoutView, WorkOrderCheckoutViewModel>();
            set.Bind(_listAdapter).For(x => x.ItemsSource).To(vm => vm.Fields);
            set.Apply();
        }
    }
}
