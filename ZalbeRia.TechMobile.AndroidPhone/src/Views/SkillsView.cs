/*
 * Shows a skills screen whose list is rebuilt each time the view model's Skills dictionary reaches
 * the SkillsModel property. OnCreate looks up the ListView before calling Bind, because the
 * property setter assigns a new SkillsViewListAdapter to that ListView on every set. The adapter
 * then renders one category row per dictionary key.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZalbeRia.TechMobile.AndroidPhone.Views.Base;
using ZalbeRia.TechMobile.Core.Contracts;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.ViewModels;
using ZalbeRia.TechMobile.Core.ViewModels.SkillViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.Views;
using Object = Java.Lang.Object;

namespace ZalbeRia.TechMobile.AndroidPhone.Views
{
    [Activity(Label = "Skills")]
    public class SkillsView : BaseMvxActivity<SkillsViewModel>
    {
        private ListView _expListView;

        private IDictionary<String, List<SingleSkillViewModel>> _skillsModel;
        public IDictionary<String, List<SingleSkillViewModel>> SkillsModel
        {
            get { return _skillsModel; }
            set
            {
                // Each new dictionary replaces the whole adapter instead of updating the existing
                // one, so the list always reflects the latest value.
                _skillsModel = value;
                _listAdapter = new SkillsViewListAdapter(this, SkillsModel);
                _expListView.Adapter = _listAdapter;
            }
        }

        SkillsViewListAdapter _listAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_skills);
            _expListView = FindViewById<ListView>(Resource.Id.skillsList);
            Bind();
        }

        private void Bind() {
            var set = this.CreateBindingSet<SkillsView, SkillsViewModel>();
            // This binds the view model's Skills to SkillsModel. Applying the set pushes the
            // current value through the setter, and that creates the first adapter.
            set.Bind(this).For(x => x.SkillsModel).To(x => x.Skills);
            set.Apply();
        }
    }
}
