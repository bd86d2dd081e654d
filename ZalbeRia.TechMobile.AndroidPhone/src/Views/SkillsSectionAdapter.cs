/*
 * Lists the skills of a single SkillsItem, one row per skill, showing its name and skill class.
 * The constructor keeps a reference to the item's Skills list. GetItem wraps a skill for Java, and
 * GetView unwraps that same wrapper to fill a row.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.ViewModels;
using Java.Lang;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    class SkillsSectionAdapter : BaseAdapter
    {
        readonly LayoutInflater _lInflater;
        readonly List<Skill> _skills;

        public SkillsSectionAdapter(LayoutInflater inflater, SkillsItem skillsModel) {
            _lInflater = inflater;
            _skills = skillsModel.Skills;
        }


        public override int Count { get { return _skills.Count; } }

        public override Object GetItem(int position) {
            // Each call builds a new wrapper around the skill at that index.
            return new JavaObjectWrapper<Skill>() { Obj = _skills[position] };
        }

        public override long GetItemId(int position) {
            return position;
        }

    

        public override View GetView(int position, View convertView, ViewGroup parent) {

            // A recycled row is reused when one is given. Otherwise a row is inflated without
            // attaching it to the parent. Both texts are set on every call, so a reused row never
            // shows stale data.
            View view = convertView ?? _lInflater.Inflate(Resource.Layout.view_partial_skill, parent, false);
            var skill = ((JavaObjectWrapper<Skill>)GetItem(position)).Obj;
            view.FindViewById<TextView>(Resource.Id.txt_skill_view_name).Text = skill.Name;
            view.FindViewById<TextView>(Resource.Id.txt_skillclass_description).Text = skill.SkillClass;

            return view;
        }



      

    }
}
