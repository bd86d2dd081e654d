/*
 * Opens the device's map app on a search query through a URL-encoded geo: URI. NewTask is required
 * because the application context, not an activity, starts the intent.
 */
using Android.Content;
using Android.Net;
using ZalbeRia.TechMobile.Core.Platform;

namespace ZalbeRia.TechMobile.AndroidPhone.Platform
{
    public class Navigation : INavigation
    {
        public void ShowOnMap(string searchQuery)
        {
            var encodedSearQuery = System.Net.WebUtility.UrlEncode(searchQuery);
            var uri = Uri.Parse(string.Format("geo:0,0?q={0}", encodedSearQuery));
            var intent = new Intent(Intent.ActionView, uri);
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);

        }
    }
}
