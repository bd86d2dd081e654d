/*
 * Activity that shows messages in the layout's list view through a hand-built adapter, with a long
 * press on an item bound to the view model's delete command.
 */
using Android.App;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platform;
using Android.OS;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "MessagingView")]
    public class MessagingView : BaseMvxActivity<MessagingViewModel>
    {
        MessagingListAdapter _listAdapter;
        MvxListView _listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.MessagingView);
            _listView = FindViewById<MvxListView>(Resource.Id.listView);
            // The adapter shares the activity's binding context; Bind runs only after the list
            // view is found and given its adapter.
            _listAdapter = new MessagingListAdapter(this, (IMvxAndroidBindingContext)BindingContext);
            _listView.Adapter = _listAdapter;
            this.Bind();
        }

        protected void Bind()
        {
            var set = this.CreateBindingSet<MessagingView, MessagingViewModel>();
            set.Bind(_listView).For(x => x.ItemLongClick).To(vm => vm.DeleteMessageCommand);
            set.Apply();
        }
    }


}
