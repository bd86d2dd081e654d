/*
 * Shows a fixed "registration complete" message on screen and, while subscribed, listens for
 * InfoMessage on the main thread to raise an alert built from the message's title and body.
 * Tapping the alert's OK button calls the model's GoToLogin. Subscriber stores the subscription
 * token and UnSubscriber disposes and clears it, so the two must be paired to stop delivery.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using ZalbeRia.TechMobile.Core;

namespace ZalbeRia.TechMobile.AndroidPhone
{
    [Activity(Label = "CompleteRegistrationView")]
    public class CompleteRegistrationView : BaseMvxActivity<CompleteRegistrationViewModel>
    {
        /// <summary>
        /// Keeping this token referenced keeps the messenger subscription alive; disposing it ends
        /// delivery.
        /// </summary>
        private MvxSubscriptionToken _infoMessageToken;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CompleteRegistration);
            string msg = "Your registration is now complete!\n\nTap \"Submit\" to send to Level 10!";
            TextView tv = FindViewById<TextView>(Resource.Id.completRegTextView);
            tv.Text = msg;
        }

        public override void Subscriber()
        {
            base.Subscriber();
            // Main-thread delivery is needed because the handler builds and shows a dialog.
            _infoMessageToken = Messenger.SubscribeOnMainThread<InfoMessage>(CompleteMessage);
        }

        private void CompleteMessage(InfoMessage message)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            AlertDialog alert = builder.Create();
            alert.SetTitle(message.Title);
            alert.SetMessage(message.Body);
            alert.SetButton("OK", (sender, args) =>
            {
                // Only the OK button navigates; closing the dialog any other way leaves the user
                // on this screen.
                Model.GoToLogin();
            });
            alert.Show();
        }

        public override void UnSubscriber()
        {
            base.UnSubscriber();
            // The null-conditional lets UnSubscriber run before Subscriber, or twice, without
            // throwing.
            _infoMessageToken?.Dispose();
            _infoMessageToken = null;
        }
    }
}
