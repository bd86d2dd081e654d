/*
 * Hosts the out-of-scope list and its action-bar menu. Bindings push the view model's item list
 * into OutOfScopeRepresentModel, which rebuilds the adapter. They also push IsNeedReload into a
 * setter that redraws the rows and the menu and then clears the flag. The menu shows Add until the
 * view model reports IsDone, and after that it shows only Done. Add opens OutOfScopeDialogFragment
 * with this view model, and Done calls DoneTapHandler.
 */
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using ZalbeRia.TechMobile.AndroidPhone.Views.WorkOrderTabs.Tabs.OutOfScopes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.Fragging;
using Java.Lang;

namespace ZalbeRia.TechMobile.AndroidPhone.Views.WorkOrderTabs.Tabs.WorkOrderCheckouts
{
    [Activity(Label = "OutOfScopeView", NoHistory = true)]
    public class OutOfScopeView : MvxFragmentActivity<OutOfScopeViewModel>
    {
        private List<OutOfScopeRepresentModel> _outOfScopeRepresentModel;
        private OutOfScopeListAdapter _listAdapter;
        private ListView _listView;

        public bool IsNeedReload
        {
            // Always reads false. Only writes from the binding matter, and the setter acts only on
            // true.
            get { return false; }
            set
            {
                if (!value) return;
                _listView.InvalidateViews();
                InvalidateOptionsMenu();
                // Resetting the view model's flag lets a later true trigger this setter again.
                ViewModel.IsNeedReload = false;
            }
        }

        public List<OutOfScopeRepresentModel> OutOfScopeRepresentModel
        {
            // Never returns null; an unset list reads as a new empty list.
            get { return _outOfScopeRepresentModel ?? new List<OutOfScopeRepresentModel>(); }
            set
            {
                // A null from the binding is ignored, which keeps the current list and adapter.
                if (value == null)
                {
                    return;
                }

                _outOfScopeRepresentModel = value;
                _listAdapter = new OutOfScopeListAdapter(this, OutOfScopeRepresentModel);
                _listView.Adapter = _listAdapter;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.OutOfScopeView);
            // The bindings applied in Bind write through _listView, so it must be found before
            // Bind runs.
            _listView = FindViewById<ListView>(Resource.Id.listOutOfScope);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            SetActionBar(toolbar);
            ActionBar.Title = "";

            Bind();
        }

        protected void Bind()
        {
            var set = this.CreateBindingSet<OutOfScopeView, OutOfScopeViewModel>();
            set.Bind(this).For(x => x.IsNeedReload).To(vm => vm.IsNeedReload);
            set.Bind(this).For(x => x.OutOfScopeRepresentModel).To(vm => vm.OutOfScopeRepresenterItems);
            set.Apply();
        }

        #region Options menu

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The assignment also sets the activity Title to "Add", and that same value becomes
            // the item text.
            IMenuItem item = menu.Add(this.Title = "Add");
            item.SetIcon(Resource.Drawable.plus);
            item.SetShowAsAction(ShowAsAction.IfRoom);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            if (ViewModel.IsDone)
            {
                // Clearing removes Add, so once IsDone holds, Done is the only entry.
                menu.Clear();
                IMenuItem menuItem = menu.Add("Done");
                menuItem.SetShowAsAction(ShowAsAction.IfRoom);
            }
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Items are told apart by title, ignoring case. Anything not titled done, Add
            // included, opens the dialog.
            if (item.TitleFormatted.ToString().ToLower() != "done")
            {
                var addOutOfScopeDialogFragment = OutOfScopeDialogFragment.NewInstance();
                addOutOfScopeDialogFragment.ViewModel = ViewModel;
                addOutOfScopeDialogFragment.Show(SupportFragmentManager, "dlg1");
            }
            else
            {
                ViewModel.DoneTapHandler();
            }
            return base.OnOptionsItemSelected(item);
        }

        #endregion
    }
}
