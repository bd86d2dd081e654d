/*
 * Generic base for the app's MvvmCross activities. It locks the screen to portrait and hides the
 * soft keyboard when a touch reaches the activity. It also ties the view model's Appearance and
 * DisAppearance calls to resume and pause. Overrides of Subscriber and UnSubscriber must call the
 * base, or those notifications stop.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Views.InputMethods;
using MvvmCross.Droid.Views;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.ViewModels.Base;

namespace ZalbeRia.TechMobile.AndroidPhone.Views.Base
{
    public class BaseMvxActivity<T> : MvxActivity<T> where T : BaseViewModel
    {
        public IMvxMessenger Messenger => Mvx.Resolve<IMvxMessenger>();
        public T Model => ViewModel;

        #region Activity
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            this.RequestedOrientation = ScreenOrientation.Portrait;

        }

        /// <summary>
        /// Only touches not consumed by a child view reach here.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            HideSoftKeyboard();
            return base.OnTouchEvent(e);
        }

        void HideSoftKeyboard()
        {
            // Throws when nothing has focus and CurrentFocus is null. The exception is swallowed
            // so the touch still reaches the base.
            try
            {
                InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(Activity.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, HideSoftInputFlags.None);
            }
            catch (Exception) { }
        }
        #endregion

        protected override void OnResume()
        {
            base.OnResume();
            Subscriber();
        }

        protected override void OnPause()
        {
            base.OnPause();
            UnSubscriber();
        }

        public virtual void Subscriber()
        {
            this.Model?.Appearance();
        }

        public virtual void UnSubscriber()
        {
            this.Model?.DisAppearance();
        }
    }
}
