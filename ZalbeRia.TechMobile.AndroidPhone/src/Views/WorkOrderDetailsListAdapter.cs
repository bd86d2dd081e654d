/*
 * Renders work-order detail sections: each row is a WorkOrderDetailsRepresentModel with a section
 * title and a list of title/value items. GetView inflates or reuses the itemGrid row, sets the
 * title, clears the container, then inflates a new item view for each description item. Values in
 * the section titled "Description" load as HTML into a WebView, and all others are plain text.
 * Some items become tappable: titles "Phone Number" and "Support Telephone" open the dialer,
 * MapLinkItem opens a map, and EmailRepresentItem opens an email app. All are resolved through Mvx
 * when tapped.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;
using Java.Lang;
using Java.Util;
using MvvmCross.Platform;
using Object = Java.Lang.Object;
using Platform = ZalbeRia.TechMobile.Core.Platform;
using System.Collections.Generic;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    class WorkOrderDetailsListAdapter : BaseAdapter
    {
        /// <summary>
        /// The list is kept by reference, so Count and GetItem reflect whatever the caller's list
        /// holds at the time.
        /// </summary>
        readonly List<WorkOrderDetailsRepresentModel> _workOrderDetailsRepresentModels;
        readonly LayoutInflater _lInflater;
        readonly Context _context;

        public WorkOrderDetailsListAdapter(Context context, List<WorkOrderDetailsRepresentModel> workOrderDetailsRepresentModels)
        {
            _workOrderDetailsRepresentModels = workOrderDetailsRepresentModels;
            _lInflater =  (LayoutInflater )context.GetSystemService(Context.LayoutInflaterService);
            _context = context;
        }
        public override int Count
        {
            get
            {
                return _workOrderDetailsRepresentModels.Count;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Object GetItem(int position)
        {
            // BaseAdapter must return a Java.Lang.Object, so the model is wrapped, and a new
            // wrapper is allocated on each call; GetView unwraps it again.
            return new JavaObjectWrapper<WorkOrderDetailsRepresentModel>() { Obj = _workOrderDetailsRepresentModels[position] };
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? _lInflater.Inflate(Resource.Layout.itemGrid, parent, false);
            var representItem = ((JavaObjectWrapper<WorkOrderDetailsRepresentModel>)GetItem(position)).Obj;

            LinearLayout container = (LinearLayout)view.FindViewById(Resource.Id.Container);
            TextView sectionTitle = (TextView)view.FindViewById(Resource.Id.SectionTitle);
            sectionTitle.Text = representItem.SectionTitle;
            // A recycled convertView still holds the item rows of the position it last showed, so
            // they are cleared before new ones are added.
            container.RemoveAllViews();
            foreach (var repItem in representItem.DescriptionItems)
            {
                // Item views are always freshly inflated and never recycled, so the click handlers
                // below are attached once per view and never pile up on a reused view.
                View item = _lInflater.Inflate(Resource.Layout.item, parent, false);
                var itemTitle = (TextView)item.FindViewById(Resource.Id.ItemTitle);
                var itemValue = (TextView)item.FindViewById(Resource.Id.ItemValue);
                var webView = (WebView)item.FindViewById(Resource.Id.WebView);
                var webContainer = (LinearLayout)item.FindViewById(Resource.Id.WebContainer);

                itemTitle.Text = repItem.Title;
                if (representItem.SectionTitle == "Description")
                {
                    webContainer.Visibility = ViewStates.Gone;
                    webView.Visibility = ViewStates.Visible;
                    // With a null base URL, the value is loaded as UTF-8 HTML content.
                    webView.LoadDataWithBaseURL(null, repItem.Value, "text/html", "UTF-8", null);

                }
                else
                {
                    itemValue.Text = repItem.Value;
                }

                if (repItem.Title == "Phone Number")
                {
                    itemValue.SetTextColor(Color.Blue);
                    // Each foreach iteration has its own repItem, so each delegate dials the
                    // number of its own row; a null or empty value makes the tap do nothing.
                    itemValue.Click += delegate
                    {
                        if (!string.IsNullOrEmpty(repItem.Value))
                        {
                            Core.Platform.IUserInteraction alert = Mvx.Resolve<Core.Platform.IUserInteraction>();
                            alert.ShowDialer(repItem.Value);
                        }
                    };

                }
                if (repItem is MapLinkItem)
                {
                    itemValue.Click += delegate
                    {
                        try
                        {
                            // repItem is known to be a MapLinkItem here, but MapSearchData itself
                            // may be null and is passed on as is.
                            var address = (repItem as MapLinkItem)?.MapSearchData;
                            Mvx.Resolve<Core.Platform.INavigation>().ShowOnMap(address);
                        }
                        catch (System.Exception)
                        {
                            // Any exception from resolving the navigation service or from
                            // ShowOnMap is turned into a localized error alert with an "OK"
                            // button.
                            Mvx.Resolve<Core.Platform.IUserInteraction>().Alert(Core.Localization.Translater.T(Core.Localization.LocalizeKey.Error), null, Core.Localization.Translater.T(Core.Localization.LocalizeKey.GenericErrorCornTip), "OK");
                        }
                    };
                    itemValue.SetTextColor(Color.Blue);
                }

                if (repItem is EmailRepresentItem)
                {
                    itemValue.SetTextColor(Color.Blue);
                    itemValue.Click += delegate
                    {
                        Core.Platform.IUserInteraction userInteraction = Mvx.Resolve<Core.Platform.IUserInteraction>();
                        var email = repItem as EmailRepresentItem;
                        // Uses the item's own Email object when it has one; when that is null, it
                        // builds a new Email whose To is the displayed value.
                        userInteraction.ShowEmailApplication(email?.Email ?? new Core.Domain.Email { To = repItem.Value });
                    };
                }

                if (repItem.Title == "Support Telephone")
                {
                    itemValue.SetTextColor(Color.Blue);
                    itemValue.Click += delegate
                    {
                        if (!string.IsNullOrEmpty(repItem.Value))
                        {
                            Core.Platform.IUserInteraction alert = Mvx.Resolve<Core.Platform.IUserInteraction>();
                            alert.ShowDialer(repItem.Value);
                        }
                    };
                }

                container.AddView(item);
            }

            return view;
        }
    }
}
