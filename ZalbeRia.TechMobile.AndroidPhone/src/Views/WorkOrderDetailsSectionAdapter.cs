/*
 * Lists the title/value items of one detail model as simple rows, reusing recycled row views.
 * JavaObjectWrapper carries any .NET value inside a Java.Lang.Object so adapters can return it
 * from GetItem and unwrap it in GetView.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    class WorkOrderDetailsSectionAdapter : BaseAdapter
    {
        readonly LayoutInflater _lInflater;
        readonly List<RepresentItem> _representItems;
        public WorkOrderDetailsSectionAdapter(LayoutInflater inflater, WorkOrderDetailsRepresentModel model)
        {
            // Stores the model's list by reference, not a copy, so items added to it later are
            // counted, though the view only redraws once notified.
            _representItems = model.DescriptionItems;
            _lInflater = inflater;
        }

        public override int Count
        {
            get
            {
                return _representItems.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return new JavaObjectWrapper<RepresentItem>() { Obj = _representItems[position] };
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Every row uses the same layout, so a recycled view can be reused directly; both
            // texts are overwritten below, so no stale values remain.
            View view = convertView ?? _lInflater.Inflate(Resource.Layout.item, parent, false);
            var representItem = ((JavaObjectWrapper<RepresentItem>)GetItem(position)).Obj;
            var itemTitle = view.FindViewById<TextView>(Resource.Id.ItemTitle);
            var itemValue = view.FindViewById<TextView>(Resource.Id.ItemValue);
            itemTitle.Text = representItem.Title;
            itemValue.Text = representItem.Value;
            return view;
        }
    }

    /// <summary>
    /// Used by both detail adapters to move .NET models through Android adapter APIs that only
    /// accept Java objects.
    /// </summary>
    public class JavaObjectWrapper<T> : Java.Lang.Object
    {
        public T Obj { get; set; }

        public string key { get; set; }
    }
}
