// Stand-in for Android.Views (+ .InputMethods) on the headless phone: the view tree, windows, menus.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Headless;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        Start = 0x800003,
        End = 0x800005,
    }

    [Flags]
    public enum ShowAsAction
    {
        Never = 0,
        IfRoom = 1,
        Always = 2,
    }

    [Flags]
    public enum SoftInput
    {
        AdjustResize = 0x10,
        AdjustPan = 0x20,
    }

    public class MotionEvent : Java.Lang.Object
    {
    }

    public class View : Java.Lang.Object
    {
        ViewStates _visibility;

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            if (attrs == null) return;
            Id = Inflation.ResolveId(attrs.Android("id"));
            switch (attrs.Android("visibility"))
            {
                case "gone": _visibility = ViewStates.Gone; break;
                case "invisible": _visibility = ViewStates.Invisible; break;
            }
            Enabled = attrs.Android("enabled") != "false";
            BackgroundColor = Inflation.ResolveColor(attrs.Android("background"));
        }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public virtual bool Enabled { get; set; } = true;

        /// <summary>Harness: the colour given by SetBackgroundColor or the layout (null if none).</summary>
        public Color? BackgroundColor { get; private set; }

        public virtual ViewStates Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility == value) return;
                _visibility = value;
                Device.RequestLayout();
            }
        }

        public IBinder WindowToken => Root is DecorView d ? d.Window.Token : null;

        internal View Root
        {
            get
            {
                var v = this;
                while (v.Parent != null) v = v.Parent;
                return v;
            }
        }

        public event EventHandler Click;

        public void SetBackgroundColor(Color color) => BackgroundColor = color;

        public virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Id 0, the default here, always gives null; Android treats only View.NO_ID (-1) as no id.
        /// </summary>
        public View FindViewById(int id) => id == 0 ? null : FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        protected virtual void OnFinishInflate() { }

        internal void FinishInflate() => OnFinishInflate();
    }

    public abstract class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            // Android throws IllegalStateException for this case, not InvalidOperationException.
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent.");
            child.LayoutParameters ??= GenerateDefaultLayoutParams();
            // An index past the end appends here; Android throws IndexOutOfBoundsException for it
            // and appends only for a negative index.
            if (index < 0 || index > _children.Count) _children.Add(child);
            else _children.Insert(index, child);
            child.Parent = this;
            Device.RequestLayout();
        }

        public void AddView(View child, LayoutParams layoutParams)
        {
            child.LayoutParameters = layoutParams;
            AddView(child, -1);
        }

        public virtual void RemoveView(View child)
        {
            if (_children.Remove(child)) child.Parent = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children) child.Parent = null;
            _children.Clear();
        }

        /// <summary>
        /// Android's base ViewGroup builds plain LayoutParams from a layout; only subclasses such
        /// as FrameLayout build margin-aware ones there.
        /// </summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(attrs);

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var child in _children)
                if (child.FindViewTraversal(id) is View found) return found;
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public LayoutParams(IAttributeSet attrs)
                : this(Inflation.Dimension(attrs.Android("layout_width")), Inflation.Dimension(attrs.Android("layout_height"))) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            /// <summary>
            /// The layout_margin attributes are not read, so the margins stay 0, unlike Android.
            /// </summary>
            public MarginLayoutParams(IAttributeSet attrs) : base(attrs) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }

    /// <summary>The root of a window (an activity's or a dialog's); content views go in it.</summary>
    sealed class DecorView : FrameLayout
    {
        public DecorView(Context context, Window window) : base(context) { Window = window; }

        public readonly Window Window;
    }

    public class Window : Java.Lang.Object
    {
        internal readonly IBinder Token = new WindowToken();
        SoftInput _softInputMode;

        internal Window(Context context) { DecorView = new DecorView(context, this); }

        /// <summary>The window's root view; walk it to print what the window shows.</summary>
        public View DecorView { get; }

        public View CurrentFocus { get; internal set; }

        internal ViewGroup Content => (ViewGroup)DecorView;

        /// <summary>
        /// The mode is only stored; unlike Android, nothing resizes or pans when a keyboard would
        /// open.
        /// </summary>
        public void SetSoftInputMode(SoftInput mode) => _softInputMode = mode;
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IMenuItem SetIcon(int iconRes);
        void SetShowAsAction(ShowAsAction actionEnum);
    }

    public interface IMenu
    {
        IMenuItem Add(string title);
        void Clear();
        int Size();
        IMenuItem GetItem(int index);
    }

    sealed class Menu : IMenu
    {
        readonly List<IMenuItem> _items = new List<IMenuItem>();

        public IMenuItem Add(string title)
        {
            var item = new MenuItem(title);
            _items.Add(item);
            return item;
        }

        public void Clear() => _items.Clear();

        public int Size() => _items.Count;

        public IMenuItem GetItem(int index) => _items[index];

        sealed class MenuItem : IMenuItem
        {
            public MenuItem(string title) { TitleFormatted = new Java.Lang.String(title); }

            public int ItemId => 0;
            public Java.Lang.ICharSequence TitleFormatted { get; }
            /// <summary>
            /// The icon and the show-as-action choice are ignored here; Android keeps both on the
            /// item.
            /// </summary>
            public IMenuItem SetIcon(int iconRes) => this;
            public void SetShowAsAction(ShowAsAction actionEnum) { }
            public override string ToString() => TitleFormatted.ToString();
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
    }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Any non-null token gives true here; Android's result depends on the input method's state
        /// for that window.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}
