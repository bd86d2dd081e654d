/*
 * Feeds an expandable list of milestones from a flat bound ItemsSource by grouping the milestones
 * on MilestoneClass. ListDataChild builds and caches a dictionary from class to milestones, plus a
 * header list of its keys, and rebuilds both whenever ItemsSource is replaced by a different
 * object. Group positions index the header list and child positions index that group's list, so
 * lookups go through ListDataChild before reading _listDataHeader. Child rows show the label with
 * an arrow or a tick, and group rows show the class name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.Core.DomainEntities;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.ExtensionMethods;


namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    class WorkOrderMilestonesListAdapter : MvxExpandableListAdapter
    {
        /// <summary>
        /// The activity is kept for its LayoutInflater when rows are inflated.
        /// </summary>
        private readonly Activity _context;
        private Dictionary<string, List<Milestone>> _dictionary;
        private List<string> _listDataHeader;
        /// <summary>
        /// Holds the ItemsSource object the cache was built from. It is compared by reference, so
        /// changes inside the same collection do not trigger a rebuild.
        /// </summary>
        private IEnumerable _grouped;

        public WorkOrderMilestonesListAdapter(Activity context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            _context = context;
        }

        public Dictionary<string, List<Milestone>> ListDataChild
        {
            get
            {
                // The grouping is cached until ItemsSource changes.
                if (_dictionary==null || _grouped != ItemsSource)
                {
                    _grouped = ItemsSource;
                    // Example: classes A, B, A become A → [first, third] and B → [second]. A
                    // milestone whose MilestoneClass is null makes ToDictionary throw, because a
                    // dictionary key cannot be null.
                    _dictionary = ItemsSource.Cast<Milestone>().ToList().GroupBy(x => x.MilestoneClass).ToDictionary(g => g.Key, g => g.Select(x => x).ToList());
                    // The order of this list decides which group sits at each position.
                    _listDataHeader = _dictionary.Keys.ToList();
                }
                return _dictionary;
            }
        }

        /// <summary>
        /// Group count comes from the cached dictionary keys.
        /// </summary>
        public override int Count =>  ItemsSource == null ? 0 : ListDataChild.Keys.Count;

        public override bool HasStableIds => false;

        /// <summary>
        /// ListDataChild is evaluated before the index argument, so the cache and header list are
        /// refreshed before _listDataHeader is read.
        /// </summary>
        public override object GetRawItem(int groupPosition, int position)
            => ListDataChild[_listDataHeader[groupPosition]][position];

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
            => new JavaObjectWrapper<Milestone>
            {
                Obj = ListDataChild[_listDataHeader[groupPosition]][childPosition]
            };

        public override long GetChildId(int groupPosition, int childPosition)
            => childPosition;

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var item = ((JavaObjectWrapper<Milestone>)GetChild(groupPosition, childPosition)).Obj;

            if (convertView == null)
            {
                // The row is inflated with no root, so root layout parameters from the layout file
                // are not applied.
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.cellview_milestoneitem, null);
            }

            var buttonText = convertView.FindViewById<TextView>(Resource.Id.cellmilestoneTitleLabel);
            buttonText.Text = item.MilestoneLabel;

            var buttonIndicatorImage = convertView.FindViewById<ImageView>(Resource.Id.cellmilestoneImage);
            // Only tech-edit milestones can show a tick, and only when MilestoneValue is
            // non-empty. An empty or null value, and every other class, shows the arrow.
            if (item.MilestoneClass != Milestone.TechEditClass)
            {
                int imgResource = (int)typeof(Resource.Drawable).GetField("right_arrow_25x25px").GetValue(null);
                buttonIndicatorImage.SetImageResource(imgResource);
            }
            else
            {
                int resource = (int)typeof(Resource.Drawable).GetField("tick_25x25px").GetValue(null);
                if (string.IsNullOrEmpty(item.MilestoneValue))
                    resource = (int)typeof(Resource.Drawable).GetField("right_arrow_25x25px").GetValue(null);
                buttonIndicatorImage.SetImageResource(resource);
            }

            return convertView;
        }

        public override int GetChildrenCount(int groupPosition)
            => ListDataChild[_listDataHeader[groupPosition]].Count;

        /// <summary>
        /// Returns an empty header before the cache has been built; the string converts implicitly
        /// to a Java object.
        /// </summary>
        public override Java.Lang.Object GetGroup(int groupPosition)
            => _listDataHeader != null ? _listDataHeader[groupPosition] : "";

        public override long GetGroupId(int groupPosition)
            => groupPosition;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var headerTitle = (string)GetGroup(groupPosition);
            // Header views are recycled when the list offers one.
            convertView = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.cellview_milestoneclassitem, null);
            var descriptionLabel = (TextView)convertView.FindViewById(Resource.Id.CellMilestoneClassDescriptionLabel);
            var qty = ListDataChild[_listDataHeader[groupPosition]].Count;
            // A group with no children is hidden from the list.
            if (qty < 1)
                convertView.Visibility = ViewStates.Gone;
            descriptionLabel.Text = headerTitle;


            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
    }
}
