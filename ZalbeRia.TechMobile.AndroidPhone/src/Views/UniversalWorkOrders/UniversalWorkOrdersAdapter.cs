/*
 * Expandable list adapter that groups the bound work orders by GroupServiceDate, after first
 * sorting them by ServiceDate. Within each group, orders are sorted by server id. Every read of
 * ListDataChild rebuilds the grouping from ItemsSource and refreshes the header list. Each group
 * and child lookup goes through it, so _listDataHeader is only current after such a read. Child
 * rows show three text lines, all red when an order is near expiry and black otherwise.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using ZalbeRia.TechMobile.Core.DomainEntities;
using System.Collections.Generic;
using System.Linq;

namespace ZalbeRia.TechMobile.AndroidPhone.Views.UniversalWorkOrders
{
    public class UniversalWorkOrdersAdapter : MvxExpandableListAdapter
    {
        /// <summary>
        /// Activity whose LayoutInflater builds the row and header views.
        /// </summary>
        public Android.App.Activity _context;
        /// <summary>
        /// Group keys by position, set as a side effect of reading ListDataChild.
        /// </summary>
        protected List<string> _listDataHeader { get; set; }
        /// <summary>
        /// Latest grouping, replaced on every ListDataChild read.
        /// </summary>
        protected Dictionary<string, List<WorkOrder>> _dictionary;

        public UniversalWorkOrdersAdapter(Android.App.Activity context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
            _context = context;
        }

        public virtual Dictionary<string, List<WorkOrder>> ListDataChild
        {
            get
            {

                // Recomputed on every read, including each child and count lookup. Orders with
                // keys A (id 9), B (id 5) and A (id 2) become A: [2, 9] and B: [5]. A null
                // GroupServiceDate makes ToDictionary throw.
                this._dictionary = this.ItemsSource.Cast<WorkOrder>().OrderBy(d => d.ServiceDate).GroupBy(x => x.GroupServiceDate)
                    .ToDictionary(g => g.Key, g => g.Select(x => x).OrderBy(x => x.ServerWorkOrderId).ToList());
                _listDataHeader = _dictionary.Keys.ToList();
                return _dictionary;
            }

        }

        public override int Count
        {
            get
            {
                // Number of groups. Zero when nothing is bound, which also keeps ListDataChild
                // from being read without a source.
                return (this.ItemsSource != null) ? ListDataChild.Keys.Count : 0;
            }
        }
        public override bool HasStableIds
        {
            get
            {
                return false;
            }
        }
        public override object GetRawItem(int groupPosition, int position)
        {
            // Indexes the rebuilt grouping by header position, then by child position.
            return this.ListDataChild[_listDataHeader[groupPosition]][position];
        }
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            var wo = this.ListDataChild[_listDataHeader[groupPosition]][childPosition];
            // Wrapped so the WorkOrder can pass through the Java-typed API; GetChildView unwraps
            // it.
            return new JavaObjectWrapper<WorkOrder>() { Obj = wo };

        }
        public override long GetChildId(int groupPosition, int childPosition)
        {
            // Ids are positions rather than work-order ids, consistent with HasStableIds returning
            // false.
            return childPosition;
        }
        public override View GetChildView(int groupPosition, int childPosition,
          bool isLastChild, View convertView, ViewGroup parent)
        {

            var wo = ((JavaObjectWrapper<WorkOrder>)GetChild(
                      groupPosition, childPosition)).Obj;

            // A recycled view is reused; a new one is inflated only when none is given.
            if (convertView == null)
            {
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.UniversalExpandableItemCell, null);
            }

            TextView tv1 = (TextView)convertView.FindViewById(Resource.Id.universalItemLine1);
            tv1.Text = wo.TitleItem;

            TextView tv2 = (TextView)convertView.FindViewById(Resource.Id.universalItemLine2);
            tv2.Text = wo.TitleItemDate;

            TextView tv3 = (TextView)convertView.FindViewById(Resource.Id.universalItemLine3);
            tv3.Text = wo.InfoItem;

            // Both branches set all three colours, so a recycled row never keeps red from an
            // earlier order.
            if (wo.IsNearToExpire)
            {
                tv3.SetTextColor(Color.Red);
                tv2.SetTextColor(Color.Red);
                tv1.SetTextColor(Color.Red);
            }
            else
            {
                tv3.SetTextColor(Color.Black);
                tv2.SetTextColor(Color.Black);
                tv1.SetTextColor(Color.Black);
            }

            return convertView;
        }
        public override int GetChildrenCount(int groupPosition)
        {
            return this.ListDataChild[_listDataHeader[groupPosition]].Count;
        }
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            // Null before the first ListDataChild read, which gives an empty header.
            return _listDataHeader != null ? _listDataHeader[groupPosition] : "";

        }
        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }
        public override View GetGroupView(int groupPosition, bool isExpanded,
            View convertView, ViewGroup parent)
        {
            string headerTitle = (string)GetGroup(groupPosition);

            // Header views are recycled the same way as child rows.
            convertView = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.UniversalExpandableGroupHeader, null);
            
            TextView tv1 = (TextView)convertView.FindViewById(Resource.Id.universalHeaderLine1);
            tv1.Text = headerTitle;

            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Makes every child row tappable.
            return true;
        }
    }

}
