/*
 * Shows the view model's List in a bound list view and pops up an alert for each InfoMessage
 * received while subscribed. OnViewModelSet loads the layout, attaches the adapter and only then
 * binds the adapter's ItemsSource to List, because the binding targets that adapter instance. The
 * subscription token is kept in a field between Subscriber and UnSubscriber, so the subscription
 * lasts only as long as the token is held.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "Demographics")]
    public class Demographics : BaseMvxActivity<DemographicsViewModel>
    {
        private DemographicsListAdapter _listAdapter;

        private MvxSubscriptionToken _token;

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.demographics);
            // AdjustPan shifts the window so a focused input stays visible instead of resizing the
            // layout.
            Window.SetSoftInputMode(SoftInput.AdjustPan);
            MvxListView lv = FindViewById<MvxListView>(Resource.Id.DemographicsListView);
            _listAdapter = new DemographicsListAdapter(this, BindingContext);
            lv.Adapter = _listAdapter;
            // Must follow the adapter assignment, since Bind targets _listAdapter and would bind a
            // null target otherwise.
            Bind();
        }

        private void Bind()
        {
            MvxFluentBindingDescriptionSet<Demographics, DemographicsViewModel> set =
                this.CreateBindingSet<Demographics, DemographicsViewModel>();
            set.Bind(_listAdapter).For(x => x.ItemsSource).To(vm => vm.List);
            set.Apply();
        }

        public override void Subscriber()
        {
            base.Subscriber();
            _token = Messenger.SubscribeOnMainThread<InfoMessage>(ShowMessage);
        }

        public override void UnSubscriber()
        {
            // The null check makes UnSubscriber harmless when Subscriber never ran; clearing the
            // field stops a second call from disposing the token twice.
            _token?.Dispose();
            _token = null;
            base.UnSubscriber();
        }

        private void ShowMessage(InfoMessage message)
        {
            AlertDialog.Builder dialog = new AlertDialog.Builder(this);
            AlertDialog alertDialog = dialog.Create();
            alertDialog.SetTitle(message.Title);
            alertDialog.SetMessage(message.Body);
            // The only button just hides the dialog.
            alertDialog.SetButton("Ok", (s, ev) => { alertDialog.Hide(); });
            alertDialog.Show();
        }
    }
}
