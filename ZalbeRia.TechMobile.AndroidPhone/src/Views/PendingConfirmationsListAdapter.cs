/*
 * Expandable list of work orders awaiting confirmation, split into at most two groups. Confirm24
 * orders go under "Schedule Confirmation", Confirm4 orders go under "Appointment Confirmation",
 * and orders with any other ConfirmationGroup are not shown. Every read of ListDataChild rebuilds
 * both _listDataHeader and _dictionary from ItemsSource, and GetGroup depends on that rebuild to
 * index the headers. Each child row is filled from the WorkOrder taken out of the wrapper that
 * GetChild returns.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.AndroidPhone.Views.UniversalWorkOrders;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;
using MvvmCross.Binding.Droid.BindingContext;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    public class PendingConfirmationsListAdapter : UniversalWorkOrdersAdapter
    {
        public PendingConfirmationsListAdapter(Activity context, IMvxAndroidBindingContext bindingContext) :
            base(context, bindingContext)
        {
            // Starts empty; only the ListDataChild getter fills it.
            _listDataHeader = new List<string>();
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            // ListDataChild is evaluated before the index argument, so the headers are rebuilt
            // before they are read; three schedule orders give the title "Schedule Confirmation
            // (3)".
            int count = ListDataChild[_listDataHeader[groupPosition]].Count;
            return _listDataHeader[groupPosition] + $" ({count})";
        }

        public override Dictionary<string, List<WorkOrder>> ListDataChild
        {
            get
            {
                // Rebuilt on every read, so a reloaded ItemsSource shows.
                _listDataHeader.Clear();
                {
                    string scheduleConfirmation = "Schedule Confirmation";
                    string appointmentConfirmation = "Appointment Confirmation";

                    // A fresh dictionary on each read, so keys from an earlier read never linger.
                    _dictionary = new Dictionary<string, List<WorkOrder>>();

                    List<WorkOrder> scheduleOrders =
                        ItemsSource.Cast<WorkOrder>().Where(a => a.ConfirmationGroup == ConfirmationType.Confirm24).ToList();

                    List<WorkOrder> appointmentOrders =
                        ItemsSource.Cast<WorkOrder>().Where(a => a.ConfirmationGroup == ConfirmationType.Confirm4).ToList();

                    // An empty group gets no header, so positions shift: with no Confirm24 orders,
                    // "Appointment Confirmation" becomes group 0.
                    if (scheduleOrders.Any())
                    {
                        _listDataHeader.Add(scheduleConfirmation);
                        _dictionary.Add(scheduleConfirmation, scheduleOrders);
                    }

                    if (appointmentOrders.Any())
                    {
                        _listDataHeader.Add(appointmentConfirmation);
                        _dictionary.Add(appointmentConfirmation, appointmentOrders);
                    }
                }

                return _dictionary;
            }
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView,
            ViewGroup parent)
        {
            // The cast assumes GetChild returns a JavaObjectWrapper<WorkOrder>; any other type
            // throws InvalidCastException.
            WorkOrder workOrder = ((JavaObjectWrapper<WorkOrder>) GetChild(groupPosition, childPosition)).Obj;

            // A recycled row is reused, and all four fields below are set on every call so it
            // never shows another order's data.
            if (convertView == null)
            {
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.pending_confirmations_list_child, null);
            }

            TextView tvTitleItemCustomer = (TextView) convertView.FindViewById(Resource.Id.pending_confirmations_title_item_customer);
            tvTitleItemCustomer.Text = workOrder.TitleItem;

            TextView tvTitleItemCustomerSuffix = (TextView) convertView.FindViewById(Resource.Id.pending_confirmations_title_item_customer_suffix);
            tvTitleItemCustomerSuffix.Text = workOrder.TitleItemDate;

            TextView tvInfoItem =
                (TextView) convertView.FindViewById(Resource.Id.pending_confirmations_info_item);
            tvInfoItem.Text = workOrder.InfoItem;

            CheckBox cbIsConfirmed = (CheckBox) convertView.FindViewById(Resource.Id.pending_confirmations_is_confirmed);
            // The checkbox only mirrors IsPendingConfirmationSelected; this adapter never writes a
            // change back to the work order.
            cbIsConfirmed.Checked = workOrder.IsPendingConfirmationSelected;

            return convertView;
        }
    }
}
