/*
 * Fragment that shows the work-order menu list and a separate search-result list. NewInstance
 * creates it with an empty argument bundle and a given view model. OnCreateView sets up the
 * binding context, inflates the layout with bindings, attaches the adapter and then binds items to
 * MenuItems, clicks to GoToWorkOrderListCommand, search-list visibility to IsSearchResultHidden,
 * and IsNeedReload as a refresh signal. OnResume and OnPause tell the view model it has appeared
 * or disappeared.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Droid.Support.V7.Fragging.Fragments;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using Context = Android.Content.Context;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    public class WorkOrders : MvxFragment<WorkOrdersViewModel>
    {
        WorkOrdersListAdapter _listAdapter;
        MvxListView _listView;
        MvxListView _searchListView;

        public static WorkOrders NewInstance(WorkOrdersViewModel viewModel)
        {
            var fragment = new WorkOrders { Arguments = new Bundle(), ViewModel = viewModel };
            return fragment;
        }

        public bool IsSearchListViewHidden
        {
            // Reads as hidden only for Gone; Invisible would count as shown. Accessing it before
            // OnCreateView has found the search list throws a NullReferenceException.
            get { return _searchListView.Visibility == ViewStates.Gone; }
            // True maps to Gone and false maps to Visible, never to Invisible.
            set { _searchListView.Visibility = value ? ViewStates.Gone : ViewStates.Visible; }
        }

        public override void OnResume()
        {
            base.OnResume();
            // The null-conditional call skips Appearance when no view model is attached yet.
            ViewModel?.Appearance();
        }

        public override void OnPause()
        {
            base.OnPause();
            ViewModel?.DisAppearance();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
           
            // The binding context must exist before BindingInflate and before the cast to
            // IMvxAndroidBindingContext when the adapter is built.
            this.EnsureBindingContextIsSet(savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.page_work_orders, null);

            _listView = view.FindViewById<MvxListView>(Resource.Id.WorkOrderListView);
            _listAdapter = new WorkOrdersListAdapter(Context, (IMvxAndroidBindingContext)BindingContext);
            _listView.Adapter = _listAdapter;

            _searchListView = view.FindViewById<MvxListView>(Resource.Id.SearchListView);

            // Bind runs last because it targets the adapter, the list and the search list, which
            // are all assigned above.
            Bind();

            return view;
        }

        void Bind()
        {
            var set = this.CreateBindingSet<WorkOrders, WorkOrdersViewModel>();
            set.Bind(_listAdapter).For(x => x.ItemsSource).To(vm => vm.MenuItems);
            set.Bind(_listView).For(x => x.ItemClick).To(vm => vm.GoToWorkOrderListCommand);
            set.Bind(this).For(x => x.IsSearchListViewHidden).To(vm => vm.IsSearchResultHidden);
            set.Bind(this).For(x => x.IsNeedReload).To(x => x.IsNeedReload);

            set.Apply();
        }

        public bool IsNeedReload
        {
            get
            {
                // Always false, so the binding only ever pushes values in, and a true value acts
                // as a one-shot request.
                return false;
            }

            set
            {
                if (!value)
                    return;
                _listAdapter.NotifyDataSetChanged();
                // Unlike the deliverables screen, no groups need expanding here; clearing the flag
                // lets the next request start from false.
                ViewModel.IsNeedReload = false;
            }
        }
    }
}
