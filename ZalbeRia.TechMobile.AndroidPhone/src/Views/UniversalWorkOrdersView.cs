/*
 * An Android activity shows work orders in an expandable list whose rows, title and tap handling
 * are bound to a view model through MvvmCross, and several list adapters sit beside it. The
 * activity inflates its layout, attaches a UniversalWorkOrdersAdapter, then binds the adapter's
 * items, the list's item click, the title text and a section-expansion flag. MessagingListAdapter,
 * WorkOrdersListAdapter and OutOfScopeListAdapter fill fixed row layouts by hand, wrapping each
 * item in JavaObjectWrapper because Android's GetItem must return a Java object. The two checkout
 * adapters instead pick a row layout from each form element's type and leave the filling to
 * MvvmCross binding.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.AndroidPhone.Views.UniversalWorkOrders;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Plugins.Messenger;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Binding.ExtensionMethods;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs;
using SignaturePad;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
	[Activity(Label = "UniversalWorkOrdersView")]
	public class UniversalWorkOrdersView : BaseMvxActivity<UniversalWorkOrdersViewModel>
	{
        /// <summary>
        /// Disposed and cleared in UnSubscriber.
        /// </summary>
        private MvxSubscriptionToken _infoMessageToken;
        private UniversalWorkOrdersAdapter _listAdapter;
		private MvxExpandableListView _listView;
        private TextView _ordersTitle;

		/// <summary>
		/// The order matters: SetContentView must come before the FindViewById calls, and the
		/// adapter must be created and attached before Bind, because Bind targets _listAdapter and
		/// _listView and would fail on null fields.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.universal_work_orders_view);
			_ordersTitle = (TextView)FindViewById(Resource.Id.universal_work_orders_title);
			_listView = FindViewById<MvxExpandableListView>(Resource.Id.universal_work_orders_list);
            _listAdapter = new UniversalWorkOrdersAdapter(this, BindingContext);			
			_listView.SetAdapter(_listAdapter);
			Bind();
		}

        protected void Bind()
        {
            // WorkOrders flows one way into the adapter's ItemsSource, so the list never writes
            // back to the view model. IsSectionsExpanded is bound to this activity's own property,
            // so a true value from the view model runs its setter.
            var set = this.CreateBindingSet<UniversalWorkOrdersView, UniversalWorkOrdersViewModel>();
            set.Bind(_listAdapter).For(x => x.ItemsSource).To(vm => vm.WorkOrders).OneWay();
            set.Bind(_listView).For(x => x.ItemClick).To(vm => vm.TableCellTapCommand);
            set.Bind(_ordersTitle).For(x => x.Text).To(vm => vm.OrdersTitle);
            set.Bind(this).For(x => x.IsSectionsExpanded).To(vm => vm.IsSectionsExpanded);
            set.Apply();
        }

		/// <summary>
		/// Forces the list to redraw its rows from the current item data each time the activity
		/// comes back to the foreground.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			_listAdapter.NotifyDataSetChanged();            
		}

        public override void UnSubscriber()
        {
            // The null-conditional call lets this run when no subscription was ever made, and
            // clearing the field makes a second call harmless.
            _infoMessageToken?.Dispose();
            _infoMessageToken = null;
            base.UnSubscriber();
        }

		/// <summary>
		/// The getter always returns false, so reading it never reflects the list's real state.
		/// Setting true expands groups 0 to Count minus 1; for example, with a Count of 3 it calls
		/// ExpandGroup(0), (1) and (2). Setting false does nothing, so open groups stay open.
		/// </summary>
		public bool IsSectionsExpanded
		{
			get
			{
				return false;
			}
			set
			{
				if (value)
				{
					for (int i = 0; i < _listAdapter.Count; i++)
					{
						_listView.ExpandGroup(i);
					}
				}
			}
		}
	}

    /// <summary>
    /// GetItem looks items up with ElementAt, which walks the source up to the position unless the
    /// source is an IList. The cast to Message throws InvalidCastException if ItemsSource holds any
    /// other type.
    /// </summary>
    class MessagingListAdapter : MvxAdapter
    {
        private readonly LayoutInflater _lInflater;

        public MessagingListAdapter(Android.Content.Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
            _lInflater = (LayoutInflater)context.GetSystemService(Android.Content.Context.LayoutInflaterService);
        }

        public override Java.Lang.Object GetItem(int position)
        {
            var item = ItemsSource.ElementAt(position);
            return new JavaObjectWrapper<Message> { Obj = (Message)item };
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as is; every field below is overwritten, so no data from
            // the earlier item survives.
            var itemView = convertView ?? _lInflater.Inflate(Resource.Layout.ListItemMessaging, parent, false);
            

            var item = ((JavaObjectWrapper<Message>)GetItem(position)).Obj;            

            var mSubject = (TextView)itemView.FindViewById(Resource.Id.subject);
            mSubject.Text = item.Subject;

            var mFrom = (TextView)itemView.FindViewById(Resource.Id.from);
            mFrom.Text = item.From;

            var mStatus = (TextView)itemView.FindViewById(Resource.Id.status);
            mStatus.Text = item.Status;

            var mDate = (TextView)itemView.FindViewById(Resource.Id.date);
            // Formatted with the invariant culture, so the text does not change with the device's
            // locale.
            mDate.Text = item.TimeStamp.ToString(CultureInfo.InvariantCulture);

            var mBody = (TextView)itemView.FindViewById(Resource.Id.body);
            mBody.Text = item.MessageBody;

            return itemView;
        }
    }

    class WorkOrdersListAdapter : MvxAdapter
    {
        private readonly LayoutInflater _lInflater;

        public WorkOrdersListAdapter(Android.Content.Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
            _lInflater = (LayoutInflater)context.GetSystemService(Android.Content.Context.LayoutInflaterService);
        }

        public override Java.Lang.Object GetItem(int position)
        {
            var item = ItemsSource.ElementAt(position);
            return new JavaObjectWrapper<WorkOrderMenuItem> { Obj = (WorkOrderMenuItem)item };
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var itemView = convertView ?? _lInflater.Inflate(Resource.Layout.ListItemMenu, parent, false);


            var item = ((JavaObjectWrapper<WorkOrderMenuItem>)GetItem(position)).Obj;

            var menuItemText = (TextView)itemView.FindViewById(Resource.Id.menu_item_text);
            menuItemText.Text = item.Title;
            // Rows turn grey when the item is disabled or has a count below 1, that is zero or
            // negative, and black otherwise. Both branches are needed because a recycled row keeps
            // the colour of the item it showed before.
            if (!item.IsEnabled || item.CountWorkOrders < 1)
            {
                menuItemText.SetTextColor(Color.Gray);
            }
            else
            {
                menuItemText.SetTextColor(Color.Black);
            }

            return itemView;
        }
    }

	/// <summary>
	/// Count is fixed at 2 whatever the length of the list. The list therefore needs at least two
	/// entries, or GetItem throws ArgumentOutOfRangeException when the second row is drawn.
	/// </summary>
	class OutOfScopeListAdapter : BaseAdapter
	{
		private readonly LayoutInflater _lInflater;
		private readonly List<OutOfScopeRepresentModel> _outOfScopeRepresentModel;
	
		public OutOfScopeListAdapter(Android.Content.Context context, List<OutOfScopeRepresentModel> outOfScopeRepresentModel)
		{
			_outOfScopeRepresentModel = outOfScopeRepresentModel;
			_lInflater = (LayoutInflater)context.GetSystemService(Android.Content.Context.LayoutInflaterService);
		}

		public override int Count
		{
			get
			{
				return 2;
			}
		}

		public override long GetItemId(int position)
		{
			// The position doubles as the row id.
			return position;
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return new JavaObjectWrapper<OutOfScopeRepresentModel> { Obj = _outOfScopeRepresentModel[position] };
		}
	
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var itemView = convertView ?? _lInflater.Inflate(Resource.Layout.ListItemOutOfScope, parent, false);
			var item = ((JavaObjectWrapper<OutOfScopeRepresentModel>)GetItem(position)).Obj;

			var sectionInformation = (LinearLayout)itemView.FindViewById(Resource.Id.out_of_scope_information);

			var mSectionTitle = (TextView)itemView.FindViewById(Resource.Id.section_title);
			mSectionTitle.Text = item.SectionTitle;

			// A recycled row still holds the description rows of its earlier item. Clearing them
			// first keeps rows from piling up on each redraw.
			sectionInformation.RemoveAllViews();

			foreach (var outOfScopeRepresentItem in item.DescriptionItems)
			{
				// Inflated against the parent for its layout parameters but not attached to it,
				// because it is added to sectionInformation instead.
				var fluentLayoutSectionData = _lInflater.Inflate(Resource.Layout.ListItemDataViewOptions, parent, false);

				var mTitle = (TextView)fluentLayoutSectionData.FindViewById(Resource.Id.rate);
				// For example, a Title of "Travel" with a Value of 15 shows "Travel: 15 min".
				mTitle.Text = outOfScopeRepresentItem.Title + ": " + outOfScopeRepresentItem.Value + " min";

				sectionInformation.AddView(fluentLayoutSectionData);
			}

			return itemView;
		}
	}

    class WorkOrderCheckoutListAdapter : MvxAdapter
    {
        public WorkOrderCheckoutListAdapter(Android.Content.Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        /// <summary>
        /// The templateId passed in by MvxAdapter is ignored and replaced by a layout chosen from
        /// the element's type. A Bool element gets WorkOrderCheckoutElementBool, and any type
        /// without its own case falls back to the text layout.
        /// </summary>
        protected override View GetBindableView(View convertView, object source, int templateId)
        {
            var checkoutFormElement = (CheckOutFormElement)source;
            switch (checkoutFormElement.TypeAsEnum)
            {
                case CheckOutFormElementType.Text:
                    templateId = Resource.Layout.WorkOrderCheckoutElementText;
                    break;
                case CheckOutFormElementType.Int:
                    templateId = Resource.Layout.WorkOrderCheckoutElementNumber;
                    break;
                case CheckOutFormElementType.Bool:
                    templateId = Resource.Layout.WorkOrderCheckoutElementBool;
                    break;
                case CheckOutFormElementType.Date:
                    templateId = Resource.Layout.WorkOrderCheckoutElementDate;
                    break;
                default:
                    templateId = Resource.Layout.WorkOrderCheckoutElementText;
                    break;
            }
            // The base class inflates the chosen template and binds the element to it.
            return base.GetBindableView(convertView, source, templateId);
        }
    }

    /// <summary>
    /// Uses the same type-to-layout mapping as WorkOrderCheckoutListAdapter. A change to one
    /// mapping has to be repeated in the other if both lists are to look alike.
    /// </summary>
    class DeliverablesCheckoutListAdapter : MvxAdapter
    {
        public DeliverablesCheckoutListAdapter(Android.Content.Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        protected override View GetBindableView(View convertView, object source, int templateId)
        {
            // A source that is not a CheckOutFormElement makes this cast throw
            // InvalidCastException.
            var checkoutFormElement = (CheckOutFormElement)source;
            switch (checkoutFormElement.TypeAsEnum)
            {
                case CheckOutFormElementType.Text:
                    templateId = Resource.Layout.WorkOrderCheckoutElementText;
                    break;
                case CheckOutFormElementType.Int:
                    templateId = Resource.Layout.WorkOrderCheckoutElementNumber;
                    break;
                case CheckOutFormElementType.Bool:
                    templateId = Resource.Layout.WorkOrderCheckoutElementBool;
                    break;
                case CheckOutFormElementType.Date:
                    templateId = Resource.Layout.WorkOrderCheckoutElementDate;
                    break;
                default:
                    templateId = Resource.Layout.WorkOrderCheckoutElementText;
                    break;
            }
            return base.GetBindableView(convertView, source, templateId);
        }
    }

}
