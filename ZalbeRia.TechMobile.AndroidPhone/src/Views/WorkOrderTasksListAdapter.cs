/*
 * A list adapter that shows one title per entity from a bound ItemsSource that mixes deliverables
 * and milestones. GetItem wraps the entity at a position for the Java side, and GetView unwraps it
 * to fill a recycled or newly inflated row.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.Core.DomainEntities;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.ExtensionMethods;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    class WorkOrderTasksListAdapter : MvxAdapter
    {
        private readonly LayoutInflater _lInflater;

        public WorkOrderTasksListAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            _lInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        }

        /// <summary>
        /// Every item must implement IBaseEntity, otherwise this cast throws.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
            => new JavaObjectWrapper<IBaseEntity>
            {
                Obj = (IBaseEntity)ItemsSource.ElementAt(position)
            };

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _lInflater.Inflate(Resource.Layout.work_order_task_listitem, parent, false);
            var item = ((JavaObjectWrapper<IBaseEntity>)GetItem(position)).Obj;

            var titleLabel = view.FindViewById<TextView>(Resource.Id.workOrderTaskTitleLabel);
            var deliverable = item as Deliverable;
            var milestone = item as Milestone;
            // Deliverables show Name and milestones show MilestoneLabel; an entity that is neither
            // leaves the label text null.
            titleLabel.Text = deliverable == null ? milestone?.MilestoneLabel : deliverable.Name;

            return view;
        }
    }
}
