/*
 * Shows a deliverable's photo and comment, and lets the user get a new photo from the gallery or
 * the camera through a menu dialog. OnCreate registers this activity with the current-activity
 * plugin, finds the widgets, and then binds the view model's base64 photo to PhotoBase64 and its
 * comment to the text field. The PhotoBase64 setter decodes each non-null value into the image
 * view. Permission results are passed on to the permissions plugin. Subscriber and UnSubscriber
 * pair an error-message subscription, which shows toasts, with its disposal.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using System;
using AndroidWidget = Android.Widget;
using MvvmCross.Platform;
using Android.Graphics;
using ZalbeRia.TechMobile.Core.Messages;
using MvvmCross.Plugins.Messenger;
using Android.Content.PM;
using Plugin.Permissions;
using Plugin.CurrentActivity;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "DeliverablesView")]
    public class DeliverablesView : BaseMvxActivity<DeliverablesViewModel>
    {
        /// <summary>
        /// Created in Subscriber and disposed and cleared in UnSubscriber, so error toasts stop
        /// once the view unsubscribes.
        /// </summary>
        MvxSubscriptionToken _errorMessageToken;

        AndroidWidget.ImageView _image;
        AndroidWidget.EditText _textDesc;
        AndroidWidget.Button _submitButton;

        string _photoBase64;
        /// <summary>
        /// Binding target for the photo. A null value is ignored, so the image already shown stays;
        /// any other value is decoded and drawn into _image. This requires _image to be found
        /// before the binding is applied.
        /// </summary>
        public string PhotoBase64
        {
            get => _photoBase64;
            set
            {
                if (value == null)
                    return;
                _photoBase64 = value;
                _image.SetImageBitmap(Base64ToBitmap(_photoBase64));
            }
        }

        /// <summary>
        /// Reads and writes the edit text directly, so it works only after OnCreate has assigned
        /// _textDesc.
        /// </summary>
        public string Description
        {
            get => _textDesc.Text;
            set => _textDesc.Text = value;
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Set before base.OnCreate, so the plugin already points at this activity while the
            // base setup runs.
            CrossCurrentActivity.Current.Activity = this;
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.DeliverablesView);

            AndroidWidget.Button dot3 = FindViewById<AndroidWidget.Button>(Resource.Id.ib_menu);
            dot3.Click += ShowMenu;

            _textDesc = FindViewById<AndroidWidget.EditText>(Resource.Id.editText_input);
            _image = FindViewById<AndroidWidget.ImageView>(Resource.Id.imageView);
            _submitButton = FindViewById<AndroidWidget.Button>(Resource.Id.btn_submit);

            // Applied only after the FindViewById calls, because the PhotoBase64 setter draws into
            // _image as soon as the binding pushes a value.
            var bindingSet = this.CreateBindingSet<DeliverablesView, DeliverablesViewModel>();
            bindingSet.Bind(this)
                .For(x => x.PhotoBase64)
                .To(vm => vm.Deliverable.PhotoFormatBase64);
            
            bindingSet.Bind(_textDesc)
                .For(x => x.Text)
                .To(vm => vm.Deliverable.Comment);

            bindingSet.Apply();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Passes the results to the permissions plugin so that its pending permission requests
            // can complete.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void Subscriber()
        {
            base.Subscriber();

            // Subscribed on the main thread because the handler creates a Toast; only the message
            // title is shown.
            _errorMessageToken = Messenger.SubscribeOnMainThread<ErrorMvxMessage>(message =>
            {
                Toast.MakeText(this, message.Title, ToastLength.Short).Show();

            });
        }


        public Bitmap Base64ToBitmap(string base64String)
        {
            // Default flags decode standard base64 and throw on malformed input; DecodeByteArray
            // returns null for bytes that are not an image, and that null then clears the image
            // view.
            var bytes = Android.Util.Base64.Decode(base64String, Android.Util.Base64Flags.Default);
            Bitmap bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            return bitmap;
        }

        private void ShowMenu(object sender, EventArgs e)
        {
            // SetButton, SetButton2 and SetButton3 fill the positive, negative and neutral slots:
            // Gallery, Camera and Exit.
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this);
            AlertDialog alertDialog = dialogBuilder.Create();
            alertDialog.SetTitle("Menu");
            alertDialog.SetButton("Gallery", (s, ev) =>
            {
                ViewModel.DoChoosePicture();

            });
            alertDialog.SetButton2("Camera", (s, ev) =>
            {
                ViewModel.DoTakePicture();

            });

            alertDialog.SetButton3("Exit", (s, ev) =>
            {
                alertDialog.Hide();

            });

            alertDialog.Show();


        }

        /// <summary>
        /// Releases this view's own subscription before the base class cleanup, the reverse of the
        /// order in Subscriber.
        /// </summary>
        public override void UnSubscriber()
        {
            _errorMessageToken?.Dispose();
            _errorMessageToken = null;

            base.UnSubscriber();
        }
    }


}
