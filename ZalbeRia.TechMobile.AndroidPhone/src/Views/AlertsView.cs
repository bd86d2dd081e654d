/*
 * Activity for the news and alerts screen; after the base setup it inflates the alerts layout and
 * writes a fixed heading into the layout's title view, with no bindings of its own.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.ViewModels;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "AlertsView")]
    public class AlertsView : BaseMvxActivity<AlertsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.AlertsLayout);
            var title = (TextView)FindViewById(Resource.Id.title);
            title.Text = "News & Alerts";
        }
    }
}
