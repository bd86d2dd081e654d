/*
 * Hosts four tabs for one work order (details, location profile, documents and deliverables), each
 * running its own activity. Every tab gets an indicator built from the same inflated row layout.
 * Each tab also gets an intent created for its view model, carrying the work order id from this
 * activity's view model as the "id" parameter. The milestones view model backs the Location
 * Profile tab.
 */
using Android.App;
using MvvmCross.Droid.Views;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders;
using MvvmCross.Binding.BindingContext;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;
using System.Collections.Generic;
using Android.OS;
using Android.Widget;
using Android.Views;

namespace ZalbeRia.TechMobile.AndroidPhone.Views.WorkOrderTabs
{
    [Activity(Label = "WorkOrderTabs")]
    public class WorkOrderTabsView : MvxTabActivity<WorkOrderTabsViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // This layout must supply the TabHost used below.
            SetContentView(Resource.Layout.cellview_single_header);

            // The tab tag and its visible label are the same string.
            var tabSpec = TabHost.NewTabSpec("Work Order");
            tabSpec.SetIndicator(CreateTabView("Work Order", "workorder_ico_40x40px"));
            // WorkOrderId is read once here, so each tab's intent captures the value it has at
            // creation.
            tabSpec.SetContent(this.CreateIntentFor<WorkOrderDetailsViewModel>(new Dictionary<string, string>
            {
                {"id", ViewModel.WorkOrderId }
            }));
            TabHost.AddTab(tabSpec);

            tabSpec = TabHost.NewTabSpec("Location Profile");
            tabSpec.SetIndicator(CreateTabView("Location Profile", "locprof_ico_40x40px"));
            tabSpec.SetContent(this.CreateIntentFor<WorkOrderMilestonesViewModel>(new Dictionary<string, string>
            {
                {"id", ViewModel.WorkOrderId }
            }));
            TabHost.AddTab(tabSpec);

            tabSpec = TabHost.NewTabSpec("Documents");
            tabSpec.SetIndicator(CreateTabView("Documents", "documents_ico_40x40px"));
            tabSpec.SetContent(this.CreateIntentFor<WorkOrderDocumentsViewModel>(new Dictionary<string, string>
            {
                {"id", ViewModel.WorkOrderId }
            }));
            TabHost.AddTab(tabSpec);

            tabSpec = TabHost.NewTabSpec("Deliverables");
            tabSpec.SetIndicator(CreateTabView("Deliverables", "deliverables_ico_40x40px"));
            tabSpec.SetContent(this.CreateIntentFor<WorkOrderDeliverablesViewModel>(new Dictionary<string, string>
            {
                {"id", ViewModel.WorkOrderId }
            }));
            TabHost.AddTab(tabSpec);


        }

        /// <summary>
        /// Builds a tab indicator by reusing a search-result row layout. Its title label gets the
        /// tag, and its image gets the drawable named by icon, looked up by reflection. An icon
        /// name with no matching drawable field gives a null field, and reading its value throws.
        /// </summary>
        Android.Views.View CreateTabView(string tag, string icon)
        {
            // Inflated with no root because the tab host attaches the indicator itself.
            View tabView = LayoutInflater.Inflate(Resource.Layout.cell_searchresults_listitem, null);

            TextView textView = tabView.FindViewById<TextView>(Resource.Id.titleLabel);
            textView.Text = tag;
            ImageView imageView = tabView.FindViewById<ImageView>(Resource.Id.dot1Image);
            int imgResource = (int)typeof(Resource.Drawable).GetField(icon).GetValue(null);
            imageView.SetImageResource(imgResource);

            return tabView;
        }
    }
}
