/*
 * Shows a work order's milestones in an expandable list bound to the view model. OnCreate inflates
 * the layout and attaches a milestone adapter that shares the activity's binding context. It then
 * binds the view model's Milestones to the adapter and cell taps to its command. Every group is
 * expanded on each resume.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "WorkOrderTasks")]
    public class WorkOrderMilestonesView : BaseMvxActivity<WorkOrderMilestonesViewModel>
    {

        private WorkOrderMilestonesListAdapter _listAdapter;
        private MvxExpandableListView _listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_tabView_workordermilestones);

            _listView = FindViewById<MvxExpandableListView>(Resource.Id.workordermilestonesList);
            // The adapter must exist before Bind, which targets it.
            _listAdapter = new WorkOrderMilestonesListAdapter(this, (IMvxAndroidBindingContext)BindingContext);
            _listView.SetAdapter(_listAdapter);

            Bind();


        }
        protected override void OnResume()
        {
            base.OnResume();
            // Count goes through the cached grouping, so this expands one group per milestone
            // class currently bound. With nothing bound, Count is zero and no group expands.
            for (int i = 0; i < _listAdapter.Count; i++)
            {
                _listView.ExpandGroup(i);
            }
        }

        protected void Bind()
        {

            var set = this.CreateBindingSet<WorkOrderMilestonesView, WorkOrderMilestonesViewModel>();

            // Replacing Milestones with a new object makes the adapter regroup on its next access.
            set.Bind(_listAdapter).For(x => x.ItemsSource).To(vm => vm.Milestones);

            set.Bind(_listView).For(x => x.ItemClick).To(vm => vm.TableCellTapCommand);

            set.Apply();
        }
    }
}
