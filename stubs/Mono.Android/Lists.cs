// Stand-in for Android.Widget adapters, lists, spinners and tabs on the headless phone: rows are real child views,
// drawn from the adapter by the layout pass (and re-drawn when the adapter's data changes).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Headless;
using Android.Util;
using Android.Views;

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
    }
}

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        bool HasStableIds { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        bool HasStableIds { get; }
        Java.Lang.Object GetGroup(int groupPosition);
        long GetGroupId(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        int GetChildrenCount(int groupPosition);
        Java.Lang.Object GetChild(int groupPosition, int childPosition);
        long GetChildId(int groupPosition, int childPosition);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        bool IsChildSelectable(int groupPosition, int childPosition);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        public abstract int Count { get; }
        public virtual bool HasStableIds => false;
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual void NotifyDataSetChanged()
        {
            DataSetObserver[] observers;
            lock (_observers) observers = _observers.ToArray();
            foreach (var observer in observers) observer.OnChanged();
        }

        /// <summary>
        /// Registering the same observer twice adds it twice, and removing one that was never
        /// registered does nothing, whereas Android's DataSetObservable throws
        /// IllegalStateException in both cases.
        /// </summary>
        public void RegisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Add(observer); }

        public void UnregisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Remove(observer); }
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context _context;
        readonly int _resource;
        readonly System.Collections.IList _objects;

        public ArrayAdapter(Context context, int textViewResourceId, System.Collections.IList objects)
        {
            _context = context;
            _resource = textViewResourceId;
            _objects = objects;
        }

        public override int Count => _objects.Count;

        public override Java.Lang.Object GetItem(int position) =>
            _objects[position] as Java.Lang.Object ?? _objects[position]?.ToString();

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false);
            // A row layout that is not itself a TextView is searched for Text1 here, whereas
            // Android's ArrayAdapter with only a resource id requires that layout to be a TextView
            // and throws IllegalStateException otherwise.
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            text.Text = _objects[position]?.ToString();
            return view;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        internal bool Dirty;

        protected AdapterView(Context context) : base(context) { Observer = new Watcher(this); }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { Observer = new Watcher(this); }

        internal DataSetObserver Observer { get; }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        /// <summary>Harness: a long press on row <paramref name="position"/>.</summary>
        public bool PerformItemLongClick(View view, int position, long id)
        {
            if (ItemLongClick == null) return false;
            var args = new ItemLongClickEventArgs(true, this, view, position, id);
            ItemLongClick(this, args);
            return args.Handled;
        }

        internal void RaiseItemSelected(View view, int position, long id) =>
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));

        internal void MarkDirty()
        {
            Dirty = true;
            Device.RequestLayout();
        }

        /// <summary>Re-draws the rows from the adapter; the layout pass calls it when the view is dirty and not Gone.</summary>
        internal abstract void Populate();

        internal void AddRow(View row)
        {
            if (row == null) return;
            row.Parent?.RemoveView(row);
            AddView(row);
        }

        sealed class Watcher : DataSetObserver
        {
            readonly AdapterView _owner;

            public Watcher(AdapterView owner) { _owner = owner; }

            public override void OnChanged() => _owner.MarkDirty();
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
                : base(parent, view, position, id) { Handled = handled; }

            public bool Handled { get; set; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }
    }

    public class ListView : AdapterView
    {
        IListAdapter _adapter;

        public ListView(Context context) : base(context) { }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(Observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(Observer);
                MarkDirty();
            }
        }

        public void InvalidateViews() => MarkDirty();

        /// <summary>
        /// Every adapter row becomes a child on each pass, and old row i is handed back only as
        /// convertView for row i, whereas Android's ListView creates only the rows on screen and
        /// recycles them by view type.
        /// </summary>
        internal override void Populate()
        {
            var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToList();
            RemoveAllViews();
            for (int i = 0; _adapter != null && i < _adapter.Count; i++)
                AddRow(_adapter.GetView(i, i < old.Count ? old[i] : null, this));
        }
    }

    public class ExpandableListView : ListView
    {
        IExpandableListAdapter _adapter;
        readonly HashSet<int> _expanded = new HashSet<int>();
        readonly List<(int Group, int Child)> _rows = new List<(int, int)>();

        public ExpandableListView(Context context) : base(context) { }

        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ChildClickEventArgs> ChildClick;
        public event EventHandler<GroupClickEventArgs> GroupClick;

        /// <summary>
        /// Setting the inherited Adapter property is accepted and its rows are never drawn, unlike
        /// Android's ExpandableListView, whose setAdapter(ListAdapter) throws.
        /// </summary>
        public virtual void SetAdapter(IExpandableListAdapter adapter)
        {
            _adapter?.UnregisterDataSetObserver(Observer);
            _adapter = adapter;
            _adapter?.RegisterDataSetObserver(Observer);
            _expanded.Clear();
            MarkDirty();
        }

        public bool ExpandGroup(int groupPos)
        {
            MarkDirty();
            return _expanded.Add(groupPos);
        }

        /// <summary>Harness: the group and child shown by row <paramref name="index"/> (Child is -1 for a group header).</summary>
        public (int Group, int Child) GetRowPosition(int index) => _rows[index];

        /// <summary>A click on row <paramref name="position"/>: a group header expands or collapses, a child raises ChildClick.</summary>
        public override bool PerformItemClick(View view, int position, long id)
        {
            var (group, child) = _rows[position];
            if (child < 0)
            {
                var args = new GroupClickEventArgs(true, this, view, group, id);
                GroupClick?.Invoke(this, args);
                if (GroupClick == null || !args.Handled)
                {
                    if (!_expanded.Remove(group)) _expanded.Add(group);
                    MarkDirty();
                }
                return true;
            }
            var childArgs = new ChildClickEventArgs(true, this, view, group, child, id);
            ChildClick?.Invoke(this, childArgs);
            return ChildClick != null && childArgs.Handled;
        }

        internal override void Populate()
        {
            var groups = new List<View>();
            var children = new List<View>();
            for (int i = 0; i < ChildCount && i < _rows.Count; i++) (_rows[i].Child < 0 ? groups : children).Add(GetChildAt(i));
            RemoveAllViews();
            _rows.Clear();
            if (_adapter == null) return;
            for (int g = 0, c = 0; g < _adapter.GroupCount; g++)
            {
                var expanded = _expanded.Contains(g);
                AddRow(_adapter.GetGroupView(g, expanded, g < groups.Count ? groups[g] : null, this));
                _rows.Add((g, -1));
                if (!expanded) continue;
                var n = _adapter.GetChildrenCount(g);
                for (int k = 0; k < n; k++, c++)
                {
                    AddRow(_adapter.GetChildView(g, k, k == n - 1, c < children.Count ? children[c] : null, this));
                    _rows.Add((g, k));
                }
            }
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Handled = handled; Parent = parent; ClickedView = clickedView;
                GroupPosition = groupPosition; ChildPosition = childPosition; Id = id;
            }

            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
        }

        public class GroupClickEventArgs : EventArgs
        {
            public GroupClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id)
            {
                Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; Id = id;
            }

            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public long Id { get; }
        }
    }

    /// <summary>Shows its selected row as its one child; ItemSelected fires from the layout pass when the selection changes.</summary>
    public class Spinner : AdapterView
    {
        ISpinnerAdapter _adapter;
        int _selected = -1, _reported = -1;

        public Spinner(Context context) : base(context) { }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(Observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(Observer);
                MarkDirty();
            }
        }


        public Java.Lang.Object SelectedItem => _selected >= 0 && _selected < (_adapter?.Count ?? 0) ? _adapter.GetItem(_selected) : null;

        public void SetSelection(int position)
        {
            _selected = position;
            MarkDirty();
        }

        internal override void Populate()
        {
            var count = _adapter?.Count ?? 0;
            _selected = count == 0 ? -1 : Math.Min(Math.Max(_selected, 0), count - 1);
            var old = GetChildAt(0);
            RemoveAllViews();
            if (_selected >= 0) AddRow(_adapter.GetView(_selected, old, this));
            if (_selected == _reported) return;
            _reported = _selected;
            if (_selected >= 0) RaiseItemSelected(GetChildAt(0), _selected, _adapter.GetItemId(_selected));
        }
    }

    public class TabWidget : LinearLayout
    {
        public TabWidget(Context context) : base(context) { }

        public TabWidget(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Tabs whose content is an activity started inside the host (as a TabActivity's local activity manager does).</summary>
    public class TabHost : FrameLayout
    {
        readonly List<TabSpec> _tabs = new List<TabSpec>();
        int _current = -1;
        Activity _host;

        public TabHost(Context context) : base(context) { }

        public TabHost(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal void Setup(Activity host) => _host = host;

        internal IEnumerable<Activity> Children => _tabs.Select(t => t.Child).Where(c => c != null);

        internal Activity CurrentChild => _current < 0 ? null : _tabs[_current].Child;


        public TabSpec NewTabSpec(string tag) => new TabSpec(tag);

        public void AddTab(TabSpec tabSpec)
        {
            // A spec with no indicator or no content is accepted here, whereas Android's
            // TabHost.addTab throws IllegalArgumentException for either.
            var index = _tabs.Count;
            _tabs.Add(tabSpec);
            tabSpec.Indicator.Click += (s, e) => CurrentTab = index;
            FindViewById<TabWidget>(Android.Resource.Id.Tabs).AddView(tabSpec.Indicator);
            if (_current < 0) CurrentTab = 0;
        }

        public int CurrentTab
        {
            get => _current;
            set
            {
                if (value < 0 || value >= _tabs.Count || value == _current) return;
                if (_current >= 0)
                {
                    var old = _tabs[_current];
                    if (old.Child != null) { old.Child.Window.DecorView.Visibility = ViewStates.Gone; Device.Pause(old.Child); }
                }
                _current = value;
                var tab = _tabs[value];
                if (tab.Child == null)
                {
                    tab.Child = Device.StartEmbedded(_host, tab.Content);
                    FindViewById<FrameLayout>(Android.Resource.Id.Tabcontent).AddView(tab.Child.Window.DecorView);
                }
                tab.Child.Window.DecorView.Visibility = ViewStates.Visible;
                if (_host.IsResumed) Device.Resume(tab.Child);
            }
        }

        public class TabSpec : Java.Lang.Object
        {
            internal TabSpec(string tag) { Tag = tag; }

            public string Tag { get; }
            internal View Indicator;
            internal Intent Content;
            internal Activity Child;

            public TabSpec SetIndicator(View view) { Indicator = view; return this; }

            public TabSpec SetContent(Intent intent) { Content = intent; return this; }
        }
    }
}
