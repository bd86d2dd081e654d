/*
 * Adapter that builds main menu rows by hand rather than through bindings. Each item from
 * ItemsSource is wrapped as a Java object for GetItem and unwrapped again in GetView. The row
 * shows the item's title and an icon found by name among the drawable resources.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.ExtensionMethods;
using ZalbeRia.TechMobile.Core.ViewModels;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    public class MainMenuListAdapter : MvxAdapter
    {
        readonly LayoutInflater _lInflater;

        public MainMenuListAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
            // Looked up once here and used in GetView only when no recycled row is supplied.
            _lInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // The wrapper lets the menu item travel as a Java.Lang.Object. ElementAt throws if
            // position is past the end of ItemsSource.
            return new JavaObjectWrapper<MainMenuItem>
            {
                Obj = (MainMenuItem)ItemsSource.ElementAt(position)
            };
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? _lInflater.Inflate(Resource.Layout.MainMenu_item, parent, false);
            var currentItem = ((JavaObjectWrapper<MainMenuItem>)this.GetItem(position)).Obj;
            var nameTextView = view.FindViewById<TextView>(Resource.Id.main_menu_item_name_tv);
            nameTextView.Text = currentItem.Title;
            ImageView image = view.FindViewById<ImageView>(Resource.Id.main_menu_item_icon);
            // The resource field is found by file name with ".png" removed, for example "home.png"
            // gives Resource.Drawable.home. If no such field exists, GetField returns null and
            // GetValue throws.
            int resId = (int)typeof(Resource.Drawable).GetField(currentItem.ImgFName.Replace(".png", "")).GetValue(null);
            image.SetImageResource(resId);
            return view;
        }

    }
}
