/*
 * A landscape signature-capture activity. When its Accept button is tapped, the drawn signature is
 * rendered with black strokes on a white background, compressed to JPEG bytes, and passed to the
 * view model's Accept. NoHistory keeps the activity out of the back stack once the user leaves it.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Droid.Views;
using Xamarin.Controls;
using System.IO;

namespace ZalbeRia.TechMobile.AndroidPhone
{

    [Activity(Label = "SignatureView", NoHistory = true, ScreenOrientation = ScreenOrientation.Landscape)]
    public class SignatureView : MvxActivity<SignatureViewModel>
    {
        private SignaturePadView _signature;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SignatureView);
            _signature = FindViewById<SignaturePadView>(Resource.Id.signature_pad);
            var relativeParams = new Android.Widget.RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            // Stretches the pad's background image view to fill its relative-layout parent in both
            // directions.
            _signature.BackgroundImageView.LayoutParameters = relativeParams;
            var button = FindViewById<Button>(Resource.Id.ButtonSignatureAccept);
            button.Click += AcceptHandler;
        }

        private void AcceptHandler(object sender, System.EventArgs e)
        {
            var bitmap = _signature.GetImage(Color.Black, Color.White, true, true);
            // No bitmap (nothing drawn) goes to the view model as null, which it refuses.
            if (bitmap != null)
            {
                using (var stream = new MemoryStream())
                {
                    // A JPEG quality of 0 is Android's smallest-file, lowest-quality setting.
                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 0, stream);
                    // ToArray copies the bytes out before the using block disposes the stream.
                    ViewModel.Accept(stream.ToArray());
                }
            }
            else
            {
                ViewModel.Accept(null);
            }
        }
    }

}
