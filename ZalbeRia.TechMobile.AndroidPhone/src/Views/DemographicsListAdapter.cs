/*
 * Supplies rows for the demographics list, building each new row as a DemographicsListViewItem
 * with the demographics_item__list layout and letting MvxAdapter bind that row to its
 * DemographicsItem.
 */
using Android.App;
using Android.Content;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Tracing;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    public class DemographicsListAdapter : MvxAdapter<Core.ViewModels.DemographicsItem>
    {
        private readonly IMvxAndroidBindingContext _bindingContext;
        private readonly Context _context;

        public DemographicsListAdapter(Context context, IMvxAndroidBindingContext bindingContext) :
            base(context, bindingContext)
        {
            _context = context;
            _bindingContext = bindingContext;
        }

        /// <summary>
        /// A recycled convertView is reused as is and a new row is built only when it is null;
        /// templateId is ignored and the same layout id is always passed to the base.
        /// </summary>
        protected override View GetBindableView(View convertView, object dataContext, int templateId)
        {
            View view = convertView ??
                        new DemographicsListViewItem(_context, _bindingContext.LayoutInflaterHolder, dataContext, Resource.Layout.demographics_item__list);
            return base.GetBindableView(view, dataContext, Resource.Layout.demographics_item__list);
        }
    }
}
