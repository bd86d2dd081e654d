// Stand-in for MvvmCross.Binding.Droid.Views: bindable adapters, list views, spinner, item views and linear layout.
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.ExtensionMethods;

namespace MvvmCross.Binding.Droid.Views
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public interface IMvxListItemView
    {
        object DataContext { get; set; }

        int TemplateId { get; }
    }

    /// <summary>Rows from ItemsSource (re-drawn when it raises CollectionChanged), each an item template bound to its item.</summary>
    public class MvxAdapter : BaseAdapter
    {
        private IEnumerable _itemsSource;

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext;
        }

        internal MvxAdapter(Context context) : this(context, MvxAndroidBindingContext.Current)
        {
        }

        protected Context Context { get; }

        protected IMvxAndroidBindingContext BindingContext { get; }

        public int ItemTemplateId { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (ReferenceEquals(_itemsSource, value))
                    return;
                // The handler is attached with a strong reference, so the collection keeps the
                // adapter alive until ItemsSource is replaced; MvvmCross subscribes to
                // CollectionChanged weakly.
                if (_itemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= OnCollectionChanged;
                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged changing)
                    changing.CollectionChanged += OnCollectionChanged;
                NotifyDataSetChanged();
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        public override int Count => _itemsSource?.Count() ?? 0;

        public override Java.Lang.Object GetItem(int position)
            => GetRawItem(position) as Java.Lang.Object ?? GetRawItem(position)?.ToString();

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
            => GetBindableView(convertView, GetRawItem(position), ItemTemplateId);

        public virtual object GetRawItem(int position) => _itemsSource.ElementAt(position);

        /// <summary>Template 0 is a plain text row of the item's ToString; a recycled item view of the same template is rebound.</summary>
        protected virtual View GetBindableView(View convertView, object dataContext, int templateId)
        {
            if (templateId == 0)
            {
                var text = convertView as TextView ?? new TextView(Context);
                text.Text = dataContext?.ToString();
                return text;
            }
            if (convertView is IMvxListItemView itemView && itemView.TemplateId == templateId)
            {
                itemView.DataContext = dataContext;
                return convertView;
            }
            return new MvxListItemView(Context, BindingContext?.LayoutInflaterHolder, dataContext, templateId);
        }
    }

    public class MvxAdapter<TItem> : MvxAdapter where TItem : class
    {
        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }
    }

    /// <summary>Groups are the items of ItemsSource, children the items of each group (when it is a collection).</summary>
    public class MvxExpandableListAdapter : MvxAdapter, IExpandableListAdapter
    {
        public MvxExpandableListAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        internal MvxExpandableListAdapter(Context context) : base(context)
        {
        }

        public int GroupTemplateId { get; set; }

        public int GroupCount => Count;

        public virtual object GetRawItem(int groupPosition, int position) => ((IEnumerable)GetRawItem(groupPosition)).ElementAt(position);

        public virtual Java.Lang.Object GetChild(int groupPosition, int childPosition)
            => GetRawItem(groupPosition, childPosition) as Java.Lang.Object ?? GetRawItem(groupPosition, childPosition)?.ToString();

        public virtual long GetChildId(int groupPosition, int childPosition) => childPosition;

        public virtual View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
            => GetBindableView(convertView, GetRawItem(groupPosition, childPosition), ItemTemplateId);

        public virtual int GetChildrenCount(int groupPosition) => (GetRawItem(groupPosition) as IEnumerable)?.Count() ?? 0;

        public virtual Java.Lang.Object GetGroup(int groupPosition) => GetItem(groupPosition);

        public virtual long GetGroupId(int groupPosition) => groupPosition;

        public virtual View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
            => GetBindableView(convertView, GetRawItem(groupPosition), GroupTemplateId);

        public virtual bool IsChildSelectable(int groupPosition, int childPosition) => true;
    }

    /// <summary>A list whose adapter is an MvxAdapter; ItemClick/ItemLongClick run their command with the row's item.</summary>
    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Adapter = new MvxAdapter(context) { ItemTemplateId = MvxAndroidBindingContext.ReadLayoutId(context, attrs, "MvxItemTemplate") };
            base.ItemClick += (s, e) => Run(ItemClick, e.Position);
            base.ItemLongClick += (s, e) => e.Handled = Run(ItemLongClick, e.Position);
        }

        /// <summary>A new adapter takes over the old one's ItemsSource and ItemTemplateId, so XML bindings keep working.</summary>
        public new MvxAdapter Adapter
        {
            get => base.Adapter as MvxAdapter;
            set
            {
                var old = Adapter;
                if (old != null && value != null && old != value)
                {
                    value.ItemTemplateId = old.ItemTemplateId;
                    value.ItemsSource = old.ItemsSource;
                }
                base.Adapter = value;
            }
        }

        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set => Adapter.ItemsSource = value;
        }

        public int ItemTemplateId
        {
            get => Adapter?.ItemTemplateId ?? 0;
            set => Adapter.ItemTemplateId = value;
        }

        public new ICommand ItemClick { get; set; }

        public ICommand ItemLongClick { get; set; }

        private bool Run(ICommand command, int position)
        {
            var item = Adapter?.GetRawItem(position);
            if (command == null || !command.CanExecute(item))
                return false;
            command.Execute(item);
            return true;
        }
    }

    /// <summary>ItemClick runs its command with the clicked child's item.</summary>
    public class MvxExpandableListView : ExpandableListView
    {
        private MvxExpandableListAdapter _adapter;

        public MvxExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetAdapter(new MvxExpandableListAdapter(context)
            {
                ItemTemplateId = MvxAndroidBindingContext.ReadLayoutId(context, attrs, "MvxItemTemplate"),
                GroupTemplateId = MvxAndroidBindingContext.ReadLayoutId(context, attrs, "MvxGroupItemTemplate")
            });
            ChildClick += (s, e) =>
            {
                var item = _adapter?.GetRawItem(e.GroupPosition, e.ChildPosition);
                if (ItemClick != null && ItemClick.CanExecute(item))
                    ItemClick.Execute(item);
            };
        }

        public override void SetAdapter(IExpandableListAdapter adapter)
        {
            var mvxAdapter = adapter as MvxExpandableListAdapter;
            if (_adapter != null && mvxAdapter != null && _adapter != mvxAdapter)
            {
                mvxAdapter.ItemTemplateId = _adapter.ItemTemplateId;
                mvxAdapter.GroupTemplateId = _adapter.GroupTemplateId;
                mvxAdapter.ItemsSource = _adapter.ItemsSource;
            }
            _adapter = mvxAdapter;
            base.SetAdapter(adapter);
        }

        public IEnumerable ItemsSource
        {
            get => _adapter?.ItemsSource;
            set => _adapter.ItemsSource = value;
        }

        public new ICommand ItemClick { get; set; }
    }

    /// <summary>SelectedItem follows the user's choice (two-way); an item not in ItemsSource leaves the selection as it is.</summary>
    public class MvxSpinner : Spinner
    {
        private object _selectedItem;

        public MvxSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Adapter = new MvxAdapter(context) { ItemTemplateId = MvxAndroidBindingContext.ReadLayoutId(context, attrs, "MvxItemTemplate") };
            // Choosing an item here only records it in SelectedItem. The MvvmCross spinner also
            // runs a bindable HandleItemSelected command with the chosen item.
            ItemSelected += (s, e) => _selectedItem = Adapter.GetRawItem(e.Position);
        }

        public new MvxAdapter Adapter
        {
            get => base.Adapter as MvxAdapter;
            set => base.Adapter = value;
        }

        public IEnumerable ItemsSource
        {
            get => Adapter.ItemsSource;
            set
            {
                Adapter.ItemsSource = value;
                Select();
            }
        }

        public new object SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                Select();
            }
        }

        private void Select()
        {
            var position = ItemsSource?.GetPosition(_selectedItem) ?? -1;
            if (position >= 0)
                SetSelection(position);
        }
    }

    /// <summary>A row built from an item template, bound to its own DataContext.</summary>
    public class MvxListItemView : FrameLayout, IMvxListItemView, IMvxBindingContextOwner
    {
        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, int templateId) : base(context)
        {
            TemplateId = templateId;
            var bindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);
            BindingContext = bindingContext;
            bindingContext.BindingInflate(templateId, this, true);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public int TemplateId { get; }
    }

    /// <summary>One child per item of ItemsSource, built from the item template and rebuilt when the items change.</summary>
    public class MvxLinearLayout : LinearLayout
    {
        private readonly MvxAdapter _adapter;

        public MvxLinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _adapter = new MvxAdapter(context) { ItemTemplateId = MvxAndroidBindingContext.ReadLayoutId(context, attrs, "MvxItemTemplate") };
            _adapter.RegisterDataSetObserver(new Rebuilder(this));
        }

        public IEnumerable ItemsSource
        {
            get => _adapter.ItemsSource;
            set => _adapter.ItemsSource = value;
        }

        private sealed class Rebuilder : DataSetObserver
        {
            private readonly MvxLinearLayout _layout;

            public Rebuilder(MvxLinearLayout layout)
            {
                _layout = layout;
            }

            /// <summary>
            /// Every change, even one added item, removes all children and builds new item views
            /// for every item, since GetView gets no view to reuse. MvvmCross's MvxLinearLayout
            /// adds, removes or replaces only the children named by the CollectionChanged event.
            /// </summary>
            public override void OnChanged()
            {
                _layout.RemoveAllViews();
                for (var i = 0; i < _layout._adapter.Count; i++)
                    _layout.AddView(_layout._adapter.GetView(i, null, _layout));
            }
        }
    }
}
