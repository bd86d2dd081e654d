// Stand-in for Android.App activities, services and the application on the headless phone; the device runs their lifecycles.
using System;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Headless;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// Imitates Android's activities, services and application for a phone run without a screen.
    /// Device drives each activity through its Perform methods, which set the lifecycle state
    /// before calling the matching virtual hook. Finishing, options-menu creation and a tab's
    /// embedded activities are handed to Device, which runs that work on its UI queue.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public class Application : ContextWrapper
    {
        public static Context Context => Device.App;

        /// <summary>The UI thread's context: Post queues work on the UI thread.</summary>
        public static SynchronizationContext SynchronizationContext => Device.Looper?.Context;
    }

    public class ActionBar : Java.Lang.Object
    {
        string _title;
        internal Toolbar Toolbar;

        public string Title
        {
            get => _title;
            set { _title = value; if (Toolbar != null) Toolbar.Title = value; }
        }
    }

    public abstract class Service : ContextWrapper
    {
        public abstract IBinder OnBind(Intent intent);

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual void OnDestroy() { }
    }

    public class Activity : ContextWrapper
    {
        internal enum State { New, Created, Resumed, Paused, Destroyed }

        internal State Lifecycle;
        LayoutInflater _inflater;
        ActionBar _actionBar;

        public Activity()
        {
            Window = new Window(this);
            Title = GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? GetType().Name;
        }

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public Window Window { get; }

        /// <summary>The host activity when this one is embedded (a tab's content).</summary>
        public Activity Parent { get; internal set; }

        public bool IsFinishing { get; private set; }
        public bool IsDestroyed => Lifecycle == State.Destroyed;
        internal bool IsResumed => Lifecycle == State.Resumed;
        /// <summary>
        /// In this stub the value is only stored. Setting it rotates nothing and never recreates
        /// the activity, unlike Android, where changing the requested orientation can recreate a
        /// running activity.
        /// </summary>
        public ScreenOrientation RequestedOrientation { get; set; }
        public View CurrentFocus => Window.CurrentFocus;
        public ActionBar ActionBar => _actionBar ??= new ActionBar();

        /// <summary>Harness: the options menu as last created and prepared (null when the activity shows none).</summary>
        public IMenu OptionsMenu { get; private set; }

        public virtual LayoutInflater LayoutInflater => _inflater ??= new LayoutInflater(this);

        internal virtual string DisplayTitle => _actionBar?.Title ?? Title;

        public override Java.Lang.Object GetSystemService(string name) =>
            name == LayoutInflaterService ? LayoutInflater : base.GetSystemService(name);

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnDestroy() { }

        internal virtual void OnPostResume() { }

        /// <summary>
        /// OnCreate always gets a null bundle in this stub, unlike Android, which passes the saved
        /// state when it recreates an activity.
        /// </summary>
        internal void PerformCreate() { Lifecycle = State.Created; OnCreate(null); }

        internal void PerformResume() { Lifecycle = State.Resumed; OnResume(); OnPostResume(); }

        internal void PerformPause() { Lifecycle = State.Paused; OnPause(); }

        internal void PerformDestroy() { Lifecycle = State.Destroyed; OnDestroy(); }

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public virtual void OnContentChanged() { }

        public virtual void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.Content, true);
            OnContentChanged();
        }

        public virtual void SetContentView(View view)
        {
            Window.Content.RemoveAllViews();
            Window.Content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            OnContentChanged();
        }

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public void SetActionBar(Toolbar toolbar) => ActionBar.Toolbar = toolbar;

        /// <summary>Finishing is done by the UI queue; an embedded activity finishes its host.</summary>
        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            if (Parent != null) Parent.Finish();
            else Device.Finish(this);
        }

        public void InvalidateOptionsMenu() => Device.Post(CreateOptionsMenu);

        internal bool MenuCreated;

        internal void CreateOptionsMenu()
        {
            if (IsDestroyed || Parent != null) return;
            MenuCreated = true;
            var menu = new Menu();
            OptionsMenu = OnCreateOptionsMenu(menu) && OnPrepareOptionsMenu(menu) ? menu : null;
        }

    }

    /// <summary>Hosts a TabHost (@android:id/tabhost) whose tabs start activities inside this one.</summary>
    public class TabActivity : Activity
    {
        public TabHost TabHost { get; private set; }

        public override void OnContentChanged()
        {
            base.OnContentChanged();
            TabHost = FindViewById<TabHost>(Android.Resource.Id.Tabhost);
            TabHost?.Setup(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (TabHost?.CurrentChild is Activity child) Device.Resume(child);
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (TabHost?.CurrentChild is Activity child) Device.Pause(child);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (TabHost != null)
                foreach (var child in TabHost.Children) Device.Destroy(child);
        }
    }
}
