/*
 * Login screen that reads the installed package's version name, shows it and stores the same text
 * in the shared IAppContext. It binds the user name field's Enabled state and the Visibility of
 * the password field and three buttons to view model flags through ViewStateConverter. NoHistory
 * keeps the activity off the back stack once the user leaves it. Back has to be pressed twice
 * within three seconds to leave the screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Binding.BindingContext;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "LoginScreen", NoHistory = true)]
    public class LoginView : BaseMvxActivity<LoginViewModel>
    {
        /// <summary>
        /// Set by the first Back press and cleared 3000 ms later; while true, Back leaves the
        /// activity.
        /// </summary>
        private bool _exit = false;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.login);

            EditText usernameEditText = FindViewById<EditText>(Resource.Id.UserNameEditText);
            EditText passwordEditText = FindViewById<EditText>(Resource.Id.PasswordEditText);

            TextView registerButton = FindViewById<TextView>(Resource.Id.RegisterButton);
            TextView forgotPasswordButton = FindViewById<TextView>(Resource.Id.ForgotPasswordButton);
            TextView forgotLoginButton = FindViewById<TextView>(Resource.Id.ForgotLoginButton);
            TextView appVersionTextView = FindViewById<TextView>(Resource.Id.AppVersionTextView);

            var context = ApplicationContext;
            // Flags 0 ask only for basic package info; a VersionName of 1.2 gives the text "ver.
            // 1.2".
            var version = $"ver. {context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName}";

            appVersionTextView.Text = version;

            // The same string goes to the IAppContext resolved from the MvvmCross container, so
            // other code reads the version without asking the package manager again.
            Mvx.Resolve<IAppContext>().Version = version;

            MvxFluentBindingDescriptionSet<LoginView, LoginViewModel> bindingSet = this.CreateBindingSet<LoginView, LoginViewModel>();
            bindingSet.Bind(usernameEditText).For(x => x.Enabled).To(vm => vm.UserNameFieldEnabled);
            // The view model exposes Hidden flags, so each one passes through ViewStateConverter
            // to become a view Visibility value.
            bindingSet.Bind(passwordEditText).For(x => x.Visibility).To(vm => vm.PasswordFieldHidden).WithConversion(new ViewStateConverter());
            bindingSet.Bind(registerButton).For(x => x.Visibility).To(vm => vm.RegisterBtnHidden).WithConversion(new ViewStateConverter());
            bindingSet.Bind(forgotPasswordButton).For(x => x.Visibility).To(vm => vm.ForgotPasswordButtonHidden).WithConversion(new ViewStateConverter());
            bindingSet.Bind(forgotLoginButton).For(x => x.Visibility).To(vm => vm.ForgotLoginButtonHidden).WithConversion(new ViewStateConverter());

            bindingSet.Apply();
        }

        public override void OnBackPressed()
        {
            // A second press inside the window falls through to the default handling, which
            // finishes the activity.
            if (_exit)
            {
                base.OnBackPressed();
                return;
            }

            Toast.MakeText(this, "Press Back again to Exit.", ToastLength.Short).Show();
            _exit = true;
            // The Handler posts to the current thread's looper, and Back runs on the UI thread, so
            // the reset runs there too, 3000 ms after the first press.
            new Android.OS.Handler().PostDelayed(() =>
            {
                _exit = false;
            }, 3000);
        }
    }
}
