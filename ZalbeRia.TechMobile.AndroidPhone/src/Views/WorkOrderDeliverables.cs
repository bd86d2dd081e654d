/*
 * Shows the view model's deliverables in an expandable list and adds a button that asks the model
 * to add a supplemental entry. OnCreate inflates the layout, builds the adapter around the
 * activity's binding context, wires the button, then binds adapter items to Deliverables and list
 * clicks to TableCellTapCommand. IsNeedReload acts as a refresh signal from the view model rather
 * than stored state. OnResume asks the model to reload table data each time the activity returns
 * to the foreground, and the button handler added in OnCreate is removed in OnDestroy.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using ZalbeRia.TechMobile.Core.Platform;
using MvvmCross.Platform;
using System;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "WorkOrderTasks")]
    public class WorkOrderDeliverables : BaseMvxActivity<WorkOrderDeliverablesViewModel>
    {
        WorkOrderDeliverablesListAdapter _listAdapter;
        MvxExpandableListView _listView;
        ImageButton _addDeliverable;

        protected override void OnResume()
        {
            base.OnResume();
            // Runs after base.OnResume on every resume, including the first one that follows
            // OnCreate.
            Model.ReloadTableData();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.page_work_order_deliverables);

            _listView = FindViewById<MvxExpandableListView>(Resource.Id.WorkOrderTasksListView);
            // The adapter must exist before Bind runs, because Bind targets _listAdapter and
            // _listView; binding earlier would bind to null fields.
            _listAdapter = new WorkOrderDeliverablesListAdapter(this, (IMvxAndroidBindingContext)BindingContext);
            _listView.SetAdapter(_listAdapter);

            _addDeliverable = FindViewById<ImageButton>(Resource.Id.AddNewButt);

            _addDeliverable.Click += AddNewSupplementalHandler;

            Bind();
        }

        void AddNewSupplementalHandler(object sender, EventArgs e)
        {
            Model.AddNewSupplementalCommandHandler();
        }

        protected void Bind()
        {
            var set = this.CreateBindingSet<WorkOrderDeliverables, WorkOrderDeliverablesViewModel>();
            set.Bind(_listAdapter).For(x => x.ItemsSource).To(vm => vm.Deliverables);
            set.Bind(_listView).For(x => x.ItemClick).To(vm => vm.TableCellTapCommand);
            set.Bind(this).For(x => x.IsNeedReload).To(x => x.IsNeedReload);
            set.Apply();
        }

        /// <summary>
        /// The getter always returns false, so only the setter matters: the binding pushes the view
        /// model's value in, and only true triggers a refresh.
        /// </summary>
        public bool IsNeedReload
        {
            get
            {
                return false;
            }

            set
            {
                if (!value)
                    return;

                _listAdapter.NotifyDataSetChanged();
                // Resetting the view model flag means the next refresh request starts again from
                // false.
                ViewModel.IsNeedReload = false;

                // Expands every group index from 0 to the adapter's Count minus one, so with three
                // deliverables groups 0, 1 and 2 show open after the refresh.
                for (int i = 0; i < _listAdapter.Count; i++)
                {
                    _listView.ExpandGroup(i);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _addDeliverable.Click -= AddNewSupplementalHandler;
        }
    }
}
