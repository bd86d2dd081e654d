/*
 * An activity that inflates the work order layout, gives its list view the adapter held in
 * _listAdapter and then calls Bind.
 */
using Android.App;
using Android.OS;
using MvvmCross.Binding.Droid.Views;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "WorkOrderTasks")]
    public class WorkOrderTasks : Activity
    {
        private WorkOrderTasksListAdapter _listAdapter;
        private MvxListView _listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.work_order_activity);

            _listView = FindViewById<MvxListView>(Resource.Id.workOrderTabSearchList);
            // The list shows whatever _listAdapter references when this line runs.
            _listView.Adapter = _listAdapter;

            Bind();


        }

        protected void Bind()
        {
        }
    }
}
