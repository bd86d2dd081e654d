/*
 * Shows the out-of-scope entry dialog. The layout is inflated through the fragment's MvvmCross
 * binding context, so its fields bind to whatever view model the host assigns. OK calls that view
 * model's OutOfScopeDelayHandler, and Cancel only closes the dialog.
 */
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.Fragging.Fragments;

namespace ZalbeRia.TechMobile.AndroidPhone.Views.WorkOrderTabs.Tabs.OutOfScopes
{
    public class OutOfScopeDialogFragment : MvxDialogFragment
    {
        public static OutOfScopeDialogFragment NewInstance()
        {

            return new OutOfScopeDialogFragment { Arguments = new Bundle() };
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // Must run before BindingInflate, which needs the binding context to wire up the
            // layout's bindings.
            EnsureBindingContextSet(savedState);
            var view = this.BindingInflate(Resource.Layout.OutOfScopeDialogFragment, null);
            var builder = new AlertDialog.Builder(Activity);
            builder.SetTitle("Out Of Scope");
            builder.SetView(view);
            builder.SetNegativeButton("Cancel", (s, a) => { });
            builder.SetPositiveButton("OK",
                delegate
                {
                    var model = (OutOfScopeViewModel)ViewModel;
                    model.OutOfScopeDelayHandler();
                });
            return builder.Create();
        }
    }
}
