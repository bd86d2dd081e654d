/*
 * Fills each child row of an expandable list of pending-acceptance work orders. The base adapter
 * supplies the wrapped WorkOrder for a group and child position, and GetChildView copies its
 * title, date, info text and pending-confirmation flag into the row.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.Core.DomainEntities;
using MvvmCross.Binding.Droid.BindingContext;

namespace ZalbeRia.TechMobile.AndroidPhone.Views.UniversalWorkOrders
{
    public class PendingAcceptanceAdapter : UniversalWorkOrdersAdapter
    {
        public PendingAcceptanceAdapter(Activity context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // GetChild returns a Java wrapper, and this cast expects a WorkOrder there; any other
            // payload throws InvalidCastException.
            var childWo = ((JavaObjectWrapper<WorkOrder>)GetChild(groupPosition, childPosition)).Obj;

            // A recycled row is reused as it is, and every field below is overwritten, so nothing
            // from the previous work order stays on screen.
            if (convertView == null)
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.PendingAcceptanceRowLayout, null);

            var views = new
            {
                titleItem = (TextView)convertView.FindViewById(Resource.Id.row_RowLayout_titleItem),
                titleItemDate = (TextView)convertView.FindViewById(Resource.Id.row_RowLayout_titleDate),
                infoItem = (TextView)convertView.FindViewById(Resource.Id.row_RowLayout_infoItem),
                isConfirmation = (CheckBox)convertView.FindViewById(Resource.Id.row_isPendingConfirmation)
            };

            views.titleItem.Text = childWo.TitleItem;
            views.titleItemDate.Text = childWo.TitleItemDate;
            views.infoItem.Text = childWo.InfoItem;
            views.isConfirmation.Checked = childWo.IsPendingConfirmationSelected;

            return convertView;
        }
    }
}
