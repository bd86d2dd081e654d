using Android.App;
using MvvmCross.Droid.Views;

namespace ZalbeRia.TechMobile.AndroidPhone
{
    /// <summary>
    /// Launcher: runs Setup, which then shows the app's start screen.
    /// </summary>
    [Activity(MainLauncher = true, NoHistory = true)]
    public class SplashScreen : MvxSplashScreenActivity
    {
        public SplashScreen() : base(Resource.Layout.SplashScreen)
        {
        }
    }
}
