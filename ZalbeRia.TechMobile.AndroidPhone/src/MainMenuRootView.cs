/*
 * Hosts the main menu: a drawer whose list is half the screen wide, an action-bar toggle that
 * opens and closes it, and a WorkOrders fragment built from the view model's Home. OnResume and
 * OnPause forward to the view model's Appearance and DisAppearance. Back has to be pressed twice
 * within three seconds before the activity's default back handling runs. The nested toggle class
 * renames the action bar as the drawer opens or closes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using ZalbeRia.TechMobile.AndroidPhone.Views;
using ZalbeRia.TechMobile.Core.ViewModels;
using HockeyApp.Android;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using System;

namespace ZalbeRia.TechMobile.AndroidPhone
{
    [Activity(Label = "Work Orders Menu", MainLauncher = false, Icon = "@drawable/logo", Theme = "@style/Theme.AppCompat.Light", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainMenuRootView : MvxAppCompatActivity<MainMenuRootViewModel>
    {
        DrawerLayout _drawerLayout;
        MvxListView _drawerList;
        MyActionBarDrawerToggle _drawerToggle;
        IMvxMessenger _messanger;
        private bool _exit = false;//переменная для отслеживания двойного нажатия back для выхода из приложения         

        public MainMenuRootView()
        {
            _messanger = Mvx.Resolve<IMvxMessenger>();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.MainMenuRoot);

            CrashManager.Register(this, "<hockeyapp-app-id>");

            _drawerLayout = FindViewById<DrawerLayout>(Resource.Id.MenuDrawerLayout);
            _drawerLayout.SetDrawerShadow(Resource.Drawable.drawer_shadow, Android.Support.V4.View.GravityCompat.End);
            _drawerList = FindViewById<MvxListView>(Resource.Id.left_drawer);
            // The cast assumes the activity's BindingContext is an Android binding context. Any
            // other type throws InvalidCastException.
            _drawerList.Adapter = new MainMenuListAdapter(BaseContext, (IMvxAndroidBindingContext)BindingContext);


            // Integer division rounds down. A 1080-pixel-wide screen gives 540, and a 1081-pixel
            // one also gives 540.
            var size = (Resources.DisplayMetrics.WidthPixels) / 2;
            var layoutParams = (DrawerLayout.LayoutParams)_drawerList.LayoutParameters;
            layoutParams.Width = size;
            // The parameters are assigned back so the drawer list is laid out again with the new
            // width.
            _drawerList.LayoutParameters = layoutParams;


            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ab_drawer);

            _drawerToggle = new MyActionBarDrawerToggle(this, _drawerLayout, Resource.String.openDrawer, Resource.String.closeDrawer);
            // Registering the toggle as a listener is what makes its OnDrawerOpened and
            // OnDrawerClosed run.
            _drawerLayout.AddDrawerListener(_drawerToggle);

            Android.Support.V4.App.FragmentManager fragmentManager = SupportFragmentManager;
            Android.Support.V4.App.Fragment fragment = fragmentManager.FindFragmentById(Resource.Id.fragment);

            // When the fragment manager restores the activity's fragment, it is already present.
            // Adding a new one only when none is found avoids stacking a second WorkOrders
            // fragment.
            if (fragment == null)
            {
                fragment = WorkOrders.NewInstance(ViewModel.Home);
                fragmentManager.BeginTransaction().Add(Resource.Id.fragment, fragment).Commit();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The null-conditional skips the call while no view model is attached.
            ViewModel?.Appearance();
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel?.DisAppearance();
        }

        public override void OnBackPressed()
        {
            // First press: toast, arm _exit, and schedule a reset after 3000 ms on this thread's
            // looper. Pressing at 0 s and again at 2 s leaves. Pressing at 0 s and 4 s shows the
            // toast twice.
            if (_exit)
                base.OnBackPressed();
            else
            {
                Android.Widget.Toast.MakeText(this, "Press Back again to Exit.", Android.Widget.ToastLength.Short).Show();
                _exit = true;
                new Handler().PostDelayed(() => _exit = false, 3000); // возвращаем в первоначальное состояние false если пользователь в течении 3-х  сек не нажал поводном back при условии что он раньше нажал 
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Returning true with no items inflated shows an empty options menu.
            return true;
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            var isDrawerOpen = _drawerLayout.IsDrawerOpen(_drawerList);
            return base.OnPrepareOptionsMenu(menu);
        }

        /// <summary>
        /// While the drawer is open the action bar reads "Main Menu". On close it goes back to the
        /// activity's Title. Both callbacks invalidate the options menu so OnPrepareOptionsMenu
        /// runs again.
        /// </summary>
        class MyActionBarDrawerToggle : ActionBarDrawerToggle
        {
            private readonly MainMenuRootView _owner;

            public MyActionBarDrawerToggle(MainMenuRootView activity, DrawerLayout layout, int openRes, int closeRes)
                : base(activity, layout, openRes, closeRes)
            {
                _owner = activity;
            }

            public override void OnDrawerClosed(View drawerView)
            {
                _owner.SupportActionBar.Title = _owner.Title;
                _owner.InvalidateOptionsMenu();
            }

            public override void OnDrawerOpened(View drawerView)
            {
                _owner.SupportActionBar.Title = "Main Menu";
                _owner.InvalidateOptionsMenu();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toggle consumes taps on the home button to open or close the drawer. Other items
            // fall through to the base handler.
            if (_drawerToggle.OnOptionsItemSelected(item)) { return true; }
            return base.OnOptionsItemSelected(item);
        }
    }
}
