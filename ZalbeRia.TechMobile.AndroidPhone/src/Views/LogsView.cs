/*
 * An activity that lists log entries. Its binding set connects the view model's Logs to the
 * adapter's ItemsSource. The adapter overrides GetView to inflate a LogRow layout itself and show
 * each Log's HtmlFormattedText as styled text. NoHistory drops the activity from the back stack
 * once it is left.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.ExtensionMethods;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "Logs", NoHistory = true)]
    public class LogsView : BaseMvxActivity<LogsViewModel>
    {
        private MvxListView _listView;
        private LogsViewListAdapter _listAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LogsView);
            _listView = FindViewById<MvxListView>(Resource.Id.logsListView);
            _listAdapter = new LogsViewListAdapter(this, (IMvxAndroidBindingContext)BindingContext);
            _listView.Adapter = _listAdapter;
            var set = this.CreateBindingSet<LogsView, LogsViewModel>();
            set.Bind(_listAdapter).For(x => x.ItemsSource).To(vm => vm.Logs);
            set.Apply();
        }
    }

    public class LogsViewListAdapter : MvxAdapter
    {
        private readonly LayoutInflater _lInflater;
        public LogsViewListAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            _lInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            // A recycled row is reused when the list supplies one. Otherwise the layout is
            // inflated without attaching it, since the list view adds the row itself.
            View view = convertView ?? _lInflater.Inflate(Resource.Layout.LogRow, parent, false);
            // The cast throws InvalidCastException if ItemsSource holds anything other than Log.
            var item = (Log)ItemsSource.ElementAt(position);
            var textView = (TextView)view.FindViewById(Resource.Id.logRow);
            // FromHtml parses the markup into styled spans, so tags render as formatting instead
            // of appearing as literal text.
            textView.TextFormatted = Html.FromHtml(item.HtmlFormattedText);
            return view;
        }
    }
}
