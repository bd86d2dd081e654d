// Stand-in for the Android support libraries the app calls (V4 fragments, ContextCompat, FileProvider, DrawerLayout, V7 AppCompat) on the headless phone.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Headless;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        internal int ContainerId;
        internal bool Resumed;

        public Bundle Arguments { get; set; }
        public FragmentActivity Activity { get; internal set; }
        public Android.Content.Context Context => Activity;
        public View View { get; private set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnResume() { }

        public virtual void OnPause() { }

        public virtual void OnDestroy() { }

        internal virtual void Start(ViewGroup container)
        {
            OnCreate(null);
            View = OnCreateView(Activity.LayoutInflater, container, null);
            if (View != null) container?.AddView(View);
        }

        internal void Resume()
        {
            if (Resumed) return;
            Resumed = true;
            OnResume();
        }

        internal void Pause()
        {
            if (!Resumed) return;
            Resumed = false;
            OnPause();
        }

        internal void Destroy()
        {
            Pause();
            OnDestroy();
        }
    }

    public class DialogFragment : Fragment
    {
        public Android.App.Dialog Dialog { get; private set; }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity);

        /// <summary>
        /// The tag is ignored in this stub, whereas the support library records it for
        /// FindFragmentByTag.
        /// </summary>
        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this).Commit();

        public void Dismiss() => Dialog?.Dismiss();

        /// <summary>
        /// OnCreateView is never called for a dialog fragment here, whereas the support library
        /// puts that view into the dialog as its content.
        /// </summary>
        internal override void Start(ViewGroup container)
        {
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            Dialog.Dismissed += () => Activity.SupportFragmentManager.Remove(this);
            Dialog.Show();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity _activity;
        readonly List<Fragment> _fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity activity) { _activity = activity; }

        public Fragment FindFragmentById(int id) => _fragments.LastOrDefault(f => f.ContainerId == id);

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        internal void Execute(List<(int Container, Fragment Fragment)> ops)
        {
            if (_activity.IsDestroyed) return;
            foreach (var (container, fragment) in ops)
            {
                fragment.Activity = _activity;
                fragment.ContainerId = container;
                _fragments.Add(fragment);
                fragment.Start(container > 0 ? _activity.FindViewById<ViewGroup>(container) : null);
                if (_activity.IsResumed) fragment.Resume();
            }
        }

        internal void Remove(Fragment fragment)
        {
            if (_fragments.Remove(fragment)) fragment.Destroy();
        }

        internal void Resume() => _fragments.ToList().ForEach(f => f.Resume());

        internal void Pause() => _fragments.ToList().ForEach(f => f.Pause());

        internal void Destroy() => _fragments.ToList().ForEach(Remove);
    }

    /// <summary>Committed work runs on the UI queue, as on Android.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<(int, Fragment)> _ops = new List<(int, Fragment)>();

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            _ops.Add((containerViewId, fragment));
            return this;
        }

        internal FragmentTransaction Add(Fragment fragment) => Add(0, fragment);

        public int Commit()
        {
            var ops = _ops.ToList();
            Device.Post(() => _manager.Execute(ops));
            // Always returns 0 in this stub, whereas the support library returns a negative number
            // when the transaction was not added to the back stack.
            return 0;
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _manager;

        public FragmentManager SupportFragmentManager => _manager ??= new FragmentManager(this);

        internal override void OnPostResume()
        {
            base.OnPostResume();
            _manager?.Resume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _manager?.Pause();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _manager?.Destroy();
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, null).ToArgb();
    }

    /// <summary>Content URIs for files under the cache folder, the one root (named "cache") of the app's Resources/xml/file_paths.xml.</summary>
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var relative = System.IO.Path.GetRelativePath(context.CacheDir.AbsolutePath, file.AbsolutePath);
            if (relative.StartsWith(".."))
                throw new System.ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
            return Android.Net.Uri.Parse("content://" + authority + "/cache/" + string.Join("/", relative.Split('/').Select(System.Uri.EscapeDataString)));
        }
    }
}

namespace Android.Support.V4.View
{
    public static class GravityCompat
    {
        public const int End = (int)GravityFlags.End;
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    /// <summary>Drawers are the children with a layout_gravity; their content stays in the view tree.</summary>
    public class DrawerLayout : ViewGroup
    {
        readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();
        readonly HashSet<View> _open = new HashSet<View>();

        public DrawerLayout(Context context) : base(context) { }

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(attrs);

        internal View FirstDrawer => Enumerable.Range(0, ChildCount).Select(GetChildAt)
            .FirstOrDefault(c => (c.LayoutParameters as LayoutParams)?.Gravity != 0);

        /// <summary>
        /// Does nothing in this stub, whereas the support library draws the given shadow beside the
        /// open drawer.
        /// </summary>
        public void SetDrawerShadow(int shadowDrawable, int gravity) { }

        public void AddDrawerListener(IDrawerListener listener) => _listeners.Add(listener);

        public bool IsDrawerOpen(View drawer) => _open.Contains(drawer);

        public void OpenDrawer(View drawerView)
        {
            // Any view is accepted and the listeners are called at once, whereas the support
            // library throws for a view that is not a sliding drawer and reports opening only when
            // its animation ends.
            if (_open.Add(drawerView)) _listeners.ToList().ForEach(l => l.OnDrawerOpened(drawerView));
        }

        public void CloseDrawer(View drawerView)
        {
            if (_open.Remove(drawerView)) _listeners.ToList().ForEach(l => l.OnDrawerClosed(drawerView));
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(IAttributeSet attrs) : base(attrs)
            {
                switch (attrs.Android("layout_gravity"))
                {
                    case "start": case "left": Gravity = (int)GravityFlags.Start; break;
                    case "end": case "right": Gravity = (int)GravityFlags.End; break;
                }
            }

            public int Gravity { get; set; }
        }

        public interface IDrawerListener
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
        }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }

        public void SetHomeButtonEnabled(bool enabled) { }

        public void SetHomeAsUpIndicator(int resId) { }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; } = new ActionBar();

        internal override string DisplayTitle => SupportActionBar.Title ?? base.DisplayTitle;
    }

    /// <summary>The Home item of the options menu opens or closes the first drawer.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        readonly Android.Support.V4.Widget.DrawerLayout _layout;

        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _layout = drawerLayout;
        }

        public virtual void OnDrawerOpened(View drawerView) { }

        public virtual void OnDrawerClosed(View drawerView) { }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            // The first drawer on either side is toggled here, whereas the support library's
            // toggle acts on the drawer at the start edge.
            if (item?.ItemId != Android.Resource.Id.Home || !(_layout.FirstDrawer is View drawer)) return false;
            if (_layout.IsDrawerOpen(drawer)) _layout.CloseDrawer(drawer);
            else _layout.OpenDrawer(drawer);
            return true;
        }
    }
}
