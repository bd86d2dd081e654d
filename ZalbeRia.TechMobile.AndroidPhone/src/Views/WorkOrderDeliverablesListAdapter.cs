/*
 * Feeds an expandable list of deliverables. The bound ItemsSource is a list of pairs: each pair's
 * string key is a group header and its list holds that group's children. Group and child lookups
 * index that list directly by position, so ids are just positions and are declared unstable. Each
 * child row shows the deliverable's name with an arrow, or a tick once submitted, and each header
 * is a centred plain text view.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.Extensions;
using ZalbeRia.TechMobile.Core;
using ZalbeRia.TechMobile.Core.DomainEntities;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Binding;


namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    class WorkOrderDeliverablesListAdapter : MvxExpandableListAdapter
    {
        /// <summary>
        /// The inflater is taken from the context once and reused for every child row.
        /// </summary>
        private readonly LayoutInflater _lInflater;

        public WorkOrderDeliverablesListAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            _lInflater = (LayoutInflater)context.GetSystemService (Context.LayoutInflaterService);
        }
/// <summary>
/// Positions double as ids, which HasStableIds reports as not stable.
/// </summary>
public override long GetItemId(int position)
        {
            return position;
        }
        /// <summary>
        /// This is null when ItemsSource is not exactly this list type, so every indexer below
        /// expects the bound value to have that shape.
        /// </summary>
        public List<KeyValuePair<string,List<Deliverable>>> ListDataChild => ItemsSource as List<KeyValuePair<string, List<Deliverable>>>;

        /// <summary>
        /// There are zero groups while nothing is bound; otherwise there is one group per pair.
        /// </summary>
        public override int Count => ItemsSource==null?0: ListDataChild.Count;

        public override bool HasStableIds => false;

        public override object GetRawItem(int groupPosition, int position)
            => ListDataChild[groupPosition].Value[position];

        /// <summary>
        /// The deliverable is wrapped so it can travel as a Java object; GetChildView unwraps it
        /// again.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
            => new JavaObjectWrapper<Deliverable>
            {
                Obj = ListDataChild[groupPosition].Value[childPosition]
            };

        public override long GetChildId(int groupPosition, int childPosition)
            => childPosition;

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var item = ((JavaObjectWrapper<Deliverable>)GetChild(groupPosition, childPosition)).Obj;

            if (convertView == null)
            {
                // The row is inflated against parent for its layout parameters but not attached,
                // because the list view attaches returned rows itself.
                convertView = _lInflater.Inflate(Resource.Layout.cellview_deliverable_listitem, parent, false);
            }

            var buttonText = convertView.FindViewById<TextView>(Resource.Id.celldeliverableTitleLabel);
            buttonText.Text = item.Name;

            var buttonIndicatorImage = convertView.FindViewById<ImageView>(Resource.Id.celldeliverableImage);
            // Drawable ids are read by field name through reflection, and a name with no matching
            // field makes GetField return null and the cast throw. Every row starts from the
            // arrow, so a recycled row that showed a tick is reset.
            int imageResource = (int)typeof(Resource.Drawable).GetField("right_arrow_25x25px").GetValue(null);
            if (item.Status == Deliverable.SubmittedStatus)
                imageResource = (int)typeof(Resource.Drawable).GetField("tick_25x25px").GetValue(null);
            buttonIndicatorImage.SetImageResource(imageResource);


            return convertView;
        }

        public override int GetChildrenCount(int groupPosition)
            => ListDataChild[groupPosition].Value.Count;

        public override Java.Lang.Object GetGroup(int groupPosition)
            => ListDataChild[groupPosition].Key;

        public override long GetGroupId(int groupPosition)
            => groupPosition;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var headerTitle = (string)GetGroup(groupPosition);

            // A new text view is built on every call; convertView is not reused for headers.
            var cell = new TextView(Context)
            {
                Text = headerTitle,
                Gravity = GravityFlags.Center
            };
            // The size is 12 in the Pt unit, not in scaled pixels.
            cell.SetTextSize(Android.Util.ComplexUnitType.Pt, 12);
            return cell;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
    }
}
