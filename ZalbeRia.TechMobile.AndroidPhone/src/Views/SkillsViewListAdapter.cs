/*
 * Renders a dictionary of skills as category rows, one per key, with one child view inside each
 * row for every skill in that category. GetItem maps a position to a key by sorting the keys.
 * GetView reads the wrapped list and key back to fill the row. Each skill's spinner shows that
 * skill's strength options, and a change in selection writes straight into skill.Skill.Strength on
 * the view model objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.Core.ViewModels;
using ZalbeRia.TechMobile.Core.ViewModels.SkillViewModels;
using MvvmCross.Binding;
using Object = Java.Lang.Object;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    class SkillsViewListAdapter : BaseAdapter
    {
        readonly LayoutInflater _lInflater;
        readonly IDictionary<string, List<SingleSkillViewModel>> _skillsModel;

        private readonly Context _context;

        /// <summary>
        /// The count is the number of categories, not the number of skills.
        /// </summary>
        public override int Count { get { return _skillsModel.Count; } }

        public SkillsViewListAdapter(Context context, IDictionary<string, List<SingleSkillViewModel>> skillsModel) {
            _context = context;
            _skillsModel = skillsModel;
            _lInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        }
        public override long GetItemId(int position) {
            return position;
        }

        public override Object GetItem(int position) {
            // The keys are sorted on every call, so each position maps to the same key every time.
            // For example, with keys {"B","A"}, position 0 gives "A".
            var key = _skillsModel.Keys.OrderBy(x => x).ToList()[position];
            // The key travels with the list so that GetView can use it as the row title.
            return new JavaObjectWrapper<List<SingleSkillViewModel>>() {
                Obj = _skillsModel[key],
                key = key
            };
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {

            View view = convertView ?? _lInflater.Inflate(Resource.Layout.view_partial_skill_category, parent, false);
            var data = (JavaObjectWrapper<List<SingleSkillViewModel>>)GetItem(position);
            var singleSkills = data.Obj;

            var linearLayoutView = (LinearLayout)view.FindViewById(Resource.Id.llContainer);
            var skillCategoryNameTextView = (TextView)view.FindViewById(Resource.Id.txt_skillcategory_view_title);
            skillCategoryNameTextView.Text = data.key;
            // A recycled row still holds the skill views of an earlier category, so those views
            // are cleared before the new ones are added.
            linearLayoutView.RemoveAllViews();
            foreach (var skill in singleSkills) {
                // Each skill view is inflated against the parent for its layout parameters but not
                // attached to it. It is added to the container at the end of the loop.
                var skillView = _lInflater.Inflate(Resource.Layout.view_partial_skill, parent, false);
                var skillNameTextView = (TextView)skillView.FindViewById(Resource.Id.txt_skill_view_name);
                var skillDescriptionTextView = (TextView)skillView.FindViewById(Resource.Id.txt_skillclass_description);
                var skillStrengthSpinner = (Spinner)skillView.FindViewById(Resource.Id.spn_skill_strength);


                // The spinner entries are the option dictionary's values, in its enumeration
                // order.
                var strengthOptions = skill.Skill.SkillOptions.Values.ToArray();
                var adapter = new ArrayAdapter(_context, Android.Resource.Layout.SimpleSpinnerItem, strengthOptions);

                var selectedStrength = skill.Skill.Strength;
                skillStrengthSpinner.Adapter = adapter;
                // Strength is used as an index into strengthOptions.
                skillStrengthSpinner.SetSelection(selectedStrength);
                // Picking an entry stores its position back into the skill as the new strength.
                skillStrengthSpinner.ItemSelected += (sender, e) => { skill.Skill.Strength = e.Position; };
                skillNameTextView.Text = skill.Skill.Name;
                skillDescriptionTextView.Text = skill.Description;
                linearLayoutView.AddView(skillView);
            }

            return view;
        }
       
    }
}
