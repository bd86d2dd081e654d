/*
 * Activity for a single alert; after the base setup it only inflates the single-alert layout, with
 * no widget lookups or bindings in its own code.
 */
using Android.App;
using Android.OS;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.ViewModels.Alerts;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "SingleAlertView")]
    public class SingleAlertView : BaseMvxActivity<SingleAlertViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.SingleAlert);
        }
    }
}
